/*
 * Represents one work order line that ties a damage record to a part, a type, a cost and its tax,
 * along with the damage's billing and location fields. RecalculateTax fills LineTaxAmount from
 * either the tax-inclusive Cost or LineExclusivePrice, using the rate from
 * GetLineTaxPercFormatted. WorkOrderHeader.RecalculateTotals sums Cost and LineTaxAmount over the
 * lines, so each line's tax must be recalculated before the header totals are.
 */
namespace ObveTia.Classes
{
    public class WorkOrderLine
    {
        /// <summary>
        /// Number of decimal places kept in computed tax amounts, which header totals then sum at
        /// this precision.
        /// </summary>
        private const int CALCULATION_ACCURACY_DECIMALS = 4;
        //Constructors
        public WorkOrderLine()
        {
            DamageID = 0;
            DamageNumber = 0;
            WorkOrderCode = 0;
            Cost = 0;
            OldTaxSystem = false; // This indicates whether tax codes have been recalculated or not
            TaxPerc = 0;
            TaxCode = 0; // Need this foreign key value for linking back if updating
            LinePartID = 0;
            LinePartDescription = "";
            LineTypeID = 0;
            LineTypeDescription = "";
            LineExclusivePrice = 0;
            LineTaxAmount = 0;
            LineTaxPerc = 0;
            LineDamageDescription = "";
            LineDamageRateCode = "";
            LineDamageResNum = 0;
            LineDamageBillStatus = 0;
            LineDamageImportance = 0;
            LineDamageCategory = 0;
            LineDamageLocationOneID = 0;
            LineDamageLocationTwoID = 0;
        }

        public double GetLineTaxPercFormatted()
        {
            // A rate above 100 is divided by 100, as in TaxRateModel, so 1500 becomes 15; the
            // whole-number result rounds halves to even, so 12.5 becomes 12.
            if (LineTaxPerc > 100)
            {
                return System.Math.Round((LineTaxPerc / 100));
            }
            else
            {
                return System.Math.Round(LineTaxPerc);
            }
        }

        public void RecalculateTax(bool fromInclusive)
        {
            double taxPerc = GetLineTaxPercFormatted();
            // True extracts the tax already contained in Cost; false adds tax on top of
            // LineExclusivePrice.
            if (fromInclusive)
            {
                //Will be allowing costs below zero for credit notes steps
                if (Cost > 0)
                {
                    // This takes the tax share of an inclusive amount: Cost 115 at a rate of 15
                    // gives 115 × 15 / 115 = 15. Zero and negative costs give a tax of 0.
                    LineTaxAmount = System.Math.Round(((Cost * taxPerc) / (100 + taxPerc)), CALCULATION_ACCURACY_DECIMALS);
                }
                else
                {
                    LineTaxAmount = 0;
                }
            }
            else
            {
                //Will be allowing exclusive prices below zero for credit notes steps
                if (LineExclusivePrice > 0)
                {
                    // This is tax on an exclusive price: 100 at 15 gives 15, and 33.33 at 15 gives
                    // 4.9995 at four places. Zero and negative prices give 0.
                    LineTaxAmount = System.Math.Round(((LineExclusivePrice * taxPerc) / 100), CALCULATION_ACCURACY_DECIMALS);
                }
                else
                {
                    LineTaxAmount = 0;
                }
            }
        }

        //Attributes
        public int DamageID { get; set; }
        public int DamageNumber { get; set; }
        public int WorkOrderCode { get; set; }
        public double Cost { get; set; }
        public bool OldTaxSystem { get; set; }
        public float TaxPerc { get; set; }
        public int TaxCode { get; set; }
        //Identified the relevant part
        public int LinePartID { get; set; }
        public string LinePartDescription { get; set; }
        //Identified the relevant type
        public int LineTypeID { get; set; }
        public string LineTypeDescription { get; set; }
        public double LineExclusivePrice { get; set; }
        /// <summary>
        /// RecalculateTax reads this only through GetLineTaxPercFormatted, which rescales values
        /// above 100.
        /// </summary>
        public double LineTaxPerc { get; set; }
        /// <summary>
        /// Written by RecalculateTax and summed by WorkOrderHeader.RecalculateTotals.
        /// </summary>
        public double LineTaxAmount { get; set; }
        //The following fields identify damage description and billing information
        public string LineDamageDescription { get; set; }
        public string LineDamageRateCode { get; set; }
        public int LineDamageResNum { get; set; }
        public int LineDamageBillStatus { get; set; }
        public int LineDamageImportance { get; set; }
        public int LineDamageCategory { get; set; }
        public int LineDamageLocationOneID { get; set; }
        public int LineDamageLocationTwoID { get; set; }
    }
}
