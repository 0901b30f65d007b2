/*
 * Exposes authorised HTTP routes under api/suppliers that list, fetch, create and update suppliers
 * for a dataset named by a code in the route. Each action first resolves the dataset through
 * ControllerHelper and returns the not-found response when there is none. Apart from the
 * default-filters route, a boolean route flag then picks the store: false goes to the accounting
 * interface chosen by ThirdPartyInterface (Pastel, Evolution or Xero), and true goes to the
 * Zalvovia tables chosen by ZalvoviaClientID, which is refused for datasets that don't use
 * Zalvovia. Failures found by these checks come back in the returned model's Response.
 */
using SeldeMex.General;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{
    /// <summary>
    /// Routes for Supplier.
    /// </summary>
    [RoutePrefix("api/suppliers")]
    [Authorize]
    public class SupplierController : ApiController
    {
        /// <summary>
        /// Turns the comma-separated category route segment into the list handed to the Pastel,
        /// Evolution and Xero readers. The exact literal "none" yields null. Any other value is
        /// split on commas, and every trimmed piece is added, empty ones included, so "A, ,B" gives
        /// ["A", "", "B"] and "A" gives ["A"].
        /// </summary>
        private List<string> GetCategoryFilters(string categoryFilterValues)
        {
            // Stays null only for "none". The comparison is exact and case-sensitive, so "None" is
            // split like any other value and becomes the one-item list ["None"].
            List<string> categoryFilters = null;
            if (categoryFilterValues != "none")
            {
                // Split always returns at least one element, even for input with no commas, so a
                // value other than "none" never produces an empty list.
                var arrCategFilters = categoryFilterValues.Split(',');
                if (arrCategFilters.Length > 0)
                {
                    categoryFilters = new List<string>();
                    for (int i = 0; i < arrCategFilters.Length; i++)
                    {
                        if(arrCategFilters[i].Trim().Length >= 0)
                        {
                            categoryFilters.Add(arrCategFilters[i].Trim());
                        }
                    }
                }
            }
            return categoryFilters;
        }

        /// <summary>
        /// Gets the suppliers paged.
        /// </summary>
        /// <param name="dataSetCode"></param>
        /// <param name="fromZalvovia"></param>
        /// <param name="loadDetails"></param>
        /// <param name="loadLinkedObjects"></param>
        /// <param name="filterValue"></param>
        /// <param name="filterType"></param>
        /// <param name="lastValue"></param>
        /// <param name="categoryFilters"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{dataSetCode}/{fromZalvovia:bool}/{loadDetails:bool}/{loadLinkedObjects:bool}/{filterValue}/{filterType:int}/{lastValue}/{categoryFilters}/")]
        public SupplierModels Get(string dataSetCode, bool fromZalvovia, bool loadDetails, bool loadLinkedObjects, string filterValue, int filterType, string lastValue, string categoryFilters)
        {
            // The helper trims and upper-cases the code before the lookup, so " abc " and "ABC"
            // find the same dataset. A null result means no dataset has that code.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            var supplierModels = new SupplierModels();

            // A null dataset skips all source routing and ends in the not-found response at the
            // end of the method.
            if (zalvoviaDataSet != null)
            {
                // fromZalvovia false reads from the dataset's accounting package; true reads from
                // the Zalvovia database.
                if (fromZalvovia == false)
                {
                    // Retrieving from Pastel/Evolution.
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        // An interface value that matches none of these cases runs no branch, so
                        // the empty SupplierModels created above is returned as it is.
                        case EnumThirdPartyInterface.Pastel:
                            // Pastel reads go through the dataset's PastelPath. The page size is
                            // the dataset's SuppliersPageSize, and filterValue, filterType and
                            // lastValue are passed through unchanged.
                            var pastelSuppTable = new PastelDBContext.Classes.PastelSupplierTable(zalvoviaDataSet.PastelPath, false);
                            supplierModels = pastelSuppTable.GetAllSuppliers(zalvoviaDataSet, loadDetails, loadLinkedObjects, zalvoviaDataSet.SuppliersPageSize, filterValue, filterType, lastValue, this.GetCategoryFilters(categoryFilters));
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            // Evolution settings come from either the Zalvovia database or the
                            // settings database, depending on UsesZalvovia. The table is built only
                            // when the lookup reports success.
                            var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                            // On a failed lookup the empty model is kept, and only its Response is
                            // replaced. The error text names the store that was searched: the
                            // Zalvovia database or the settings database.
                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                // The two boolean arguments are false, false here. The
                                // single-supplier read passes false, true, and both saves pass
                                // true, true, so the flags differ on purpose between these calls.
                                var evolutionSuppTable = new EvolutionDBContext.Classes.EvolutionSupplierTable(pastelEvoSetting, false, false);
                                supplierModels = evolutionSuppTable.GetAllSuppliers(zalvoviaDataSet, loadDetails, loadLinkedObjects, zalvoviaDataSet.SuppliersPageSize, filterValue, filterType, lastValue, this.GetCategoryFilters(categoryFilters));
                                // Closed once the page has been read. The table object is not used
                                // again in this request.
                                evolutionSuppTable.CloseConnection();
                            }
                            else
                            {
                                supplierModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;

                        case EnumThirdPartyInterface.Xero:
                            // Only datasets that use Zalvovia can hold Xero settings. Others get a
                            // blank setting, so this takes the error branch below.
                            var xeroSetting = ControllerHelper.GetXeroSetting(zalvoviaDataSet);
                            // This is true only when the dataset uses Zalvovia and its database
                            // returned a Xero setting whose Response reports success.
                            if(xeroSetting.Response.RequestSuccessful)
                            {
                                // The companion app is launched before the Xero table is built and
                                // queried.
                                XeroDBContext.Classes.XeroCompanionApp.LaunchXeroCompanionApp();
                                var xeroSuppTable = new XeroDBContext.Classes.XeroSupplierTable(xeroSetting);
                                // Xero uses GetSuppliersPaged instead of GetAllSuppliers, with the
                                // same detail, filter and category arguments.
                                supplierModels = xeroSuppTable.GetSuppliersPaged(zalvoviaDataSet, loadDetails, loadLinkedObjects, zalvoviaDataSet.CustomersPageSize, filterValue, filterType, lastValue, this.GetCategoryFilters(categoryFilters));
                                xeroSuppTable.CloseConnection();
                            }
                            else
                            {
                                // A non-Zalvovia dataset gets the generic "Not supported." text
                                // here. A Zalvovia dataset gets the missing Xero settings error.
                                supplierModels.Response = ControllerHelper.GetXeroSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                    }
                }
                else
                {
                    // Retrieving from Zalvovia.
                    if (zalvoviaDataSet.UsesZalvovia == true)
                    {
                        // A client ID other than Property or Relations matches no case, so the
                        // empty model is returned with its default Response.
                        switch (zalvoviaDataSet.ZalvoviaClientID)
                        {
                            case EnumZalvoviaClient.Property:
                                SupplierTableProperty propSuppTable = new SupplierTableProperty(zalvoviaDataSet);
                                // Zalvovia reads take only loadDetails and loadLinkedObjects. The
                                // paging, filter, lastValue and category route values are not
                                // passed to them.
                                supplierModels = propSuppTable.GetAllZalvoviaSuppliers(loadDetails, loadLinkedObjects);
                                propSuppTable.CloseConnection();
                                break;

                            case EnumZalvoviaClient.Relations:
                                SupplierTableRelations relSuppTable = new SupplierTableRelations(zalvoviaDataSet);
                                supplierModels = relSuppTable.GetAllZalvoviaSuppliers(loadDetails, loadLinkedObjects);
                                relSuppTable.CloseConnection();
                                break;
                        }
                    }
                    else
                    {
                        // fromZalvovia set to true on a dataset without Zalvovia is refused with
                        // the software error instead of being sent to the accounting interface.
                        supplierModels.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                supplierModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            return supplierModels;
        }


        /// <summary>
        /// Gets the default supplier list filters.
        /// </summary>
        /// <param name="dataSetCode"></param>
        /// <returns></returns>
        [HttpGet]
        [ActionName("GetDefaultSupplierFilters")]
        [Route("GetDefaultSupplierFilters/{dataSetCode}/")]
        public MobileAppDefSuppFilterModels GetDefaultSupplierFilters(string dataSetCode)
        {
            // Same trimmed, upper-cased lookup as the other routes, so the dataset code's case
            // does not matter.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            var swiftDefaultSupplierListFilters = new MobileAppDefSuppFilterModels();

            if (zalvoviaDataSet != null)
            {
                // The filters live only in the Zalvovia database, so non-Zalvovia datasets always
                // get an error here.
                if (zalvoviaDataSet.UsesZalvovia == true)
                {
                    //*NB* - At present this is Zalvovia DB only, so doesn't use third party interface setting.
                    //If need arises an equivalent setting for third party could be added to default in config.
                    var defSuppFiltersTable = new MobileAppDefSuppFiltersTable(zalvoviaDataSet);
                    // The table's result replaces the empty model as a whole, including its
                    // Response.
                    swiftDefaultSupplierListFilters = defSuppFiltersTable.GetAllSupplierListFilters();
                }
                else
                {
                    swiftDefaultSupplierListFilters.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                swiftDefaultSupplierListFilters.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            return swiftDefaultSupplierListFilters;
        }

        /// <summary>
        /// Gets the by supplier code.
        /// </summary>
        /// <param name="dataSetCode"></param>
        /// <param name="code"></param>
        /// <param name="loadDetails"></param>
        /// <param name="loadLinkedObjects"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{dataSetCode}/{code}/{fromZalvovia:bool}/{loadDetails:bool}/{loadLinkedObjects:bool}")]
        public SupplierModel Get(string dataSetCode, string code, bool fromZalvovia, bool loadDetails, bool loadLinkedObjects)
        {
            // Same dataset lookup and source routing as the paged Get, but it returns one supplier
            // chosen by code.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            var supplierModel = new SupplierModel();

            if (zalvoviaDataSet != null)
            {
                if (fromZalvovia == false)
                {
                    // Retrieving from Pastel/Evo.
                    switch((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        case EnumThirdPartyInterface.Pastel:
                            // Pastel lookups pass the dataset along with the code, unlike the
                            // Zalvovia lookups below.
                            var pastelSuppTable = new PastelDBContext.Classes.PastelSupplierTable(zalvoviaDataSet.PastelPath, false);
                            supplierModel = pastelSuppTable.GetSupplierByCode(zalvoviaDataSet, code, loadDetails, loadLinkedObjects);
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                // Unlike the paged read, the second flag is true here, while the
                                // first stays false as for every read.
                                var evolutionSuppTable = new EvolutionDBContext.Classes.EvolutionSupplierTable(pastelEvoSetting, false, true);
                                supplierModel = evolutionSuppTable.GetSupplierByCode(zalvoviaDataSet, code, loadDetails, loadLinkedObjects);
                                evolutionSuppTable.CloseConnection();
                            }
                            else
                            {
                                // The error text depends on UsesZalvovia, as in the paged Get.
                                supplierModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;

                        case EnumThirdPartyInterface.Xero:
                            // Xero reports an error in the response instead of throwing.
                            supplierModel.Response = new ResponseStatus() { ResponseError = "Getting individual suppliers is not supported with the Xero interface." };
                            break;
                    }
                }
                else
                {
                    // Retrieving from Zalvovia.
                    if (zalvoviaDataSet.UsesZalvovia == true)
                    {
                        // As in the paged Get, an unmatched client ID leaves the empty
                        // SupplierModel in place.
                        switch (zalvoviaDataSet.ZalvoviaClientID)
                        {
                            case EnumZalvoviaClient.Property:
                                SupplierTableProperty propSuppTable = new SupplierTableProperty(zalvoviaDataSet);
                                // The supplier code is passed exactly as it arrived in the route.
                                // Only the dataset code is trimmed and upper-cased.
                                supplierModel = propSuppTable.GetZalvoviaSupplierByCode(code, loadDetails, loadLinkedObjects);
                                propSuppTable.CloseConnection();
                                break;

                            case EnumZalvoviaClient.Relations:
                                SupplierTableRelations relSuppTable = new SupplierTableRelations(zalvoviaDataSet);
                                supplierModel = relSuppTable.GetZalvoviaSupplierByCode(code, loadDetails, loadLinkedObjects);
                                relSuppTable.CloseConnection();
                                break;
                        }
                    }
                    else
                    {
                        supplierModel.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                supplierModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            return supplierModel;
        }

        /// <summary>
        /// Saves the supplier.
        ///</summary>
        ///<param name="dataSetCode"></param>
        ///<param name="code"></param>
        /// <param name="toZalvovia"></param>
        /// <param name="supplierModel"></param>
        ///<returns></returns>
        [HttpPost]
        [Route("{dataSetCode}/{code}/{toZalvovia:bool}/")]
        public ResponseStatus Post(string dataSetCode, string code, bool toZalvovia, [FromBody] SupplierModel supplierModel)
        {
            // Creates a supplier. The key comes from the route's code segment, and the body model
            // must not carry a code of its own.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            var responseStatus = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // Guards the create path. For example, POST .../ABC/SUP01/false with a model Code
                // of "" hands SUP01 to the Evolution save, while a model Code of "X" stops at the
                // error below.
                if (supplierModel.Code.Length == 0)
                {
                    // Saving to Pastel/Evo.
                    if (toZalvovia == false)
                    {
                        switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                        {
                            // Pastel has no save here, so the blank ResponseStatus created above
                            // is returned with no error text set.
                            case EnumThirdPartyInterface.Pastel:
                                // Not Supported.
                                break;

                            case EnumThirdPartyInterface.PastelEvolution:
                                var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                                if (pastelEvoSetting.Response.RequestSuccessful)
                                {
                                    // Both flags are true for writes, unlike the read routes.
                                    var evolutionSuppTable = new EvolutionDBContext.Classes.EvolutionSupplierTable(pastelEvoSetting, true, true);
                                    // The route code, not supplierModel.Code, is handed to the
                                    // save as the supplier's code.
                                    responseStatus = evolutionSuppTable.SaveSupplier(supplierModel, code, zalvoviaDataSet);
                                    evolutionSuppTable.CloseConnection();
                                }
                                else
                                {
                                    responseStatus = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                                }
                                break;

                            case EnumThirdPartyInterface.Xero:
                                // Not Supported.
                                responseStatus.ResponseError = "Saving suppliers is not supported with the Xero interface.";
                                break;
                        }
                    }
                    else
                    {
                        // Saving to Zalvovia.
                        if (zalvoviaDataSet.UsesZalvovia == true)
                        {
                            // A client ID other than Property or Relations leaves the blank
                            // ResponseStatus as the result.
                            switch (zalvoviaDataSet.ZalvoviaClientID)
                            {
                                case EnumZalvoviaClient.Property:
                                    SupplierTableProperty propSuppTable = new SupplierTableProperty(zalvoviaDataSet);
                                    // The Zalvovia save gets the route code as the key for the new
                                    // record.
                                    responseStatus = propSuppTable.SaveZalvoviaSupplier(supplierModel, code);
                                    propSuppTable.CloseConnection();
                                    break;

                                case EnumZalvoviaClient.Relations:
                                    SupplierTableRelations relSuppTable = new SupplierTableRelations(zalvoviaDataSet);
                                    // The Relations table gets the same model and route code as
                                    // the Property table.
                                    responseStatus = relSuppTable.SaveZalvoviaSupplier(supplierModel, code);
                                    relSuppTable.CloseConnection();
                                    break;
                            }
                        }
                        else
                        {
                            // toZalvovia set to true on a dataset without Zalvovia is refused with
                            // the software error.
                            responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                        }
                    }
                }
                else
                {
                    // Reached when the model already has a code. Changes to an existing supplier
                    // go through Put, which requires the code.
                    responseStatus.ResponseError = "New supplier model must not contain a code.";                    
                }
            }
            else
            {
                // The dataset is looked up before the model is inspected, so an unknown dataset
                // reports not-found even when the model is invalid.
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            return responseStatus;
        }

        /// <summary>
        /// Updates the supplier.
        ///</summary>
        /// <param name="dataSetCode"></param>
        /// <param name="toZalvovia"></param>
        /// <param name="supplierModel"></param>
        ///<returns></returns>
        [HttpPut]
        [Route("{dataSetCode}/{toZalvovia:bool}/")]
        public ResponseStatus Put(string dataSetCode, bool toZalvovia, [FromBody] SupplierModel supplierModel)
        {
            // Updates a supplier. There is no code segment in the route, so the model's own Code
            // is the key for every store.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            var responseStatus = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // This is the reverse of the Post check: an update is accepted only when
                // supplierModel.Code is non-empty.
                if (supplierModel.Code.Length > 0)
                {
                    // Saving to Pastel/Evo.
                    if(toZalvovia == false)
                    {
                        switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                        {
                            // Pastel takes no action, so the blank ResponseStatus is returned with
                            // no error text.
                            case EnumThirdPartyInterface.Pastel:
                                break;

                            case EnumThirdPartyInterface.PastelEvolution:

                                var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                                if (pastelEvoSetting.Response.RequestSuccessful)
                                {
                                    var evolutionSuppTable = new EvolutionDBContext.Classes.EvolutionSupplierTable(pastelEvoSetting, true, true);
                                    // This is the same SaveSupplier call as on the create path.
                                    // Only the key differs: it is taken from the model instead of
                                    // the route.
                                    responseStatus = evolutionSuppTable.SaveSupplier(supplierModel, supplierModel.Code, zalvoviaDataSet);
                                    evolutionSuppTable.CloseConnection();
                                }
                                else
                                {
                                    responseStatus = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                                }
                                break;

                            case EnumThirdPartyInterface.Xero:
                                // Not Supported.
                                responseStatus.ResponseError = "Updating suppliers is not supported with the Xero interface.";
                                break;
                        }
                    }
                    else
                    {
                        // Saving to Zalvovia.
                        if (zalvoviaDataSet.UsesZalvovia == true)
                        {
                            switch (zalvoviaDataSet.ZalvoviaClientID)
                            {
                                case EnumZalvoviaClient.Property:
                                    SupplierTableProperty propSuppTable = new SupplierTableProperty(zalvoviaDataSet);
                                    // Zalvovia updates call the same SaveZalvoviaSupplier used for
                                    // creates, keyed by the model's code.
                                    responseStatus = propSuppTable.SaveZalvoviaSupplier(supplierModel, supplierModel.Code);
                                    propSuppTable.CloseConnection();
                                    break;

                                case EnumZalvoviaClient.Relations:
                                    SupplierTableRelations relSuppTable = new SupplierTableRelations(zalvoviaDataSet);
                                    responseStatus = relSuppTable.SaveZalvoviaSupplier(supplierModel, supplierModel.Code);
                                    relSuppTable.CloseConnection();
                                    break;
                            }
                        }
                        else
                        {
                            // A toZalvovia update on a dataset that doesn't use Zalvovia gets the
                            // same software error as Post.
                            responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                        }
                    }
                }
                else
                {
                    // Reached when the model's Code is empty. New suppliers go through Post with a
                    // code in the route.
                    responseStatus.ResponseError = "Existing supplier model must contain a code.";
                }
            }
            else
            {
                // As in Post, the dataset check runs before the model's code is examined.
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            return responseStatus;
        }
    }
}
