/*
 * Serves customer records over HTTP for the dataset named by dataSetCode: a filtered list, one
 * customer by code, the default list filters, and creating or updating a customer. Each action
 * first resolves the dataset through ControllerHelper. It then reads from or writes to the
 * dataset's third-party interface (Pastel Accounting, Pastel Evolution or Xero), or, when the
 * Zalvovia flag is set, the table class picked by ZalvoviaClientID. Errors the controller detects
 * are not thrown but reported in the Response of the model it returns, mostly built by
 * ControllerHelper. Evolution, Xero and Zalvovia tables are closed with CloseConnection right
 * after their single call.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{
    /// <summary>
    /// Every route here is relative to api/customers, and Authorize on the class makes each action
    /// require an authenticated caller.
    /// </summary>
    [RoutePrefix("api/customers")]
    [Authorize]
    public class CustomerController : ApiController
    {
        /// <summary>
        /// Turns the categoryFilters route segment into category numbers for the list queries. The
        /// literal "none" yields null rather than a list. Any other value is split on commas, and
        /// each piece that parses as an int and is zero or more is kept; other pieces are dropped
        /// without error. For example "3,abc,-1,7" gives [3, 7].
        /// </summary>
        private List<int> GetCategoryFilters(string categoryFilterValues)
        {
            List<int> categoryFilters = null;

            if (categoryFilterValues != "none")
            {

                int category;
                string[] categories = categoryFilterValues.Split(',');
                // String.Split always returns at least one element, so this check passes for any
                // non-null input. A value with no usable numbers, such as "x,-2", therefore gives
                // an empty list, not null.
                if (categories.Length > 0)
                {
                    categoryFilters = new List<int>();
                    for (int i = 0; i < categories.Length; i++)
                        if ((int.TryParse(categories[i], out category)) && (category >= 0))
                            categoryFilters.Add(category);
                }
            }
            return categoryFilters;
        }

        // api/customers/{dataSetCode}/{fromZalvovia}/{loadDetails}/{loadLinkedObjects}/{loadCurrentBalance}/
        // /{filterValue}/{filterType}/{lastValue}/{categoryFilters}

        [Route("{dataSetCode}/{fromZalvovia:bool}/{loadDetails:bool}/{loadLinkedObjects:bool}/{loadCurrentBalance:bool}/{filterValue}/{filterType:int}/{lastValue}/{categoryFilters}/")]
        [HttpGet]
        public ObveTia.Classes.CustomerModels Get(string dataSetCode, bool fromZalvovia, bool loadDetails, bool loadLinkedObjects, bool loadCurrentBalance, string filterValue, int filterType, string lastValue, string categoryFilters)
        {
            // A null dataset means the code matched nothing, and the action answers with the
            // not-found response instead of querying any source.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Created up front so every error branch has an object whose Response can be set and
            // returned. A branch that sets nothing returns it as constructed.
            ObveTia.Classes.CustomerModels customers = new ObveTia.Classes.CustomerModels();

            if (zalvoviaDataSet != null)
            {
                // fromZalvovia picks the source. When it is false the dataset's third-party
                // interface is used, and when it is true the business's own database is used,
                // chosen by the client id.
                if (!fromZalvovia)
                {
                    // ThirdPartyInterface is cast to the enum. A value that matches none of the
                    // three cases leaves customers as constructed.
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        case EnumThirdPartyInterface.PastelAccounting:
                            PastelDBContext.Classes.PastelCustomerTable pastelCustomerTable = new PastelDBContext.Classes.PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                            // The dataset's CustomersPageSize and the request's filter value,
                            // filter type, lastValue and parsed categories all pass straight
                            // through to the Pastel table, which is opened from PastelPath.
                            customers = pastelCustomerTable.GetAllCustomers(
                                zalvoviaDataSet, loadDetails, loadLinkedObjects, loadCurrentBalance, zalvoviaDataSet.CustomersPageSize,
                                filterValue, filterType, lastValue, GetCategoryFilters(categoryFilters));
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                            // Evolution settings are fetched on each request. A table is opened
                            // only when their Response reports success; otherwise the settings
                            // error for this dataset is returned.
                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                EvolutionDBContext.Classes.EvolutionCustomerTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionCustomerTable(pastelEvoSetting, false, false);
                                customers = evolutionCustomerTable.GetAllCustomers(
                                    zalvoviaDataSet, loadDetails, loadLinkedObjects, loadCurrentBalance, zalvoviaDataSet.CustomersPageSize,
                                    filterValue, filterType, lastValue, GetCategoryFilters(categoryFilters));
                                // Closed right after the single query, before the result is
                                // returned.
                                evolutionCustomerTable.CloseConnection();                                
                            }
                            else
                            {
                                customers.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                        case EnumThirdPartyInterface.Xero:
                            ObveTia.Classes.XeroSetting xeroSetting = ControllerHelper.GetXeroSetting(zalvoviaDataSet);
                            if (xeroSetting.Response.RequestSuccessful)
                            {
                                // The Xero companion app is launched before the table is built, on
                                // every list request whose Xero settings load.
                                XeroDBContext.Classes.XeroCompanionApp.LaunchXeroCompanionApp();

                                XeroDBContext.Classes.XeroCustomerTable xeroCustomerTable = new XeroDBContext.Classes.XeroCustomerTable(xeroSetting);
                                // Xero uses a paged call that takes no loadCurrentBalance, so that
                                // flag has no effect for Xero datasets.
                                customers = xeroCustomerTable.GetCustomersPaged(
                                    zalvoviaDataSet, loadDetails, loadLinkedObjects, zalvoviaDataSet.CustomersPageSize,
                                    filterValue, filterType, lastValue, GetCategoryFilters(categoryFilters));
                                xeroCustomerTable.CloseConnection();
                            }
                            else
                            {
                                customers.Response = ControllerHelper.GetXeroSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                    }
                }
                else
                {
                    // UsesZalvovia must be set for the Zalvovia path. Otherwise the
                    // Zalvovia-software error is returned, whatever the client id.
                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        // Only TradeCentric and Relations clients are served. Any other client id
                        // leaves customers as constructed.
                        switch (zalvoviaDataSet.ZalvoviaClientID)
                        {
                            case EnumZalvoviaClient.TradeCentric:
                                SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);

                                // The Zalvovia listing ignores paging, the filters, lastValue,
                                // categoryFilters and loadCurrentBalance. It is called only with
                                // the details and linked-objects flags.
                                customers = customerTableProperty.GetAllZalvoviaCustomers(loadDetails, loadLinkedObjects);
                                customerTableProperty.CloseConnection();
                                break;
                            // Relations datasets use their own table class, called in the same way
                            // as the TradeCentric one.
                            case EnumZalvoviaClient.Relations:
                                SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);

                                customers = customerTableRelations.GetAllZalvoviaCustomers(loadDetails, loadLinkedObjects);
                                customerTableRelations.CloseConnection();
                                break;
                        }                        
                    }
                    else
                    {
                        customers.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                customers.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // Errors travel inside the returned model, so every branch returns a model object
            // rather than throwing.
            return customers;
        }

        /// <summary>
        /// Fetches one customer by code, choosing the source the same way the list action does.
        /// There is no paging or category input. loadCurrentBalance reaches only the two Pastel
        /// tables, because the Zalvovia lookups take just the details and linked-objects flags.
        /// </summary>
        [Route("{dataSetCode}/{code}/{fromZalvovia:bool}/{loadDetails:bool}/{loadLinkedObjects:bool}/{loadCurrentBalance:bool}/")]
        [HttpGet]
        public ObveTia.Classes.CustomerModel Get(string dataSetCode, string code, bool fromZalvovia, bool loadDetails, bool loadLinkedObjects, bool loadCurrentBalance)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.CustomerModel customerModel = new ObveTia.Classes.CustomerModel();

            if (zalvoviaDataSet != null)
            {
                if (!fromZalvovia)
                {
                    switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                    {
                        case EnumThirdPartyInterface.PastelAccounting:
                            PastelDBContext.Classes.PastelCustomerTable pastelCustomerTable = new PastelDBContext.Classes.PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                            customerModel = pastelCustomerTable.GetCustomerByCode(zalvoviaDataSet, code, loadDetails, loadLinkedObjects, loadCurrentBalance);
                            break;

                        case EnumThirdPartyInterface.PastelEvolution:
                            ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                            if (pastelEvoSetting.Response.RequestSuccessful)
                            {
                                EvolutionDBContext.Classes.EvolutionCustomerTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionCustomerTable(pastelEvoSetting, false, true);
                                customerModel = evolutionCustomerTable.GetCustomerByCode(zalvoviaDataSet, code, loadDetails, loadLinkedObjects, loadCurrentBalance);                                
                                evolutionCustomerTable.CloseConnection();                                
                            }
                            else
                            {
                                customerModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                            }
                            break;
                        // Single lookups are refused for Xero datasets; only the list action reads
                        // Xero customers.
                        case EnumThirdPartyInterface.Xero:
                            // RequestSuccessful is not set here.
                            customerModel.Response = new ObveTia.Classes.ResponseStatus() { ResponseError = "Getting individual customers is not supported with the Xero interface." };
                            break;
                    }
                }
                else
                {
                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        switch (zalvoviaDataSet.ZalvoviaClientID)
                        {
                            case EnumZalvoviaClient.TradeCentric:
                                SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);

                                // The route's code is passed unchanged, along with the two load
                                // flags.
                                customerModel = customerTableProperty.GetZalvoviaCustomerByCode(code, loadDetails, loadLinkedObjects);
                                customerTableProperty.CloseConnection();
                                break;
                            case EnumZalvoviaClient.Relations:
                                SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);

                                customerModel = customerTableRelations.GetZalvoviaCustomerByCode(code, loadDetails, loadLinkedObjects);
                                customerTableRelations.CloseConnection();
                                break;
                        }

                    }
                    else
                    {
                        customerModel.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                    }
                }
            }
            else
            {
                customerModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return customerModel;
        }

        /// <summary>
        /// The default list filters come only from the Zalvovia database, whatever third-party
        /// interface the dataset has. No connection is closed afterwards.
        /// </summary>
        [Route("GetDefaultCustomerFilters/{dataSetCode}/")]
        [HttpGet]
        [ActionName("GetDefaultCustomerFilters")]
        public ObveTia.Classes.MobileAppDefCustFilterModels GetDefaultCustomerFilters(string dataSetCode)
        {
            // Only the dataset lookup and UsesZalvovia are checked. ZalvoviaClientID plays no
            // part, so TradeCentric and Relations datasets share one filters table.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.MobileAppDefCustFilterModels customerModels = new ObveTia.Classes.MobileAppDefCustFilterModels();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    SeldeMex.Property.MobileAppDefCustFiltersTable custFiltersProperty = new SeldeMex.Property.MobileAppDefCustFiltersTable(zalvoviaDataSet);

                    customerModels = custFiltersProperty.GetAllCustomerListFilters();
                }
                else
                {
                    customerModels.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                customerModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return customerModels;
        }

        /// <summary>
        /// Creates a customer. The route's code and the body's Code play different parts: the body
        /// must have an empty Code, and the route code is what is handed to the save call.
        /// toZalvovia chooses the target in the same way fromZalvovia chooses the source on reads.
        /// </summary>
        [Route("{dataSetCode}/{code}/{toZalvovia:bool}/")]
        [HttpPost]
        public ObveTia.Classes.ResponseStatus Post(string dataSetCode, string code, bool toZalvovia, ObveTia.Classes.CustomerModel customerModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ResponseStatus customerResponse = new ObveTia.Classes.ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                // Checked only after the dataset is found, so an unknown dataset reports not-found
                // even when the body carries a code.
                if (customerModel.Code.Length == 0)
                {
                    if (!toZalvovia)
                    {
                        switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                        {
                            case EnumThirdPartyInterface.PastelAccounting:
                                break;

                            case EnumThirdPartyInterface.PastelEvolution:
                                ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                                if (pastelEvoSetting.Response.RequestSuccessful)
                                {
                                    EvolutionDBContext.Classes.EvolutionCustomerTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionCustomerTable(pastelEvoSetting, true, true);
                                    // SaveCustomer receives the route code together with the model
                                    // and the dataset.
                                    customerResponse = evolutionCustomerTable.SaveCustomer(customerModel, code, zalvoviaDataSet);                                    
                                    evolutionCustomerTable.CloseConnection();                                    
                                }
                                else
                                {
                                    customerResponse = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                                }
                                break;
                            case EnumThirdPartyInterface.Xero:
                                // Xero datasets cannot create customers; the error text is set on
                                // the fresh response, not built by ControllerHelper.
                                customerResponse.ResponseError = "Saving customers is not supported with the Xero interface.";
                                break;
                        }
                    }
                    else
                    {
                        if (zalvoviaDataSet.UsesZalvovia)
                        {
                            switch (zalvoviaDataSet.ZalvoviaClientID)
                            {
                                case EnumZalvoviaClient.TradeCentric:
                                    SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);

                                    // Both Zalvovia client tables get the model and the route
                                    // code. Put calls the same methods with the model's own Code
                                    // instead.
                                    customerResponse = customerTableProperty.SaveZalvoviaCustomer(customerModel, code);
                                    customerTableProperty.CloseConnection();
                                    break;
                                case EnumZalvoviaClient.Relations:
                                    SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);

                                    customerResponse = customerTableRelations.SaveZalvoviaCustomer(customerModel, code);
                                    customerTableRelations.CloseConnection();
                                    break;
                            }
                        }
                        else
                        {
                            customerResponse = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                        }
                    }
                }
                else
                {
                    customerResponse.ResponseError = "New customer model must not contain a code.";
                }
            }
            else
            {
                customerResponse = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return customerResponse;
        }

        /// <summary>
        /// Updates a customer. Unlike Post, the route has no code: the body's Code must be
        /// non-empty and is passed as the code argument to the same save methods that Post uses.
        /// </summary>
        [Route("{dataSetCode}/{toZalvovia:bool}/")]
        [HttpPut]
        public ObveTia.Classes.ResponseStatus Put(string dataSetCode, bool toZalvovia, ObveTia.Classes.CustomerModel customerModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ObveTia.Classes.ResponseStatus customerResponse = new ObveTia.Classes.ResponseStatus();
            
            if (zalvoviaDataSet != null)
            {
                // The mirror of Post's check. An empty Code is refused with the error below, after
                // the dataset has been found.
                if (customerModel.Code.Length > 0)
                {
                    if (!toZalvovia)
                    {
                        switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                        {
                            case EnumThirdPartyInterface.PastelAccounting:
                                break;

                            case EnumThirdPartyInterface.PastelEvolution:
                                ObveTia.Classes.PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                                if (pastelEvoSetting.Response.RequestSuccessful)
                                {
                                    EvolutionDBContext.Classes.EvolutionCustomerTable evolutionCustomerTable = new EvolutionDBContext.Classes.EvolutionCustomerTable(pastelEvoSetting, true, true);
                                    // The model's Code is passed twice, as part of the model and
                                    // as the separate code argument.
                                    customerResponse = evolutionCustomerTable.SaveCustomer(customerModel, customerModel.Code, zalvoviaDataSet);                                    
                                    evolutionCustomerTable.CloseConnection();
                                }
                                else
                                {
                                    customerResponse = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                                }
                                break;

                            case EnumThirdPartyInterface.Xero:
                                // Xero datasets cannot update customers, just as they cannot
                                // create them.
                                customerResponse.ResponseError = "Updating customers is not supported with the Xero interface.";
                                break;
                        }
                    }
                    else
                    {
                        if (zalvoviaDataSet.UsesZalvovia)
                        {
                            switch (zalvoviaDataSet.ZalvoviaClientID)
                            {
                                case EnumZalvoviaClient.TradeCentric:
                                    SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);

                                    customerResponse = customerTableProperty.SaveZalvoviaCustomer(customerModel, customerModel.Code);
                                    customerTableProperty.CloseConnection();
                                    break;
                                case EnumZalvoviaClient.Relations:
                                    SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);

                                    customerResponse = customerTableRelations.SaveZalvoviaCustomer(customerModel, customerModel.Code);
                                    customerTableRelations.CloseConnection();
                                    break;
                            }
                        }
                        else
                        {
                            customerResponse = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                        }
                    }
                }
                else
                {
                    customerResponse.ResponseError = "Existing customer model must contain a code.";
                }
            }
            else
            {
                customerResponse = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return customerResponse;
        }
    }
}
