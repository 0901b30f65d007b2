/*
 * Holds extra supplier details: its code, a numeric type, codes of a linked customer and a linked
 * supplier, a tax flag and a tax number. Strings start empty, Type starts at zero and UseTax
 * starts false.
 */
using System;

namespace ObveTia.Classes
{
    public class SupplierDetails
    {
        public string SuppCode { get; set; }
        public int Type { get; set; }
        public string LinkedCust { get; set; }
        public string LinkedSupp { get; set; }
        public bool UseTax { get; set; }
        public string TaxNumber { get; set; }

        public SupplierDetails()
        {
            SuppCode = "";
            Type = 0;
            LinkedCust = "";
            LinkedSupp = "";
            UseTax = false;
            TaxNumber = "";
        }


    }
}
