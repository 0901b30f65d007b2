/*
 * Holds server and database login fields alongside Xero API client and tenant identifiers.
 */
namespace ObveTia.Classes
{
    public class XeroSetting
    {
        public XeroSetting()
        {
            // Response starts as unsuccessful, so an instance that is never filled reports failure
            // rather than a null response.
            Response = new ResponseStatus() { RequestSuccessful = false };
        }

        public int ID { get; set; }
        public string ServerName { get; set; }
        public string ServerUser { get; set; }
        public string ServerPass { get; set; }
        public string DatabaseName { get; set; }
        public string XeroAPIClientID { get; set; }
        public string XeroTenantID { get; set; }
        public string XeroTenantName { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
