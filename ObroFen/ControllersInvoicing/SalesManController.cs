/*
 * Reads and writes sales people for a dataset under api/salesman. Pastel datasets go through
 * PastelSalesManTable at the dataset's PastelPath, and Evolution datasets go through
 * EvolutionSalesRepTable once the Evolution settings load. The two GET actions return models,
 * while POST and PUT share the route {dataSetCode}/{code}, take the sales man from the request
 * body, and return only a ResponseStatus. The write actions differ solely in the third argument
 * passed to the save call, true for POST and false for PUT. Problems detected here are reported in
 * a response object, not as HTTP error statuses.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using System.Web.Http;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// API Controller that will get the SalesMan information
    /// </summary>
    [AuthorizeAttribute]
    [RoutePrefix("api/salesman")]
    public class SalesManController : ApiController
    {
        /// <summary>
        /// Loads the sales men up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <returns>Returns the sales men models</returns>
        [HttpGet]
        [Route("{dataSetCode}")]
        public ObveTia.Classes.SalesManModels Get(string dataSetCode)
        {
            // A null dataset is the single case that skips the switch and returns the not-found
            // error.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Built before branching so the error paths and the default case still return a
            // non-null model.
            SalesManModels salesManModels = new SalesManModels();

            if (zalvoviaDataSet != null)
            {
                // Interface values other than Pastel and PastelEvolution reach the empty default
                // case, which returns the new model unchanged.
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelSalesManTable pastelSalesManTable = new PastelDBContext.Classes.PastelSalesManTable(zalvoviaDataSet.PastelPath);
                        salesManModels = pastelSalesManTable.GetAllSalesMan();

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        // The Evolution settings must report RequestSuccessful before a sales rep
                        // table is built from them.
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // Evolution sales reps are returned in the same SalesManModels shape
                            // that the Pastel branch produces.
                            EvolutionDBContext.Classes.EvolutionSalesRepTable evolutionSalesRepTable = new EvolutionDBContext.Classes.EvolutionSalesRepTable(pastelEvoSetting, false);
                            salesManModels = evolutionSalesRepTable.GetAllSalesReps();
                        }
                        else
                        {
                            // The error is built from the dataset, not copied from
                            // pastelEvoSetting.Response.
                            salesManModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }                        

                        break;
                    default:

                        break;
                }
            }
            else
            {
                salesManModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return salesManModels;
        }

        /// <summary>
        /// Loads the sales man up
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="code">The sales man/sales rep code</param>
        /// <returns>Returns the sales man model</returns>
        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public ObveTia.Classes.SalesManModel Get(string dataSetCode, string code)
        {
            // Same two-segment route as Post and Put; the HTTP verb alone decides which of the
            // three actions runs.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            SalesManModel salesManModel = new SalesManModel();

            if (zalvoviaDataSet != null)
            {
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:

                        PastelDBContext.Classes.PastelSalesManTable pastelSalesManTable = new PastelDBContext.Classes.PastelSalesManTable(zalvoviaDataSet.PastelPath);
                        // The code segment is passed as bound; how an unknown code is handled is
                        // up to GetSalesManByCode.
                        salesManModel = pastelSalesManTable.GetSalesManByCode(code);

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:

                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            // This read passes false as the second constructor argument, as
                            // GetAllSalesReps does, whereas the save actions below pass true.
                            EvolutionDBContext.Classes.EvolutionSalesRepTable evolutionSalesRepTable = new EvolutionDBContext.Classes.EvolutionSalesRepTable(pastelEvoSetting, false);
                            salesManModel = evolutionSalesRepTable.GetSalesRepByCode(code);
                        }
                        else
                        {
                            salesManModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                salesManModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return salesManModel;
        }

        /// <summary>
        /// Either inserts a new sales man or updates an existing sales man.
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="code">The sales man/sales rep code</param>
        /// <param name="salesManModel">The sales man/sales rep to save</param>
        /// <returns>Returns the response status</returns>
        [HttpPost]
        [Route("{dataSetCode}/{code}")]
        public ObveTia.Classes.ResponseStatus Post(string dataSetCode, string code, SalesManModel salesManModel)
        {
            // The code comes from the URL and the sales man from the request body, since Web API
            // binds a complex parameter from the body by default; both go to the save call
            // separately, and this method does not compare the URL code with anything inside the
            // model.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Returned as constructed when the interface value matches no case in the switch.
            ObveTia.Classes.ResponseStatus responseStatus = new ObveTia.Classes.ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // The cast integer picks the backend; any value outside the two named cases leaves
                // responseStatus untouched.
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:
                        PastelDBContext.Classes.PastelSalesManTable pastelSalesManTable = new PastelDBContext.Classes.PastelSalesManTable(zalvoviaDataSet.PastelPath);
                        // Passing true as the third argument is what sets this POST apart from the
                        // otherwise identical PUT below.
                        responseStatus = pastelSalesManTable.SaveSalesMan(salesManModel, code, true);

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:
                        // Unlike the reads, a settings failure replaces the whole result, because
                        // here the status object is the result.
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            EvolutionDBContext.Classes.EvolutionSalesRepTable evolutionSalesRepTable = new EvolutionDBContext.Classes.EvolutionSalesRepTable(pastelEvoSetting, true);
                            // The Evolution save also receives true, keeping both backends in step
                            // for POST.
                            responseStatus = evolutionSalesRepTable.SaveSalesRep(salesManModel, code, true);
                        }
                        else
                        {
                            responseStatus = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }

                        break;
                    default:

                        break;
                }
            }
            else
            {
                // No backend is contacted when the dataset code resolves to nothing.
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return responseStatus;
        }

        /// <summary>
        /// Inserts a new sales man.
        /// </summary>
        /// <param name="dataSetCode">The dataset code to get the information for</param>
        /// <param name="code">The sales man/sales rep code</param>
        /// <param name="salesManModel">The sales man/sales rep to save</param>
        /// <returns>Returns the response status</returns>
        [HttpPut]
        [Route("{dataSetCode}/{code}")]
        public ObveTia.Classes.ResponseStatus Put(string dataSetCode, string code, SalesManModel salesManModel)
        {
            // Same route and body binding as Post; the only difference is the false passed to the
            // save calls.
            ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ResponseStatus responseStatus = new ObveTia.Classes.ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                switch ((ObroFenSettings.Classes.EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.Pastel:
                                                
                        PastelDBContext.Classes.PastelSalesManTable pastelSalesManTable = new PastelDBContext.Classes.PastelSalesManTable(zalvoviaDataSet.PastelPath);
                        // false as the third argument is the whole distinction from Post for
                        // Pastel datasets.
                        responseStatus = pastelSalesManTable.SaveSalesMan(salesManModel, code, false);

                        break;
                    case ObroFenSettings.Classes.EnumThirdPartyInterface.PastelEvolution:                        
                        ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            EvolutionDBContext.Classes.EvolutionSalesRepTable evolutionSalesRepTable = new EvolutionDBContext.Classes.EvolutionSalesRepTable(pastelEvoSetting, true);
                            // The Evolution save also receives false here, matching the Pastel
                            // branch above.
                            responseStatus = evolutionSalesRepTable.SaveSalesRep(salesManModel, code, false);
                        }
                        else
                        {
                            // The failed settings lookup replaces the status entirely, so no save
                            // is attempted.
                            responseStatus = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }                        

                        break;
                    default:
                        
                        break;
                }
            }
            else
            {
                // The returned status carries only the not-found error, and nothing is saved.
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return responseStatus;
        }
    }
}
