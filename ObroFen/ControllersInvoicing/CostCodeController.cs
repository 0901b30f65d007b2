/*
 * Serves the cost codes of a data set over HTTP, reading and saving them through whichever
 * accounting backend that data set is set up for. Each action looks up the data set by its code
 * and switches on its third-party interface value. For Pastel it builds a cost code table from the
 * data set's Pastel path. For Evolution it first fetches settings and then builds a project table,
 * so Evolution projects stand in for cost codes. Errors are not thrown: a missing data set or a
 * failed settings lookup is reported in the returned object's response.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// The class-level Authorize attribute means every action here rejects unauthenticated callers
    /// before any data set lookup runs.
    /// </summary>
    [RoutePrefix("api/costcodes")]
    [Authorize]
    public class CostCodeController : ApiController
    {
        //GET Methods
        #region GET Methods
        [HttpGet]
        [Route("{dataSetCode}")]
        public CostCodeModels Get(string dataSetCode)
        {
            // A null result means no data set matches the code; that case skips the switch and
            // returns a not-found response.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // The empty instance is created first so the error branches have an object to attach a
            // response to. If the interface value matches neither case, this empty instance is
            // returned unchanged.
            CostCodeModels instance = new CostCodeModels();

            if (zalvoviaDataSet != null)
            {
                //Switch the third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    // The Pastel table is constructed with false here and in every other action.
                    case EnumThirdPartyInterface.Pastel:
                        //load cost codes from Pastel database file
                        var pastelCostCodeTable = new PastelDBContext.Classes.PastelCostCodeTable(zalvoviaDataSet.PastelPath, false);
                        // The instance is replaced by whatever the table returns, so the response
                        // it carries is the table's own.
                        instance = pastelCostCodeTable.GetAllCostCodes();
                        break;
                    case EnumThirdPartyInterface.Evolution:
                        // The Evolution settings must load before a project table can be built.
                        // Their response decides whether to query or to report an error.
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //load the projects from Pastel Evolution database
                            var evoProject = new EvolutionDBContext.Classes.EvolutionProjectTable(pastelEvoSetting, false);
                            // The list of projects is returned as the cost code collection.
                            instance = evoProject.GetAllProjects();
                        }
                        else
                        {
                            //set the error response
                            instance.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        // No default case exists, so an unrecognised interface falls through with
                        // the initial empty instance.
                        break;
                }
            }
            else
            {
                //set the error response
                instance.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return instance;
        }

        /// <summary>
        /// This action works like the list action but returns a single cost code chosen by the
        /// route's code segment.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public CostCodeModel Get(string dataSetCode, string code)
        {
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // This starts empty for the same reason as the list action, and is returned as is for
            // an unrecognised interface.
            CostCodeModel instance = new CostCodeModel();

            if (zalvoviaDataSet != null)
            {
                //Switch the third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:
                        //load cost code from Pastel database file
                        var pastelCostCodeTable = new PastelDBContext.Classes.PastelCostCodeTable(zalvoviaDataSet.PastelPath, false);
                        // The route's code is passed to the Pastel table as a job code.
                        instance = pastelCostCodeTable.GetCostCodeByJobCode(code);
                        break;
                    case EnumThirdPartyInterface.Evolution:
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //load the project from Pastel Evolution database
                            var evoProject = new EvolutionDBContext.Classes.EvolutionProjectTable(pastelEvoSetting, true);
                            instance = evoProject.GetProjectByCode(code);
                        }
                        else
                        {
                            //set the error response
                            instance.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }
            }
            else
            {
                //set the error response
                instance.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // Whether the code was found is left to the model's response as set by the table call.
            return instance;

        }
        #endregion
        //Post Methods
        #region Post Methods
        [HttpPost]
        [Route("{dataSetCode}/{code}")]
        public ResponseStatus Post(string dataSetCode, string code, CostCodeModel costCodeModel)
        {
            // The code comes from the route. The cost code model is a complex parameter, so Web
            // API binds it from the request body.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Unlike the GET actions, the result is the response status itself, so error branches
            // assign it directly.
            ResponseStatus instance = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                //Switch Third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:
                        //Save cost code in Pastel database file
                        var pastelCostCodeTable = new PastelDBContext.Classes.PastelCostCodeTable(zalvoviaDataSet.PastelPath, false);
                        // Passing true is the only difference from Put, which calls the same
                        // method with false.
                        instance = pastelCostCodeTable.SaveCostCode(costCodeModel, code, true);
                        break;
                    case EnumThirdPartyInterface.Evolution:
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //save the project in Pastel Evolution database
                            var evoProject = new EvolutionDBContext.Classes.EvolutionProjectTable(pastelEvoSetting, true);
                            // The Evolution save also receives true here, matching the Pastel
                            // branch.
                            instance = evoProject.SaveProject(costCodeModel, code, true);
                        }
                        else
                        {
                            //set the error response
                            instance = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }
            }
            else
            {
                //set the error response
                instance = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // The caller receives the save status, or the not-found or settings error.
            return instance;

        }

        /// <summary>
        /// This action mirrors Post step for step, but passes false as the final argument to both
        /// save calls.
        /// </summary>
        [HttpPut]
        [Route("{dataSetCode}/{code}")]
        public ResponseStatus Put(string dataSetCode, string code, CostCodeModel costCodeModel)
        {
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus instance = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                //Switch Third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:
                        //Save cost code in Pastel database file
                        var pastelCostCodeTable = new PastelDBContext.Classes.PastelCostCodeTable(zalvoviaDataSet.PastelPath, false);
                        // The same save as Post is used, with false as the flag.
                        instance = pastelCostCodeTable.SaveCostCode(costCodeModel, code, false);
                        break;
                    case EnumThirdPartyInterface.Evolution:
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //save the project in Pastel Evolution database
                            var evoProject = new EvolutionDBContext.Classes.EvolutionProjectTable(pastelEvoSetting, true);
                            // The Evolution save is called with false, matching the Pastel branch
                            // of this action.
                            instance = evoProject.SaveProject(costCodeModel, code, false);
                        }
                        else
                        {
                            //set the error response
                            instance = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }
            }
            else
            {
                //set the error response
                instance = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // An unrecognised interface returns a fresh response status with its default values.
            return instance;

        }
        #endregion
    }
}
