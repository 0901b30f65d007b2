/*
 * Serves prospect records for a dataset: the full list, one prospect by code, creating a new one
 * and updating an existing one, all through SeldeMex.Relations.ProspectTable. Each action resolves
 * the dataset by code, checks its client id, opens the table, makes one call and closes the
 * connection before returning. Errors are reported in the Response of the returned object rather
 * than thrown.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{
    /// <summary>
    /// Prospects are kept only in the Relations client database. Every action rejects datasets with
    /// any other client id, and none of them checks UsesZalvovia.
    /// </summary>
    [RoutePrefix("api/prospects")]
    [Authorize]
    public class ProspectController : ApiController
    {
        // GET api/prospects/{dataSetCode}/{loadDetails}/{loadLinkedObjects}
        [Route("{dataSetCode}/{loadDetails:bool}/{loadLinkedObjects:bool}")]
        [HttpGet]
        public ObveTia.Classes.ProspectModels Get(string dataSetCode, bool loadDetails, bool loadLinkedObjects)
        {
            // An unknown dataset is reported first. A found dataset with another client id gets
            // the Relations-only response from ControllerHelper.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ProspectModels prospects = new ObveTia.Classes.ProspectModels();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations)
                {
                    SeldeMex.Relations.ProspectTable prospectTable = new SeldeMex.Relations.ProspectTable(zalvoviaDataSet);

                    // Only the details and linked-objects flags reach the table; prospects have no
                    // paging or filter inputs.
                    prospects = prospectTable.GetAllProspects(loadDetails, loadLinkedObjects);
                    prospectTable.CloseConnection();
                }
                else
                {
                    prospects.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
            }
            else
            {
                prospects.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return prospects;
        }

        // GET api/prospects/{dataSetCode}/{code}/{loadDetails}/{loadLinkedObjects}
        [Route("{dataSetCode}/{code}/{loadDetails:bool}/{loadLinkedObjects:bool}")]
        [HttpGet]
        public ObveTia.Classes.ProspectModel Get(string dataSetCode, string code, bool loadDetails, bool loadLinkedObjects)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ProspectModel prospectModel = new ObveTia.Classes.ProspectModel();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations)
                {
                    SeldeMex.Relations.ProspectTable prospectTable = new SeldeMex.Relations.ProspectTable(zalvoviaDataSet);

                    // The route's code is passed unchanged to the lookup.
                    prospectModel = prospectTable.GetProspectByCode(code, loadDetails, loadLinkedObjects);
                    prospectTable.CloseConnection();
                }
                else
                {
                    prospectModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
            }
            else
            {
                prospectModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return prospectModel;
        }

        // POST api/prospects/{dataSetCode}/
        [Route("{dataSetCode}/")]
        [HttpPost]
        public ObveTia.Classes.ResponseStatus Post(string dataSetCode, ObveTia.Classes.ProspectModel prospectModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ResponseStatus prospectResponse = new ObveTia.Classes.ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // The code check comes before the client id check. So a body with a code sent to a
                // non-Relations dataset gets the code error, not the Relations-only one.
                if (prospectModel.Code.Length == 0)
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations)
                    {
                        SeldeMex.Relations.ProspectTable prospectTable = new SeldeMex.Relations.ProspectTable(zalvoviaDataSet);

                        // Creation calls SaveNewProspect, a different method from the
                        // UpdateProspect used by Put, and neither takes a separate code argument.
                        prospectResponse = prospectTable.SaveNewProspect(prospectModel);
                        prospectTable.CloseConnection();
                    }
                    else
                    {
                        prospectResponse = ControllerHelper.GetDataSetRelationsOnlyResponse();
                    }
                }
                else
                {
                    prospectResponse.ResponseError = "New prospect model must not contain a code.";
                }
            }
            else
            {
                prospectResponse = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return prospectResponse;
        }

        // PUT api/prospects/{dataSetCode}/
        [Route("{dataSetCode}/")]
        [HttpPut]
        public ObveTia.Classes.ResponseStatus Put(string dataSetCode, ObveTia.Classes.ProspectModel prospectModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ResponseStatus prospectResponse = new ObveTia.Classes.ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // Same order as Post: the code must be present before the client id is looked at.
                if (prospectModel.Code.Length > 0)
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations)
                    {
                        SeldeMex.Relations.ProspectTable prospectTable = new SeldeMex.Relations.ProspectTable(zalvoviaDataSet);

                        // The model's own Code identifies the prospect, since the route carries no
                        // code.
                        prospectResponse = prospectTable.UpdateProspect(prospectModel);
                        prospectTable.CloseConnection();
                    }
                    else
                    {
                        prospectResponse = ControllerHelper.GetDataSetRelationsOnlyResponse();
                    }
                }
                else
                {
                    prospectResponse.ResponseError = "Existing prospect model must contain a code.";
                }
            }
            else
            {
                prospectResponse = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return prospectResponse;
        }
    }
}
