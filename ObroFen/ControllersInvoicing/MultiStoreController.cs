/*
 * Serves authorised GET requests under api/multistores that list a dataset's multi stores or fetch
 * one by code. Each action resolves the dataset through ControllerHelper, then reads
 * PastelMultiStoreTable at the dataset's PastelPath for Pastel, or EvolutionWarehouseTable for
 * Evolution once the Evolution settings load. Evolution warehouses are therefore returned in the
 * same MultiStoreModels and MultiStoreModel shapes as Pastel multi stores. Problems detected here
 * go into the Response property of the returned model.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using System.Web.Http;
using System.Web.Http.Description;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the MultiStore information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/multistores")]
    public class MultiStoreController : ApiController
    {
        /// <summary>
        /// Loads the multi stores up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <returns>Returns the multi store models</returns>
        [HttpGet]
        [Route("{dataSetCode}")]
        public ObveTia.Classes.MultiStoreModels Get(string dataSetCode)
        {
            // A null dataset is the single case that skips the switch and yields the not-found
            // response.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Built before branching so the error paths and the default case still return a
            // non-null model.
            MultiStoreModels multiStoreModels = new MultiStoreModels();

            if (zalvoviaDataSet != null)
            {
                // Interface values other than Pastel and PastelEvolution reach the empty default
                // case, which returns the new model unchanged.
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelMultiStoreTable pastelMultiStoreTable = new PastelDBContext.Classes.PastelMultiStoreTable(zalvoviaDataSet.PastelPath);
                        multiStoreModels = pastelMultiStoreTable.GetAllMultiStores();

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        // The settings lookup reports its own success, and only when
                        // RequestSuccessful is true are the settings handed to the warehouse
                        // table.
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // The list read constructs the table with false as the second
                            // argument, while the single lookup below uses true.
                            EvolutionDBContext.Classes.EvolutionWarehouseTable evolutionWarehouseTable = new EvolutionDBContext.Classes.EvolutionWarehouseTable(pastelEvoSetting, false);
                            multiStoreModels = evolutionWarehouseTable.GetAllWarehouses();
                        }
                        else
                        {
                            // The error text is built from the dataset, not taken from
                            // pastelEvoSetting.Response.
                            multiStoreModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                multiStoreModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return multiStoreModels;
        }

        /// <summary>
        /// Loads the Mult iStore up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="code">The multistore code</param>
        /// <returns>Returns the multi store model</returns>
        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public ObveTia.Classes.MultiStoreModel Get(string dataSetCode, string code)
        {
            // The route {dataSetCode}/{code} has two segments and the list route one, so the two
            // Get overloads never compete for the same request.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            MultiStoreModel multiStoreModel = new MultiStoreModel();

            if (zalvoviaDataSet != null)
            {
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelMultiStoreTable pastelMultiStoreTable = new PastelDBContext.Classes.PastelMultiStoreTable(zalvoviaDataSet.PastelPath);
                        // The code segment is passed straight to the lookup; how an unknown code
                        // is handled is left to GetMultiStoreByCode.
                        multiStoreModel = pastelMultiStoreTable.GetMultiStoreByCode(code);

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            EvolutionDBContext.Classes.EvolutionWarehouseTable evolutionWarehouseTable = new EvolutionDBContext.Classes.EvolutionWarehouseTable(pastelEvoSetting, true);
                            multiStoreModel = evolutionWarehouseTable.GetWarehouseByCode(code);
                        }
                        else
                        {
                            multiStoreModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                // Reached only when the dataset code resolves to nothing, so no backend is
                // contacted.
                multiStoreModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return multiStoreModel;
        }
    }
}
