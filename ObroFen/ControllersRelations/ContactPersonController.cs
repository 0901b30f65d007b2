/*
 * Exposes contact person records over HTTP for one data set and person type through two reads, one
 * by person code and one by numeric id, plus a create and an update. Every action first resolves
 * the data set from its code. It answers with a not-found status if the data set is missing and a
 * relations-only status if its client is not RelationsSA. Otherwise it opens an
 * AdditionalEmailTable, makes one call on it and closes it. Errors come back inside the returned
 * model rather than as HTTP status codes.
 */
using System.Web.Http;

using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;

namespace ObroFen.ControllersRelations
{
    /// <summary>
    /// Represents the Web API controller for relation contact persons.
    /// </summary>
    /// <remarks>
    /// The controller has the following base API URI format:
    /// <b>/api/contactpersons/{dataSetCode}/{personType}</b>
    /// </remarks>
    [Authorize]
    [RoutePrefix("api/contactpersons")]
    public class ContactPersonController : ApiController
    {
        /// <summary>
        /// Returns the contact persons of one person; when a data set check fails, the empty model
        /// is returned carrying only the error status.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{personCode}")]
		public AdditionalEmailModels Get(string dataSetCode, int personType, string personCode)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			AdditionalEmailModels emailModels = new AdditionalEmailModels();

			if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
				{
					// The int route value is cast to EnumPersonType without a range check, so any
					// integer reaches the table as a person type.
					AdditionalEmailTable emailTable = new AdditionalEmailTable((EnumPersonType)personType, zalvoviaDataSet);
					emailModels = emailTable.GetAllContactPersons(personCode);
					// The connection is closed after the result has been read into emailModels.
					emailTable.CloseConnection();
				}
				else
					emailModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
			}
			else
				emailModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();


			return emailModels;
		}

        /// <summary>
        /// Returns one contact person by its numeric id, with the same data set checks and error
        /// statuses as the person-code overload.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{personType:int}/{id:int}")]
        public AdditionalEmailModel Get(string dataSetCode, int personType, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            AdditionalEmailModel emailModel = new AdditionalEmailModel();
            
            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                {
                    AdditionalEmailTable emailTable = new AdditionalEmailTable((EnumPersonType)personType, zalvoviaDataSet);
                    emailModel = emailTable.GetContactPersonByID(id);
                    emailTable.CloseConnection();
                }
                else
                    emailModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                emailModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return emailModel;
        }

        /// <summary>
        /// Creates a contact person. A model whose Number is 0 counts as new, so any other value,
        /// negative numbers included, is refused before the data set's client type is even checked.
        /// </summary>
        [HttpPost]
        [Route("{dataSetCode}/{personType:int}")]
        public ResponseStatus Post(string dataSetCode, int personType, AdditionalEmailModel additionalEmailModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response = new ResponseStatus();
            
            if (zalvoviaDataSet != null)
            {
                if (additionalEmailModel.Number == 0)
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                    {
                        AdditionalEmailTable emailTable = new AdditionalEmailTable((EnumPersonType)personType, zalvoviaDataSet);
                        // POST and PUT call the same SaveContactPerson; the Number check above is
                        // the only thing separating a create from an update in this controller.
                        response = emailTable.SaveContactPerson(additionalEmailModel);
                        emailTable.CloseConnection();
                    }
                    else
                        response = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
                else
                    response.ResponseError = "New contact person model cannot have a number value greater than 0.";
            }
            else
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return response;
        }

        /// <summary>
        /// Updates a contact person: only a Number above 0 passes, so 0 and negative numbers both
        /// get the error below.
        /// </summary>
        [HttpPut]
        [Route("{dataSetCode}/{personType:int}")]
        public ResponseStatus Put(string dataSetCode, int personType, AdditionalEmailModel additionalEmailModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response = new ResponseStatus();
            
            if (zalvoviaDataSet != null)
            {
                if (additionalEmailModel.Number > 0)
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                    {
                        AdditionalEmailTable emailTable = new AdditionalEmailTable((EnumPersonType)personType, zalvoviaDataSet);
                        response = emailTable.SaveContactPerson(additionalEmailModel);
                        emailTable.CloseConnection();
                    }
                    else
                        response = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
                else
                    response.ResponseError = "Existing contact person model cannot have a number value of 0.";
            }
            else
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return response;
        }
    }
}
