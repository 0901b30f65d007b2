/*
 * Serves a paged supplier search for one data set, reading suppliers from the Pastel or Xero
 * backend named by the data set's ThirdPartyInterface. The route supplies the search text and
 * type, a lastValue, an active-state filter, a comma-separated list of category ids and three
 * status filters. The category list is parsed into integers and passed to the chosen table with
 * the supplier page size. For Xero, the settings must load successfully before the companion app
 * is launched and the table is used. The Relations client is not checked here.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using PastelDBContext.Classes;
using XeroDBContext.Classes;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/relationssuppliers")]
    [Authorize]
    public class RelationsSupplierController : ApiController {
        #region Private methods

        /// <summary>
        /// "none" yields null, meaning no category filter. Any other text is split on commas and
        /// keeps only non-negative integers, so "4,-2,9" gives [4, 9]. Because Split returns at
        /// least one element, input with no valid entries gives an empty list instead of null.
        /// </summary>
        private List<int> GetCategoryFilters(string categoryFilterValues) {
            List<int> categoryFilters = null;

            if (categoryFilterValues != "none") {
                int parsedValue;
                string[] rawValues = categoryFilterValues.Split(new char[] { ',' });

                if (rawValues.Length > 0) {
                    categoryFilters = new List<int>();

                    for (int index = 0; index < rawValues.Length; index++) {
                        // Both conditions must hold; a non-numeric or negative entry is ignored
                        // without notice.
                        if (int.TryParse(rawValues[index], out parsedValue) && parsedValue >= 0) {
                            categoryFilters.Add(parsedValue);
                        }
                    }
                }
            }

            return categoryFilters;
        }
        #endregion //Private methods

        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}/{searchValue}/{searchType:int}/{lastValue}/{activeStateFilter:int}/{categoryFilters}/{statusOneFilter:int}/{statusTwoFilter:int}/{statusThreeFilter:int}/")]
        public SupplierModels Get(string dataSetCode, string searchValue, int searchType, string lastValue, int activeStateFilter, 
                                  string categoryFilters, int statusOneFilter, int statusTwoFilter, int statusThreeFilter) {

            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            SupplierModels supplierModels = new SupplierModels();

            if (zalvoviaDataSet != null) {
                // There is no default case, so an unrecognised interface returns the empty
                // SupplierModels with its default Response.
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface) {
                    case EnumThirdPartyInterface.Pastel: {
                            PastelSupplierTable pastelSupplierTable = new PastelSupplierTable(zalvoviaDataSet.PastelPath, false);
                            // The page size is SuppliersPageSize from the data set, and the
                            // category filter is parsed again here at the call.
                            supplierModels = pastelSupplierTable.GetAllRelationsSuppliers(zalvoviaDataSet, zalvoviaDataSet.SuppliersPageSize,
                                                                                          searchValue, searchType, lastValue,
                                                                                          this.GetCategoryFilters(categoryFilters), activeStateFilter,
                                                                                          statusOneFilter, statusTwoFilter, statusThreeFilter);
                            break;
                        }
                    case EnumThirdPartyInterface.Xero: {
                            XeroSetting xeroSetting = ControllerHelper.GetXeroSetting(zalvoviaDataSet);

                            // A failed settings load skips the companion app and the Xero table
                            // entirely, and returns the settings error from the helper.
                            if (xeroSetting.Response.RequestSuccessful) {
                                // Launched before the Xero supplier table is created; the paged
                                // read follows.
                                XeroCompanionApp.LaunchXeroCompanionApp();
                                XeroSupplierTable xeroTable = new XeroSupplierTable(xeroSetting);
                                supplierModels = xeroTable.GetRelationsSuppliersPaged(zalvoviaDataSet, zalvoviaDataSet.SuppliersPageSize, searchValue,
                                                                                      searchType, lastValue, this.GetCategoryFilters(categoryFilters), activeStateFilter,
                                                                                      statusOneFilter, statusTwoFilter, statusThreeFilter);
                                // Closed after the paged result is stored, and only on the Xero
                                // path.
                                xeroTable.CloseConnection();
                            }
                            else {
                                supplierModels.Response = ControllerHelper.GetXeroSettingErrorResponse(zalvoviaDataSet);
                            }

                            break;
                        }
                }
            }
            else
                supplierModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return supplierModels;
        }
        #endregion //RESTful methods
    }
}
