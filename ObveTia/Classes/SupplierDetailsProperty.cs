/*
 * Holds one of the two detail shapes a SupplierModel can carry, and meets IContactPersonDetails
 * through IsInactive. The constructor sets every string to empty, both flags to false and Type to
 * 0, so a new instance has no null fields.
 */
namespace ObveTia.Classes
{
    public class SupplierDetailsProperty : Interfaces.IContactPersonDetails
    {
        public SupplierDetailsProperty()
        {
            SuppCode = "";
            IsInactive = false;
            Type = 0;
            LinkedCust = "";
            LinkedSupp = "";
            UseTax = false;
            TaxNumber = "";
        }

        public string SuppCode { get; set; }
        public bool IsInactive { get; set; }
        public int Type { get; set; }
        public string LinkedCust { get; set; }
        public string LinkedSupp { get; set; }
        public bool UseTax { get; set; }
        public string TaxNumber { get; set; }
    }
}
