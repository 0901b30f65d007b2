/*
 * Serves authorised GET requests under api/pricelists for price list names, either all of them or
 * one by integer ID. Price lists are read only for Evolution datasets: after the dataset resolves
 * and its Evolution settings load, EvolutionPriceListNameTable produces the models. A dataset on
 * any other interface gets the NOT_SUPPORTED_ERROR message instead. Both routes start with the
 * action name as a literal segment, which is what tells the two actions apart.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using System.Web.Http;
using System.Web.Http.Description;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the Price List information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/pricelists")]
    public class PriceListController : ApiController
    {
        /// <summary>
        /// Shared by both actions so their rejection message stays identical; it is placed in
        /// ResponseError and nowhere else.
        /// </summary>
        private const string NOT_SUPPORTED_ERROR = "Price List information is only supported for Evolution datasets.";

        #region Methods

        /// <summary>
        /// Gets all price list names
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <returns>Returns the price list names</returns>
        [HttpGet]
        [ActionName("GetPriceListNames")]
        [Route("GetPriceListNames/{dataSetCode}/")]
        public ObveTia.Classes.PriceListNameModels GetPriceListNames(string dataSetCode)
        {
            // A null dataset is the one case that goes straight to the not-found response.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Built before branching so every error path returns a non-null model whose Response
            // alone is filled.
            PriceListNameModels priceListNameModels = new PriceListNameModels();                       

            if (zalvoviaDataSet != null)
            {
                // Compared as an integer, so Pastel and any unknown interface value alike fall to
                // the not-supported branch.
                if (zalvoviaDataSet.ThirdPartyInterface == (int)ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution)
                {
                    // The Evolution settings must report RequestSuccessful before they are handed
                    // to the price list table.
                    ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {                      
                        // Both actions build this table with false as the second argument.
                        EvolutionDBContext.Classes.EvolutionPriceListNameTable evolutionPriceListNameTable = new EvolutionDBContext.Classes.EvolutionPriceListNameTable(pastelEvoSetting, false);
                        priceListNameModels = evolutionPriceListNameTable.GetAllPriceListNames();                        
                    }
                    else
                    {
                        // The error is built from the dataset rather than taken from the failed
                        // settings' Response.
                        priceListNameModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                    }
                }
                else
                {
                    priceListNameModels.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = NOT_SUPPORTED_ERROR };
                }
            }
            else
            {
                priceListNameModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return priceListNameModels;
        }

        /// <summary>
        /// Gets a price list name by a given ID
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="id">The price list name ID for the price list to get</param>
        /// <returns>Returns the price list name</returns>
        [HttpGet]
        [ActionName("GetPriceListNameByID")]
        [Route("GetPriceListNameByID/{dataSetCode}/{id:int}")]
        public ObveTia.Classes.PriceListNameModel GetPriceListNameByID(string dataSetCode, int id)
        {
            // The {id:int} constraint keeps non-numeric IDs from reaching this method; for
            // example, GetPriceListNameByID/ABC/5 binds dataSetCode ABC and id 5.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            PriceListNameModel priceListNameModel = new PriceListNameModel();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ThirdPartyInterface == (int)ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution)
                {
                    ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {                         
                        EvolutionDBContext.Classes.EvolutionPriceListNameTable evolutionPriceListNameTable = new EvolutionDBContext.Classes.EvolutionPriceListNameTable(pastelEvoSetting, false);
                        // What comes back for an ID that names no price list is decided by
                        // GetPriceListNameByID.
                        priceListNameModel = evolutionPriceListNameTable.GetPriceListNameByID(id);
                    }
                    else
                    {
                        priceListNameModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                    }
                }
                else
                {
                    // Same constant as the list action, so both report unsupported interfaces
                    // identically.
                    priceListNameModel.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = NOT_SUPPORTED_ERROR };
                }
            }
            else
            {
                priceListNameModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return priceListNameModel;
        }

        #endregion                            
    }
}
