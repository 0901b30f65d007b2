/*
 * Describes one correspondence entry: when it was recorded, its type, the customer, supplier or
 * prospect it concerns, the file it points to, and its read and flag state. The constructor stamps
 * the current date and time and gives every other field a blank or neutral value.
 */
using System;

namespace ObveTia.Classes
{
    public class CorrespondenceModel
    {
        public CorrespondenceModel()
        {
            // Reading the clock once takes RecordedDate and RecordedTime from the same instant,
            // even when the constructor runs across midnight.
            DateTime theDate = DateTime.Now;

            this.ID = 0;
            this.RecordedDate = theDate;
            this.RecordedDateString = "";
            // Only the time of day is kept, placed on the fixed date 30 December 1899. At 14:05:09
            // this gives 1899-12-30 14:05:09 with the milliseconds dropped, while RecordedDate
            // still holds the full current moment.
            this.RecordedTime = new DateTime(1899, 12, 30, theDate.Hour, theDate.Minute, theDate.Second);
            this.RecordedTimeString = "";
            this.CorrespondenceType = EnumCorrespondenceType.Note;
            this.Subject = "";
            this.CustCode = "";
            this.SuppCode = "";
            this.ProspCode = "";
            this.Employee = "";
            this.FileName = "";
            this.Read = false;
            this.RequestedBy = "";
            this.FlaggedUser = "";
            this.FlagPriority = 0;
            this.FlaggedItemID = "";
            this.IsText = false;
            this.FileStatus = EnumCorrespondenceFileStatus.NotApplicable;
            this.Response = null;
        }

        public Int32 ID { get; set; }
        public DateTime RecordedDate { get; set; }
        public String RecordedDateString { get; set; }
        public DateTime RecordedTime { get; set; }
        public String RecordedTimeString { get; set; }
        public EnumCorrespondenceType CorrespondenceType { get; set; }
        public String Subject { get; set; }
        public String CustCode { get; set; }
        public String SuppCode { get; set; }
        public String ProspCode { get; set; }
        public String Employee { get; set; }
        public String FileName { get; set; }
        public Boolean Read { get; set; }
        public String RequestedBy { get; set; }
        public String FlaggedUser { get; set; }
        public Int32 FlagPriority { get; set; }
        public String FlaggedItemID { get; set; }
        public Boolean IsText { get; set; }
        public EnumCorrespondenceFileStatus FileStatus { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
