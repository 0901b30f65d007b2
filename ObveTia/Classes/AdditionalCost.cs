/*
 * Carries one extra charge line with no logic of its own: a rate, a quantity, tax-exclusive and
 * tax-inclusive amounts, and tax settings. The constructor zeroes every number, blanks every
 * string and sets Type to EnumAddCostType.Item.
 */
using System;

namespace ObveTia.Classes
{
    public class AdditionalCost
    {
        public AdditionalCost()
        {
            this.ID = 0;
            this.ParentID = 0;
            this.RateCode = "";
            this.RateDesc = "";
            this.RateAllowsTax = false;
            this.RateTaxCode = 0;
            this.Qty = 0;
            // Both charges are stored separately and nothing here derives one from the other. A
            // caller that changes Qty or TaxPerc must update InclCharge and ExclCharge itself.
            this.InclCharge = 0;
            this.ExclCharge = 0;
            this.Remarks = "";
            this.Type = EnumAddCostType.Item;
            this.OldTaxSystem = false;
            this.TaxPerc = 0;
            this.TaxCode = 0;
        }

        public Int32 ID { get; set; }
        public Int32 ParentID { get; set; }
        public String RateCode { get; set; }
        public String RateDesc { get; set; }
        public Boolean RateAllowsTax { get; set; }
        public Int32 RateTaxCode { get; set; }
        public Double Qty { get; set; }
        public Double ExclCharge { get; set; }
        public Double InclCharge { get; set; }
        public String Remarks { get; set; }
        public EnumAddCostType Type { get; set; }
        

        public Boolean OldTaxSystem { get; set; }
        public Double TaxPerc { get; set; }
        public Int32 TaxCode { get; set; }
    }
}
