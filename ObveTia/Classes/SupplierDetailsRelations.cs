/*
 * Holds the other detail shape a SupplierModel can carry, with web, location, category, flag and
 * coordinate data, and meets IContactPersonDetails through IsInactive. The constructor sets each
 * string to empty and each number to 0, so no field starts null. SupplierModel.GetDetailsInstance
 * returns this object only when its SupplierDetailsProperty slot is null.
 */
using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    public class SupplierDetailsRelations : IContactPersonDetails
    {
        public SupplierDetailsRelations()
        {
            SuppCode = "";
            Website = "";
            LocationWWW = "";
            LocationPath = "";
            Category = 0;
            EmailSMSOption = 0;
            FlaggedUser = "";
            FlagPriority = 0;
            Coordinates = "";
            SuppFlagStageID = 0;
            SuppFlagStageIDMulti = "";
            IsInactive = false;
        }

        public string SuppCode { get; set; }
        public string Website { get; set; }
        public string LocationWWW { get; set; }
        public string LocationPath { get; set; }
        public int Category { get; set; }
        public int EmailSMSOption { get; set; }
        public string FlaggedUser { get; set; }
        public int FlagPriority { get; set; }
        public string Coordinates { get; set; }
        public int SuppFlagStageID { get; set; }
        public string SuppFlagStageIDMulti { get; set; }
        public bool IsInactive { get; set; }

    }
}
