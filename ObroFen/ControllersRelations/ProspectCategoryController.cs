/*
 * Serves read-only Web API endpoints for prospect categories in one data set. Unlike the person
 * endpoints, the table here is scoped only by the data set, with no person type or other filter.
 * Both actions require the data set to exist and to belong to the Relations client. They return
 * either all categories or the one with the given category id. Any failure is reported in the
 * returned model's Response.
 */
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/prospectcategories")]
    [Authorize]
    public class ProspectCategoryController : ApiController {
        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}")]
        public ProspectCategoryModels Get(string dataSetCode) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            // Kept as the fallback return value; its Response carries the error when the data set
            // check fails.
            ProspectCategoryModels prospectCategoryModels = new ProspectCategoryModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    // Only the data set is passed, so the categories are the same whatever else
                    // the caller sends.
                    ProspectCategoryTable prospectCategoryTable = new ProspectCategoryTable(zalvoviaDataSet);
                    prospectCategoryModels = prospectCategoryTable.GetAllProspectCategories();
                }
                else
                    prospectCategoryModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                prospectCategoryModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return prospectCategoryModels;
        }

        [HttpGet]
        [Route("{dataSetCode}/{categoryID:int}")]
        public ProspectCategoryModel Get(string dataSetCode, int categoryID) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ProspectCategoryModel prospectCategoryModel = new ProspectCategoryModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    ProspectCategoryTable prospectCategoryTable = new ProspectCategoryTable(zalvoviaDataSet);
                    // Same checks as the list action; only the call on the table differs.
                    prospectCategoryModel = prospectCategoryTable.GetProspectCategoryByID(categoryID);
                }
                else
                    prospectCategoryModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                prospectCategoryModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return prospectCategoryModel;
        }
        #endregion //RESTful methods
    }
}
