namespace ObroFen.ControllersGeneral {
    using ObroFen.Classes;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http;
    using EvolutionDBContext.Classes;
    using SeldeMex.General;
    using ObveTia.Classes;
    using ObroFenSettings.Classes;
    using PastelDBContext.Classes;

    [RoutePrefix("api/customercategories")]
    [Authorize]
    public class CustomerCategoryController : ApiController {

        /// <summary>
        /// Returns all customer categories from Pastel or from Zalvovia depending on the fromZalvovia paramater.
        /// </summary>
        /// <param name="fromZalvovia">If true will return Zalvovia customer categories else will return categories from the external system.</param>
        /// <returns>Returns CustomerCategoryModels.</returns>
        [HttpGet]
        [Route("{dataSetCode}/{fromZalvovia:bool}")]
        public CustomerCategoryModels Get(string dataSetCode, bool fromZalvovia) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            CustomerCategoryModels result = new CustomerCategoryModels();

            if (zalvoviaDataSet != null) {
                // With fromZalvovia false, the categories come from the linked accounting system
                // and the Zalvovia software check is skipped, so this branch works even for data
                // sets that do not use Zalvovia.
                if (!fromZalvovia) {
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface) {
                        case EnumThirdPartyInterface.Pastel:
                            PastelCustomerCategoryTable pastelCustomerCategoryTable = new PastelCustomerCategoryTable(zalvoviaDataSet.PastelPath, false);
                            result = pastelCustomerCategoryTable.GetAllCustomerCategories();
                            break;

                        case EnumThirdPartyInterface.Evolution:
                            PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                            if (pastelEvoSetting.Response.RequestSuccessful) {
                                // The list call passes false here, while the single-category call
                                // below passes true.
                                EvolutionCustomerCategoryTable evolutionCustomerCategoryTable = new EvolutionCustomerCategoryTable(pastelEvoSetting, false);
                                result = evolutionCustomerCategoryTable.GetAllCustomerCategories();
                            } else {
                                // A failure to load the Evolution settings is reported with its
                                // own settings error rather than "not found".
                                result.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;

                        // An unrecognised interface type returns an empty list with no error
                        // Response set, which callers cannot tell apart from a system that has no
                        // categories.
                        default:
                            // No repsonse and empty list.
                            break;
                    }
                } else {
                    // The service's own categories are only available when the data set uses
                    // Zalvovia.
                    if (zalvoviaDataSet.UsesZalvovia) {
                        CustomerCategoryTable customerWorkDayTable = new CustomerCategoryTable(zalvoviaDataSet);
                        result = customerWorkDayTable.GetAllZalvoviaCustomerCategories();
                    } else {
                        result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        /// <summary>
        /// Returns a customer category by ID from Pastel or from Zalvovia depending on the fromZalvovia paramater.
        /// </summary>
        /// <param name="fromZalvovia">If true will return Zalvovia customer category else will return category from the external system.</param>
        /// <param name="categoryID">The ID of the category to return.</param>
        /// <returns>Returns a CustomerCategory.</returns>
        [HttpGet]
        [Route("{dataSetCode}/{fromZalvovia:bool}/{categoryID:int}")]
        public CustomerCategoryModel Get(string dataSetCode, bool fromZalvovia, int categoryID) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            CustomerCategoryModel result = new CustomerCategoryModel();

            if (zalvoviaDataSet != null) {
                if (!fromZalvovia) {
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface) {
                        case EnumThirdPartyInterface.Pastel:
                            PastelCustomerCategoryTable pastelCustomerCategoryTable = new PastelCustomerCategoryTable(zalvoviaDataSet.PastelPath, false);
                            result = pastelCustomerCategoryTable.GetCustomerCategoryByID(categoryID);
                            break;

                        case EnumThirdPartyInterface.Evolution:
                            PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                            if (pastelEvoSetting.Response.RequestSuccessful) {
                                EvolutionCustomerCategoryTable evolutionCustomerCategoryTable = new EvolutionCustomerCategoryTable(pastelEvoSetting, true);
                                result = evolutionCustomerCategoryTable.GetCustomerCategoryByID(categoryID);
                            } else {
                                result.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;

                        // The same as the list call: an unrecognised interface type returns an
                        // empty model with no error.
                        default:
                            // No repsonse and empty list.
                            break;
                    }
                } else {
                    if (zalvoviaDataSet.UsesZalvovia) {
                        CustomerCategoryTable customerWorkDayTable = new CustomerCategoryTable(zalvoviaDataSet);
                        result = customerWorkDayTable.GetZalvoviaCustomerCategoryByID(categoryID);
                    } else {
                        result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }
    }
}
