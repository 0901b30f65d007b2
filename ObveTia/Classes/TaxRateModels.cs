/*
 * Holds a list of tax rates and finds the first one whose percentage is 0.
 */
using ObveTia;
using System.Collections.Generic;
namespace ObveTia.Classes
{
    public class TaxRateModels
    {
        public TaxRateModels()
        {
            TaxRateList = new List<TaxRateModel>();
            Response = null;
        }

        //Attributes
        public List<TaxRateModel> TaxRateList { get; set; }
        public ResponseStatus Response { get; set; }

        public TaxRateModel GetZeroTaxRate()
        {
            TaxRateModel oRecord = null;
            foreach(TaxRateModel model in TaxRateList)
            {
                // This is an exact double comparison, so only a stored 0 matches. The first zero
                // rate in list order wins, and null comes back when none exists or the list is
                // empty.
                if (model.TaxRatePercentage == 0)
                {
                    oRecord = model;
                    break;
                }
            }
            return oRecord;
        }
    }
}
