/*
 * Serves authorised GET requests under api/pastelusers that list a dataset's users or fetch one by
 * integer ID. For Pastel datasets the data comes from PastelAccountUserTable at the dataset's
 * PastelPath. For Evolution datasets, agents from EvolutionAgentTable are returned in the same
 * PastelUserModels and PastelUserModel shapes once the Evolution settings load successfully.
 * Problems detected here are reported through the Response property of the returned model.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using System.Web.Http;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the PastelUser information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/pastelusers")]
    public class PastelUserController : ApiController
    {
        /// <summary>
        /// Loads the pastel users up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <returns>Returns the pastel user models</returns>
        [HttpGet]
        [Route("{dataSetCode}")]
        public ObveTia.Classes.PastelUserModels Get(string dataSetCode)
        {
            // A null dataset is the single case that skips the switch and returns the not-found
            // error.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Built before branching so the error paths and the default case still return a
            // non-null object.
            PastelUserModels pastelUserModels = new PastelUserModels();

            if (zalvoviaDataSet != null)
            {
                // Values matching neither Pastel nor PastelEvolution reach the empty default case,
                // and the new model is returned as is.
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelAccountUserTable pastelAccountUserTable = new PastelDBContext.Classes.PastelAccountUserTable(zalvoviaDataSet.PastelPath);
                        pastelUserModels = pastelAccountUserTable.GetAllPastelUsers();

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        // The Evolution settings must report RequestSuccessful before the agent
                        // table is built from them.
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // The list read passes false as the second constructor argument, while
                            // the single lookup below passes true.
                            EvolutionDBContext.Classes.EvolutionAgentTable evolutionAgentTable = new EvolutionDBContext.Classes.EvolutionAgentTable(pastelEvoSetting, false);
                            pastelUserModels = evolutionAgentTable.GetAllAgents();
                        }
                        else
                        {
                            // The error is derived from the dataset, not copied from the failed
                            // settings' Response.
                            pastelUserModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                pastelUserModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return pastelUserModels;
        }

        /// <summary>
        /// Loads the pastel user up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="id">The pastel user ID to filter</param>
        /// <returns>Returns the pastel user model</returns>
        [HttpGet]
        [Route("{dataSetCode}/{id:int}")]
        public ObveTia.Classes.PastelUserModel Get(string dataSetCode, int id)
        {
            // The {id:int} constraint keeps non-numeric IDs from reaching this action; for
            // example, api/pastelusers/ABC/7 binds id 7, while api/pastelusers/ABC/x matches
            // neither route.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            PastelUserModel pastelUserModel = new PastelUserModel();

            if (zalvoviaDataSet != null)
            {
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelAccountUserTable pastelAccountUserTable = new PastelDBContext.Classes.PastelAccountUserTable(zalvoviaDataSet.PastelPath);
                        // For Pastel the ID is looked up as an account user ID, while the
                        // Evolution branch passes the same number to GetAgentByID.
                        pastelUserModel = pastelAccountUserTable.GetPastelUserByID(id);

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // This single lookup passes true as the second constructor argument,
                            // where GetAllAgents above uses false.
                            EvolutionDBContext.Classes.EvolutionAgentTable evolutionAgentTable = new EvolutionDBContext.Classes.EvolutionAgentTable(pastelEvoSetting, true);
                            pastelUserModel = evolutionAgentTable.GetAgentByID(id);
                        }
                        else
                        {
                            pastelUserModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                // The model carries only this error, because no backend is contacted without a
                // dataset.
                pastelUserModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return pastelUserModel;
        }
    }
}
