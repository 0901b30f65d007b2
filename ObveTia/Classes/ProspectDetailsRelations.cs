/*
 * Holds the extra detail fields of a prospect and exposes them through IContactPersonDetails. The
 * constructor sets every string to an empty string, every number to zero and both flags to false,
 * so a new instance has no null strings.
 */
using System;
using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    public class ProspectDetailsRelations : IContactPersonDetails
    {
        #region IContactPersonDetails Properties

        public string ProspCode { get; set; }
        public string IDNumber { get; set; }
        public DateTime FirstContactDate { get; set; }
        public int FirstContactUserID { get; set; }
        public string Website { get; set; }
        public string LocationWWW { get; set; }
        public string LocationPath { get; set; }
        public int Category { get; set; }
        public int EmailSMSOption { get; set; }
        public bool Unsubscribe { get; set; }
        public string FlaggedUser { get; set; }
        public int FlagPriority { get; set; }
        public string Coordinates { get; set; }
        public int ProspFlagStageID { get; set; }
        public string ProspFlagStageIDMulti { get; set; }
        public bool IsInactive { get; set; }

        #endregion

        public ProspectDetailsRelations()
        {
            ProspCode = "";
            IDNumber = "";
            // Unlike the other fixed defaults, this takes the local clock reading, date and time
            // of day, at the moment the object is constructed.
            FirstContactDate = DateTime.Now;
            FirstContactUserID = 0;
            Website = "";
            LocationWWW = "";
            LocationPath = "";
            Category = 0;
            EmailSMSOption = 0;
            Unsubscribe = false;
            FlaggedUser = "";
            FlagPriority = 0;
            Coordinates = "";
            ProspFlagStageID = 0;
            ProspFlagStageIDMulti = "";
            IsInactive = false;
        }
    }
}
