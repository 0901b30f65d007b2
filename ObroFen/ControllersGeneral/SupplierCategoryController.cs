/*
 * Returns supplier categories for a dataset, either all of them or one by category code. As in the
 * customer actions, fromZalvovia false reads through the dataset's third-party interface, and true
 * reads the Zalvovia general table, which needs UsesZalvovia. Only Pastel Accounting and Pastel
 * Evolution are handled on the third-party path. Any other interface, Xero included, gets the
 * model as constructed.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{    
    [RoutePrefix("api/suppliercategories")]
    [Authorize]
    public class SupplierCategoryController : ApiController
    {
        /// <summary>
        /// Routes sit under api/suppliercategories. The list and single-item routes differ only by
        /// the trailing categoryCode segment.
        /// </summary>
        [Route("{dataSetCode}/{fromZalvovia:bool}")]
        [HttpGet]
        public ObveTia.Classes.SupplierCategoryModels Get(string dataSetCode, bool fromZalvovia)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.SupplierCategoryModels supplierCategories = new ObveTia.Classes.SupplierCategoryModels();

            if (zalvoviaDataSet != null)
            {
                if (!fromZalvovia)
                {
                    // Only two cases exist, so Xero and any other value fall through with no
                    // Response set on supplierCategories.
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        case EnumThirdPartyInterface.PastelAccounting:
                            PastelDBContext.Classes.PastelSupplierCategoryTable pastelSupplierCategoryTable = new PastelDBContext.Classes.PastelSupplierCategoryTable(zalvoviaDataSet.PastelPath, false);
                            supplierCategories = pastelSupplierCategoryTable.GetAllSupplierCategories();
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                            // Evolution settings must load successfully before the category table
                            // is created. Otherwise the dataset's Evolution settings error is
                            // returned.
                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                EvolutionDBContext.Classes.EvolutionSupplierCategoryTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionSupplierCategoryTable(pastelEvoSetting, false);
                                supplierCategories = evolutionCustomerTable.GetAllSupplierCategories();                                
                            }
                            else
                            {
                                supplierCategories.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                    }
                }
                else
                {
                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        // Zalvovia categories come from one general table whatever the client id,
                        // so ZalvoviaClientID is not consulted.
                        SeldeMex.General.SupplierCategoryTable supplierCategoryTable = new SeldeMex.General.SupplierCategoryTable(zalvoviaDataSet);

                        supplierCategories = supplierCategoryTable.GetAllZalvoviaSupplierCategories();
                    }
                    else
                    {
                        supplierCategories.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                supplierCategories.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return supplierCategories;
        }

        /// <summary>
        /// Fetches one category. categoryCode arrives as a string, and both Pastel paths convert it
        /// with TryParseInt and look the category up by that number.
        /// </summary>
        [Route("{dataSetCode}/{fromZalvovia:bool}/{categoryCode}")]
        [HttpGet]
        public ObveTia.Classes.SupplierCategoryModel Get(string dataSetCode, bool fromZalvovia, string categoryCode)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.SupplierCategoryModel supplierCategory = new ObveTia.Classes.SupplierCategoryModel();

            if (zalvoviaDataSet != null)
            {
                if (!fromZalvovia)
                {
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        case EnumThirdPartyInterface.PastelAccounting:
                            PastelDBContext.Classes.PastelSupplierCategoryTable pastelSupplierCategoryTable = new PastelDBContext.Classes.PastelSupplierCategoryTable(zalvoviaDataSet.PastelPath, false);
                            // Both Pastel interfaces use the same parse helper on the same input,
                            // so they look up the same number for a given code.
                            supplierCategory = pastelSupplierCategoryTable.GetSupplierCategoryByID(SeldeMex.General.TryParseHelper.TryParseInt(categoryCode));
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                EvolutionDBContext.Classes.EvolutionSupplierCategoryTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionSupplierCategoryTable(pastelEvoSetting, true);
                                supplierCategory = evolutionCustomerTable.GetSupplierCategoryByID(SeldeMex.General.TryParseHelper.TryParseInt(categoryCode));                                
                            }
                            else
                            {
                                supplierCategory.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                    }
                }
                else
                {
                    // UsesZalvovia gates the Zalvovia lookup exactly as in the list action.
                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        SeldeMex.General.SupplierCategoryTable supplierCategoryTable = new SeldeMex.General.SupplierCategoryTable(zalvoviaDataSet);

                        // The Zalvovia path looks the category up by its code string, without
                        // turning it into a number.
                        supplierCategory = supplierCategoryTable.GetZalvoviaSupplierCategoryByCode(categoryCode);
                    }
                    else
                    {
                        supplierCategory.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                supplierCategory.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return supplierCategory;
        }
    }
}
