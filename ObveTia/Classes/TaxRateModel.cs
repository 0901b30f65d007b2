/*
 * Describes one tax rate and turns its stored percentage into a whole-number value.
 */
using ObveTia;
using System;
namespace ObveTia.Classes
{
    public class TaxRateModel
    {
        public TaxRateModel()
        {
            EvoTaxCode = "";
            TaxRateNumber = -1;
            TaxRateDescription = "";
            TaxRatePercentage = 0;
            Response = null;
        }

        public double GetTaxRatePercFormatted()
        {
            // A value above 100 is divided down, so 1500 gives 15. Math.Round rounds halves to
            // even, so 14.5 gives 14; exactly 100 passes through unchanged.
            if (TaxRatePercentage > 100)
            {
                return Math.Round((TaxRatePercentage / 100));
            }
            else
            {
                return Math.Round(TaxRatePercentage);
            }
        }

        //Attributes
        public string EvoTaxCode { get; set; }
        public int TaxRateNumber { get; set; }
        public string TaxRateDescription { get; set; }
        public double TaxRatePercentage { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
