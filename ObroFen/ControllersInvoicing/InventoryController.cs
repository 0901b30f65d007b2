/*
 * Serves authorised HTTP GET endpoints under api/inventory that find a dataset by its code and
 * read inventory, stock-level and selling-price data from the accounting backend that dataset is
 * set up for. Every action follows the same path: resolve the dataset through ControllerHelper,
 * branch on its ThirdPartyInterface value, build a table object from the Pastel path or from the
 * Evolution settings, and return the model that object produces. Problems detected here are
 * reported by setting the Response property on a newly built model, not through an HTTP error
 * status. The two Get actions handle Pastel and Evolution, while the pricing region rejects every
 * interface other than Evolution with a fixed message.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;
using System.Web.Http.Description;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the Inventory information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/inventory")]
    public class InventoryController : ApiController
    {
        /// <summary>
        /// Loads the inventory items up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="multiStoreFilter">The filter to apply to the multistores, this will either do a =, LIKE, or !=</param>
        /// <param name="loadMultiStores">Determines whether or not to load the multistores at item level</param>
        /// <param name="defaultPriceListNameID">The default price list name to load the price for, if 0 then the first price list name will be loaded</param>
        /// <returns>Returns the inventory models</returns>
        [HttpGet]
        [Route("{dataSetCode}/{multiStoreFilter}/{loadMultiStores:bool}/{defaultPriceListNameID:int}")]
        public ObveTia.Classes.InventoryModels Get(string dataSetCode, string multiStoreFilter, bool loadMultiStores, int defaultPriceListNameID)
        {
            // A null result is the one case treated as an unknown dataset, and it is checked
            // before any property of the dataset is read.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Built before branching so every path, including the error branches and the default
            // case, has a non-null object to return; the backend branches replace it with the
            // object the table returns.
            ObveTia.Classes.InventoryModels inventoryModels = new ObveTia.Classes.InventoryModels();

            if (zalvoviaDataSet != null)
            {
                // The stored integer is cast to the enum; a value matching neither Pastel nor
                // PastelEvolution falls to the empty default case, and the new model is returned
                // with no Response set here.
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:

                        // The Pastel backend is reached through the dataset's PastelPath alone,
                        // with no separate settings lookup.
                        PastelDBContext.Classes.PastelInventoryTable pastelInventoryTable = new PastelDBContext.Classes.PastelInventoryTable(zalvoviaDataSet.PastelPath);
                        // defaultPriceListNameID is not passed on this branch, so for Pastel
                        // datasets the last route segment only has to satisfy the int constraint.
                        // For example, api/inventory/ABC/XYZ/true/0 binds dataSetCode ABC,
                        // multiStoreFilter XYZ, loadMultiStores true and defaultPriceListNameID 0.
                        inventoryModels = pastelInventoryTable.GetAllInventoryItems(multiStoreFilter, loadMultiStores);

                        break;
                    case EnumThirdPartyInterface.PastelEvolution:

                        // Evolution needs connection settings resolved from the dataset first;
                        // their Response reports whether that lookup worked and must be checked
                        // before the settings go to a table.
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // The collection reads construct the table with false as the second
                            // argument, while the single-item Get below passes true.
                            EvolutionDBContext.Classes.EvolutionInventoryTable evolutionInventoryTable = new EvolutionDBContext.Classes.EvolutionInventoryTable(pastelEvoSetting, false);
                            inventoryModels = evolutionInventoryTable.GetAllInventoryItems(multiStoreFilter, loadMultiStores, defaultPriceListNameID);
                        }
                        else
                        {
                            // The error comes from the dataset rather than from
                            // pastelEvoSetting.Response, and it replaces only the Response of the
                            // otherwise empty model.
                            inventoryModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                // Reached when the code resolves to no dataset; the returned model carries nothing
                // but this error.
                inventoryModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return inventoryModels;
        }

        /// <summary>
        /// Loads the inventory item up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="code">The inventory code to load</param>
        /// <returns>Returns the inventory model</returns>
        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public ObveTia.Classes.InventoryModel Get(string dataSetCode, string code)
        {
            // The route {dataSetCode}/{code} has two segments, so it cannot match the same request
            // as the four-segment list route above.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.InventoryModel inventoryModel = new ObveTia.Classes.InventoryModel();

            if (zalvoviaDataSet != null)
            {
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelInventoryTable pastelInventoryTable = new PastelDBContext.Classes.PastelInventoryTable(zalvoviaDataSet.PastelPath);
                        // The code segment is passed as bound; what comes back for an unknown code
                        // is decided by GetInventoryItemByCode.
                        inventoryModel = pastelInventoryTable.GetInventoryItemByCode(code);

                        break;
                    case EnumThirdPartyInterface.PastelEvolution:

                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // Unlike the list read, this lookup passes true as the second
                            // constructor argument.
                            EvolutionDBContext.Classes.EvolutionInventoryTable evolutionInventoryTable = new EvolutionDBContext.Classes.EvolutionInventoryTable(pastelEvoSetting, true);
                            inventoryModel = evolutionInventoryTable.GetInventoryItemByCode(code);
                        }
                        else
                        {
                            inventoryModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                inventoryModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return inventoryModel;
        }

        #region Pricing Methods

        /// <summary>
        /// Endpoint to get all inventory stock levels across all stores
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <returns>Returns the inventory stock models</returns>
        [HttpGet]
        [ActionName("GetAllInventoryStockLevels")]
        [Route("GetAllInventoryStockLevels/{dataSetCode}/")]
        public ObveTia.Classes.InventoryStockModels GetAllInventoryStockLevels(string dataSetCode)
        {
            // A path such as api/inventory/GetAllInventoryStockLevels/ABC also fits the
            // {dataSetCode}/{code} template, but Web API attribute routing ranks the literal first
            // segment ahead of a parameter, so this action is chosen.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.InventoryStockModels inventoryStockModels = new ObveTia.Classes.InventoryStockModels();

            if (zalvoviaDataSet != null)
            {
                // The raw integer is compared with the enum value instead of switching, because
                // every other interface, Pastel included, gets the same not-supported error below.
                if (zalvoviaDataSet.ThirdPartyInterface == (int)EnumThirdPartyInterface.PastelEvolution)
                {
                    ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionDBContext.Classes.EvolutionInventoryTable evolutionInventoryTable = new EvolutionDBContext.Classes.EvolutionInventoryTable(pastelEvoSetting, false);
                        // The stock list replaces the empty model only after the settings check
                        // succeeded.
                        inventoryStockModels = evolutionInventoryTable.GetAllInventoryStockLevels();
                    }
                    else
                    {
                        inventoryStockModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                    }
                }
                else
                {
                    // Only ResponseError is set in the initializer, so the other members of this
                    // status keep their defaults and the stock list stays as constructed.
                    inventoryStockModels.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = "Inventory stock levels are only supported for Evolution datasets." };
                }
            }
            else
            {
                inventoryStockModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return inventoryStockModels;
        }

        /// <summary>
        /// Endpoint to get all inventory items selling prices
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="priceListNameID">The price list name ID to get the prices for</param>
        /// <param name="loadPriceListNames">Determines whether or not to load the price list names</param>
        /// <returns>Returns the inventory selling price models</returns>
        [HttpGet]
        [ActionName("GetAllInventorySellingPrices")]
        [Route("GetAllInventorySellingPrices/{dataSetCode}/{priceListNameID:int}/{loadPriceListNames:bool}")]
        public ObveTia.Classes.InventorySellingPriceModels GetAllInventorySellingPrices(string dataSetCode, int priceListNameID, bool loadPriceListNames)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.InventorySellingPriceModels inventorySellingPriceModels = new ObveTia.Classes.InventorySellingPriceModels();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ThirdPartyInterface == (int)EnumThirdPartyInterface.PastelEvolution)
                {
                    ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {
                        // Selling prices come from the price-list-prices table, not the inventory
                        // table; the route values pass through unchanged, so
                        // .../GetAllInventorySellingPrices/ABC/3/true reaches the call as 3 and
                        // true.
                        EvolutionDBContext.Classes.EvolutionPriceListPricesTable evolutionPriceListPricesTable = new EvolutionDBContext.Classes.EvolutionPriceListPricesTable(pastelEvoSetting, false);
                        inventorySellingPriceModels = evolutionPriceListPricesTable.GetAllInventorySellingPrices(priceListNameID, loadPriceListNames);
                    }
                    else
                    {
                        inventorySellingPriceModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                    }
                }
                else
                {
                    // Pastel datasets and any unknown interface value both land here with this
                    // fixed message.
                    inventorySellingPriceModels.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = "Inventory selling prices are only supported for Evolution datasets." };
                }
            }
            else
            {
                inventorySellingPriceModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return inventorySellingPriceModels;
        }

        /// <summary>
        /// Endpoint to get inventory selling prices for an item
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="itemCode">The inventory item code to get the selling prices</param>
        /// <param name="multiStoreCode">The multistore code to get the selling prices for</param>
        /// <returns>Returns the inventory item selling price models</returns>
        [HttpGet]
        [ActionName("GetInventoryItemSellingPrices")]
        [Route("GetInventoryItemSellingPrices/{dataSetCode}/{itemCode}/{multiStoreCode}")]
        public ObveTia.Classes.InventoryItemSellingPriceModels GetInventoryItemSellingPrices(string dataSetCode, string itemCode, string multiStoreCode)
        {
            // The item code and multistore code segments carry no route constraint and are passed
            // to GetInventoryItemSellingPrices as bound, without checks in this method.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.InventoryItemSellingPriceModels inventoryItemSellingPriceModels = new ObveTia.Classes.InventoryItemSellingPriceModels();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ThirdPartyInterface == (int)EnumThirdPartyInterface.PastelEvolution)
                {
                    ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {
                        // The price table is built with false as the second argument, the same as
                        // in the all-prices action.
                        EvolutionDBContext.Classes.EvolutionPriceListPricesTable evolutionPriceListPricesTable = new EvolutionDBContext.Classes.EvolutionPriceListPricesTable(pastelEvoSetting, false);
                        inventoryItemSellingPriceModels = evolutionPriceListPricesTable.GetInventoryItemSellingPrices(itemCode, multiStoreCode);
                    }
                    else
                    {
                        inventoryItemSellingPriceModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                    }
                }
                else
                {
                    // The message differs from the other pricing actions only in naming item
                    // selling prices.
                    inventoryItemSellingPriceModels.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = "Inventory item selling prices are only supported for Evolution datasets." };
                }
            }
            else
            {
                inventoryItemSellingPriceModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return inventoryItemSellingPriceModels;
        }

        #endregion Pricing Methods
    }
}
