/*
 * Row models for a prospect conversion and for each correspondence record it moved. Constructors
 * set every string to empty text and stamp the date fields from the clock. A new log therefore
 * carries the moment it was built unless the caller overwrites it.
 */
using System;
using SeldeMex.Relations;

namespace SeldeMex.DBModelsRelations
{
    /// <summary>
    /// A ProspConversionLogs row: one prospect converted to a customer or supplier.
    /// </summary>
    public class DBProspConversionLog
    {
        public DBProspConversionLog()
        {
            SourceProspCode = "";
            DestPersonCode = "";
            // The full date and time, unlike Date in the correspondence log below, which keeps
            // only the day.
            OperationTimeStamp = DateTime.Now;
        }

        public string SourceProspCode { get; set; }
        public string DestPersonCode { get; set; }
        public EnumPersonType DestPersonType { get; set; }
        public DateTime OperationTimeStamp { get; set; }
        public int UserID { get; set; }
    }

    /// <summary>
    /// A ProspConversionCorrLogs row: one correspondence record moved by a conversion.
    /// </summary>
    public class DBProspConversionCorrLog
    {
        public DBProspConversionCorrLog()
        {
            // Date keeps only today's day at midnight, while Time on the next line keeps the full
            // current moment. They come from two separate clock reads.
            Date = DateTime.Now.Date;
            Time = DateTime.Now;
            Type = "";
            Subject = "";
            ProspCode = "";
            Employee = "";
            FileName = "";
            RequestedBy = "";
            FlagedUser = "";
            // All ten string members start as empty text, so a new log holds no null strings.
            FlaggedItemId = "";
        }

        public int ConversionOpID { get; set; }
        public int SourceProspCorrID { get; set; }
        public int DestCorrID { get; set; }
        public DateTime Date { get; set; }
        public DateTime Time { get; set; }
        public string Type { get; set; }
        public string Subject { get; set; }
        public string ProspCode { get; set; }
        public string Employee { get; set; }
        public string FileName { get; set; }
        public bool Read { get; set; }
        public string RequestedBy { get; set; }
        public string FlagedUser { get; set; }
        public int FlagPriority { get; set; }
        public string FlaggedItemId { get; set; }
        public bool IsText { get; set; }
        public bool FileBackupSuccess { get; set; }
        public bool FileTransferSuccess { get; set; }
    }
}
