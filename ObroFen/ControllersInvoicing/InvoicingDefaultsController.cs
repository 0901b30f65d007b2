using ObroFen.Classes;
using ObveTia.Classes;
using System.Web.Http;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the Invoice Defaults information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/invoicingdefaults")]
    public class InvoicingDefaultsController : ApiController
    {
        /// <summary>
        /// Loads the invoicing defaults up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="pastelUserID">The Pastel User ID to use to filter the default warehouse/sales rep</param>
        /// <param name="salesManCode">The sales man code to use to filter the default warehouse</param>
        /// <param name="costCode">The cost code to load the default tax rate (used for Zalvovia calculation only)</param>
        /// <param name="multiStoreCode">The multi store code to load the default tax rate (used for Zalvovia calculation only)</param>
        /// <param name="taxRateNumber">The tax rate number to load that corresponds to the default tax rate (used for Zalvovia calculation only)</param>
        /// <returns>Returns the invoicing defaults model</returns>
        [HttpGet]
        [Route("{dataSetCode}/{pastelUserID:int}/{salesManCode}/{costCode}/{multiStoreCode}/{taxRateNumber:int}")]
        public ObveTia.Classes.InvoicingDefaultsModel Get(string dataSetCode, int pastelUserID, string salesManCode, string costCode, string multiStoreCode, int taxRateNumber)
        {
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.InvoicingDefaultsModel invoicingDefaultsModel = new ObveTia.Classes.InvoicingDefaultsModel();
            // This stays null for Pastel datasets, and the helper gets null in that case.
            PastelEvoSetting pastelEvoSetting = null;
            // The flag lets Pastel datasets, which skip the settings load, fall through to the
            // shared helper call.
            bool errorFound = false;

            if (zalvoviaDataSet != null)
            {
                // Only Evolution needs settings loaded; every other interface, Pastel included,
                // goes straight to the helper.
                if (zalvoviaDataSet.ThirdPartyInterface == (int)ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution)
                {
                    pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (!pastelEvoSetting.Response.RequestSuccessful)
                    {
                        invoicingDefaultsModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        errorFound = true;
                    }
                }

                // The helper runs for any interface value whose settings did not fail, not just
                // the two known back ends.
                if (!errorFound)
                {
                    InvoicingDefaultsHelper invoicingDefaultsHelper = new InvoicingDefaultsHelper(zalvoviaDataSet, pastelEvoSetting);
                    // costCode, multiStoreCode and taxRateNumber only feed the default tax rate;
                    // pastelUserID and salesManCode narrow the default warehouse and sales rep.
                    invoicingDefaultsHelper.LoadInvoicingDefaults(pastelUserID, salesManCode, costCode, multiStoreCode, taxRateNumber);
                    // The helper's instance replaces the pre-built model, so its Response is the
                    // one the caller receives.
                    invoicingDefaultsModel = invoicingDefaultsHelper.InvoicingDefaultsInstance;
                }
            }
            else
            {
                invoicingDefaultsModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return invoicingDefaultsModel;
        }
    }
}
