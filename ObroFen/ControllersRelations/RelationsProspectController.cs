/*
 * Serves a paged prospect search for one data set. The prospect table is built from the data set
 * alone; there is no backend switch and no Relations client check. The route's search text and
 * type, lastValue, active-state filter, category list and three status filters are passed to the
 * table. The comma-separated category list is first parsed into integers. A missing data set is
 * the only failure reported here, through the model's Response.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;

using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/relationsprospects")]
    [Authorize]
    public class RelationsProspectController : ApiController {
        #region Private methods

        /// <summary>
        /// Returns null for the literal "none", which the prospect query receives as no category
        /// filter. Otherwise it splits on commas and keeps each non-negative integer, so "2,,5"
        /// gives [2, 5]. Text such as "abc" still splits into one element and yields an empty list,
        /// not null.
        /// </summary>
        private List<int> GetCategoryFilters(string categoryFilterValues) {
            List<int> categoryFilters = null;

            if (categoryFilterValues != "none") {
                int parsedValue;
                string[] rawValues = categoryFilterValues.Split(new char[] { ',' });

                if (rawValues.Length > 0) {
                    categoryFilters = new List<int>();

                    for (int index = 0; index < rawValues.Length; index++) {
                        // TryParse failures and negative numbers are skipped, so a bad entry
                        // narrows the list instead of causing an error.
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
        public ProspectModels Get(string dataSetCode, string searchValue, int searchType, string lastValue, int activeStateFilter,
                                  string categoryFilters, int statusOneFilter, int statusTwoFilter, int statusThreeFilter) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ProspectModels prospectModels = new ProspectModels();

            if (zalvoviaDataSet != null) {
                ProspectTable prospectTable = new ProspectTable(zalvoviaDataSet);

                // The page size is read from ProspectPageSize, not from the customer or supplier
                // page sizes.
                prospectModels = prospectTable.GetAllRelationsProspects(zalvoviaDataSet, zalvoviaDataSet.ProspectPageSize,
                                                                        searchValue, searchType, lastValue,
                                                                        this.GetCategoryFilters(categoryFilters), activeStateFilter,
                                                                        statusOneFilter, statusTwoFilter, statusThreeFilter);
                // The table is closed only after its result has been assigned, so the returned
                // models no longer depend on an open connection.
                prospectTable.CloseConnection();
            }
            else
                prospectModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return prospectModels;
        }
        #endregion //RESTful methods
    }
}
