/*
 * Reports the outcome of a request: a success flag, an error text, and details of any newly
 * created record or document. It starts as unsuccessful with empty strings; NewDamageNumber is not
 * set in the constructor and keeps the int default of zero.
 */
namespace ObveTia.Classes
{
    public class ResponseStatus
    {
        public bool RequestSuccessful { get; set; }
        public string ResponseError { get; set; }
        public int NewRecordID { get; set; }
        public string NewRecordCode { get; set; }
        public string NewRecordDesc { get; set; }
        public string DocumentReference { get; set; }
        public string BodyContent { get; set; }
        public int NewDamageNumber { get; set; }

        public ResponseStatus()
        {
            RequestSuccessful = false;
            ResponseError = "";
            NewRecordID = 0;
            DocumentReference = "";
            BodyContent = "";
            NewRecordCode = "";
            NewRecordDesc = "";
        }
    }
}
