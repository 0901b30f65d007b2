/*
 * Serves read-only Web API endpoints for the person locations of one data set, scoped by person
 * type and location type. Both actions look up the data set from its code and accept only data
 * sets whose client is Relations. They then build a table object from the person type, location
 * type and data set, and return what it produces. A missing data set or a non-Relations one is
 * reported in the returned model's Response, and the action still returns normally.
 */
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/personlocations")]
    [Authorize]
    public class PersonLocationController : ApiController {
        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{locationType:int}")]
        public PersonLocationModels Get(string dataSetCode, int personType, int locationType) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            // Created first so that the error branches have a model whose Response they can set;
            // on success the table's result replaces it.
            PersonLocationModels personLocationModels = new PersonLocationModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    // The route int is cast straight to EnumPersonType, so any integer reaches the
                    // table, including one with no named member.
                    PersonLocationTable personLocationTable = new PersonLocationTable((EnumPersonType)personType, locationType, zalvoviaDataSet);
                    personLocationModels = personLocationTable.GetAllPersonLocations();
                }
                else
                    personLocationModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personLocationModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return personLocationModels;
        }

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{locationType:int}/{id:int}")]
        public PersonLocationModel Get(string dataSetCode, int personType, int locationType, int id) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            PersonLocationModel personLocationModel = new PersonLocationModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    PersonLocationTable personLocationTable = new PersonLocationTable((EnumPersonType)personType, locationType, zalvoviaDataSet);
                    // Same scoping as the list action, but only the one record with this id is
                    // returned.
                    personLocationModel = personLocationTable.GetPersonLocationByID(id);
                }
                else
                    personLocationModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personLocationModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return personLocationModel;
        }
        #endregion //RESTful methods
    }
}
