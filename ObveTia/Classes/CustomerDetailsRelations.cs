/*
 * Holds relationship data for a customer: an ID number, first contact, web and location, category,
 * messaging option, flags and stage IDs. It implements IContactPersonDetails, and
 * CustomerModel.GetDetailsInstance returns it only when no property details are set.
 */
using System;

namespace ObveTia.Classes
{
    public class CustomerDetailsRelations : Interfaces.IContactPersonDetails
    {
        public CustomerDetailsRelations()
        {
            this.CustCode = "";
            this.IDNumber = "";
            // DateTime.Now keeps the time of day, so first contact is stamped to the moment of
            // creation rather than to midnight.
            this.FirstContactDate = DateTime.Now;
            this.FirstContactUserID = 0;
            this.Website = "";
            this.LocationWWW = "";
            this.LocationPath = "";
            this.Category = 0;
            this.EmailSMSOption = 0;
            this.FlaggedUser = "";
            this.FlagPriority = 0;
            this.Coordinates = "";
            this.CustFlagStageID = 0;
            // The text CustFlagStageIDMulti sits beside the integer CustFlagStageID; they are
            // stored separately, and nothing here keeps them in step.
            this.CustFlagStageIDMulti = "";
            this.IsInactive = false;
        }

        public String CustCode { get; set; }
        public String IDNumber { get; set; }
        public DateTime FirstContactDate { get; set; }
        public Int32 FirstContactUserID { get; set; }
        public String Website { get; set; }
        public String LocationWWW { get; set; }
        public String LocationPath { get; set; }
        public Int32 Category { get; set; }
        public Int32 EmailSMSOption { get; set; }
        public String FlaggedUser { get; set; }
        public Int32 FlagPriority { get; set; }
        public String Coordinates { get; set; }
        public Int32 CustFlagStageID { get; set; }
        public String CustFlagStageIDMulti { get; set; }
        public Boolean IsInactive { get; set; }
    }
}
