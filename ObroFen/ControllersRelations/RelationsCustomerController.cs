/*
 * Serves a paged customer search for one data set, reading customers from whichever accounting
 * backend the data set is configured for. The route carries the search text and type, a lastValue,
 * an active-state filter, three status filters and a comma-separated list of category ids. The
 * category list is turned into integers before either backend is called. ThirdPartyInterface then
 * picks the Pastel table, opened from a path, or the Xero table, which first needs valid Xero
 * settings. Unlike the person and category controllers, this one does not check the Relations
 * client.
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
    [RoutePrefix("api/relationscustomers")]
    [Authorize]
    public class RelationsCustomerController : ApiController {
        #region Private methods

        /// <summary>
        /// Turns the category route segment into ids: the literal "none" gives null, anything else
        /// is split on commas and keeps only non-negative integers. For example "3,x,-1,7" gives
        /// [3, 7]. Split always returns at least one element, so a string with no valid id gives an
        /// empty list rather than null.
        /// </summary>
        private List<int> GetCategoryFilters(string categoryFilterValues) {
            List<int> categoryFilters = null;

            if (categoryFilterValues != "none") {
                int parsedValue;
                string[] rawValues = categoryFilterValues.Split(new char[]{','});

                if (rawValues.Length > 0) {
                    categoryFilters = new List<int>();

                    for (int index = 0; index < rawValues.Length; index++) {
                        // Entries that fail to parse or are negative are dropped silently instead
                        // of failing the request.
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
        public CustomerModels Get(string dataSetCode, string searchValue, int searchType, string lastValue, int activeStateFilter, 
                                  string categoryFilters, int statusOneFilter, int statusTwoFilter, int statusThreeFilter) {

            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            CustomerModels customerModels = new CustomerModels();

            if (zalvoviaDataSet != null) {
                // The switch has no default, so an interface value other than Pastel or Xero
                // returns the empty model with its default Response.
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface) {
                    case EnumThirdPartyInterface.Pastel: {
                            PastelCustomerTable pastelCustomerTable = new PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                            // The page size comes from the data set's CustomersPageSize. The
                            // search arguments are passed through as the route gave them, apart
                            // from the parsed category list.
                            customerModels = pastelCustomerTable.GetAllRelationsCustomers(zalvoviaDataSet, zalvoviaDataSet.CustomersPageSize,
                                                                                          searchValue, searchType, lastValue,
                                                                                          this.GetCategoryFilters(categoryFilters), activeStateFilter,
                                                                                          statusOneFilter, statusTwoFilter, statusThreeFilter);
                            break;
                        }
                    case EnumThirdPartyInterface.Xero: {
                            XeroSetting xeroSetting = ControllerHelper.GetXeroSetting(zalvoviaDataSet);

                            // If the Xero settings cannot be loaded, no Xero call is made and the
                            // helper's settings error is returned instead.
                            if (xeroSetting.Response.RequestSuccessful) {
                                // The companion app is launched before the Xero table is created,
                                // and the paged read runs after that.
                                XeroCompanionApp.LaunchXeroCompanionApp();
                                XeroCustomerTable xeroTable = new XeroCustomerTable(xeroSetting);
                                customerModels = xeroTable.GetRelationsCustomersPaged(zalvoviaDataSet, zalvoviaDataSet.CustomersPageSize, searchValue,
                                                                                      searchType, lastValue, this.GetCategoryFilters(categoryFilters), activeStateFilter,
                                                                                      statusOneFilter, statusTwoFilter, statusThreeFilter);
                                // The Xero table's connection is closed once the page has been
                                // read into customerModels.
                                xeroTable.CloseConnection();
                            }
                            else {
                                customerModels.Response = ControllerHelper.GetXeroSettingErrorResponse(zalvoviaDataSet);
                            }

                            break;
                        }
                }
            }
            else
                customerModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return customerModels;
        }
        #endregion //RESTful methods
    }
}
