/*
 * Serves read-only Web API endpoints for person status descriptions, scoped by person type within
 * one data set. Each action resolves the data set from its code and checks that it belongs to the
 * Relations client. It then asks a table object built from the person type and data set for either
 * every description or one description by id. A failed lookup or a wrong client is reported in the
 * model's Response rather than through the HTTP status.
 */
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/personstatusdescriptions")]
    [Authorize]
    public class PersonStatusDescController : ApiController {
        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}")]
        public PersonStatusDescModels Get(string dataSetCode, int personType) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            // An empty model is kept ready so the failure branches can return it with only
            // Response filled in.
            PersonStatusDescModels personStatusDescModels = new PersonStatusDescModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    // The person type is the only filter passed in here; the description id used
                    // in the single-item action is not part of the table's scope.
                    PersonStatusDescTable personStatusDescTable = new PersonStatusDescTable((EnumPersonType)personType, zalvoviaDataSet);
                    personStatusDescModels = personStatusDescTable.GetAllPersonStatusDescriptions();
                }
                else
                    personStatusDescModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personStatusDescModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            
            return personStatusDescModels;
        }

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{id:int}")]
        public PersonStatusDescModel Get(string dataSetCode, int personType, int id) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            PersonStatusDescModel personStatusDescModel = new PersonStatusDescModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    PersonStatusDescTable personStatusDescTable = new PersonStatusDescTable((EnumPersonType)personType, zalvoviaDataSet);
                    // The id is applied within the person type already given to the table, so the
                    // same id under another person type is a separate lookup.
                    personStatusDescModel = personStatusDescTable.GetPersonStatusDescByID(id);
                }
                else
                    personStatusDescModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personStatusDescModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return personStatusDescModel;
        }
        #endregion //RESTful methods
    }
}
