/*
 * Serves read-only Web API endpoints for person status values, scoped by person type and by a
 * status description id within one data set. Both actions resolve the data set from its code and
 * require the Relations client. They then build a table from the person type, status description
 * id and data set, and ask it for every value or for one value by id. Data set and client failures
 * come back in the model's Response.
 */
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/personstatusvalues")]
    [Authorize]
    public class PersonStatusValueController : ApiController {
        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{statusDescID:int}")]
        public PersonStatusValueModels Get(string dataSetCode, int personType, int statusDescID) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            // Replaced by the table's result on success; otherwise only its Response is set before
            // it is returned.
            PersonStatusValueModels personStatusValueModels = new PersonStatusValueModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    // statusDescID goes into the table's constructor, so every value returned
                    // belongs to that one status description.
                    PersonStatusValueTable personStatusValueTable = new PersonStatusValueTable((EnumPersonType)personType, statusDescID, zalvoviaDataSet);
                    personStatusValueModels = personStatusValueTable.GetAllPersonStatusValues();
                }
                else
                    personStatusValueModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personStatusValueModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return personStatusValueModels;
        }

        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{statusDescID:int}/{id:int}")]
        public PersonStatusValueModel Get(string dataSetCode, int personType, int statusDescID, int id) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            PersonStatusValueModel personStatusValueModel = new PersonStatusValueModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    PersonStatusValueTable personStatusValueTable = new PersonStatusValueTable((EnumPersonType)personType, statusDescID, zalvoviaDataSet);
                    // The id is looked up inside the person type and status description given to
                    // the table above, not across all values.
                    personStatusValueModel = personStatusValueTable.GetPersonStatusValueByID(id);
                }
                else
                    personStatusValueModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                personStatusValueModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return personStatusValueModel;
        }
        #endregion //RESTful methods
    }
}
