/*
 * Reads customers through the Customer, CustomerList and DeliveryAddressList types into
 * CustomerModel objects, and creates new customers from contract and prospect data. Every read
 * path builds its models with GetInstance. Extra data is then added according to
 * ZalvoviaDataSet.ZalvoviaClientID: client-specific details, categories, active leases, person
 * statuses and linked objects. The public read methods check CompanyConnected first and catch
 * exceptions raised while loading. They report the outcome in a ResponseStatus whose
 * RequestSuccessful is true only when no error text was recorded. The imports build a free code
 * with GenerateNewCustomerCode and then call Customer.Save.
 */
using Zalvovia.NovPasSDK;
using SeldeMex.General;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;

namespace PastelDBContext.Classes
{
    public class PastelCustomerTable : PastelTable
    {
        /// <summary>
        /// With companyConnected left at false, each of the three public read methods returns
        /// CompanyError instead of querying; the two import methods do not check it.
        /// </summary>
        public PastelCustomerTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected) { }

        #region GETALL

        /// <summary>
        /// Creates an empty model. With loadDetails it also attaches the client detail instance and
        /// an empty AccountingInfo, which GetInstance fills later. Both must therefore run with the
        /// same loadDetails value, or AccountingInfo is null when GetInstance writes to it.
        /// </summary>
        private CustomerModel NewCustomerModel(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            CustomerModel customerModel = new CustomerModel();
            if (loadDetails == true)
            {
                SetDetailsInstance(zalvoviaDataSet, customerModel);
                customerModel.AccountingInfo = new CustomerAccountingInfo();
            }
            return customerModel;
        }

        /// <summary>
        /// Only Zalvovia data sets for the Students or Relations client get a detail instance. An
        /// instance that is already set is kept, so calling this again does not discard loaded
        /// details.
        /// </summary>
        private void SetDetailsInstance(ZalvoviaDataSet zalvoviaDataSet, CustomerModel customerModel)
        {
            // A data set that does not use Zalvovia, or that names another client such as Drabera,
            // leaves the model unchanged.
            if (zalvoviaDataSet.UsesZalvovia == true)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.Students:
                        if (customerModel.CustomerDetailsPropertyInstance == null)
                        {
                            customerModel.CustomerDetailsPropertyInstance = new CustomerDetailsProperty();
                        }
                        break;
                    case EnumZalvoviaClient.Relations:
                        if (customerModel.CustomerDetailsRelationsInstance == null)
                        {
                            customerModel.CustomerDetailsRelationsInstance = new CustomerDetailsRelations();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Text fields are trimmed, while Category is copied as it is. pastelDeliveryAddress may be
        /// null; the model's DeliveryAddress and its four contact fields then stay unset.
        /// </summary>
        private CustomerModel GetInstance(Customer pastelCustomer, DeliveryAddress pastelDeliveryAddress, ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, bool loadCurrentBalance)
        {
            CustomerModel customerModel = NewCustomerModel(zalvoviaDataSet, loadDetails);
            customerModel.Code = pastelCustomer.Code.Trim();
            customerModel.Description = pastelCustomer.Description.Trim();
            customerModel.Category = pastelCustomer.Category;

            #region Only required for POS Ordering Web App:
            LoadPostalAddress(pastelCustomer, customerModel);
            LoadUDFValues(pastelCustomer, customerModel);

            if (pastelDeliveryAddress != null)
            {
                LoadDeliveryAddress(pastelDeliveryAddress, customerModel);
                customerModel.Cellphone = pastelDeliveryAddress.Cell.Trim();
                customerModel.Telephone = pastelDeliveryAddress.Telephone.Trim();
                customerModel.Email = pastelDeliveryAddress.Email.Trim();
                customerModel.Fax = pastelDeliveryAddress.Fax.Trim();
            }
            #endregion

            if (loadDetails == true)
            {
                // AccountingInfo exists here only because NewCustomerModel created it under the
                // same loadDetails flag.
                customerModel.AccountingInfo.TaxRefNo = pastelCustomer.ExemptRef.Trim();
                customerModel.AccountingInfo.CreditLimit = pastelCustomer.CreditLimit;
                customerModel.AccountingInfo.StatPrintOrEmail = pastelCustomer.StatPrintOrEmail;
                customerModel.AccountingInfo.DocPrintOrEmail = pastelCustomer.DocPrintOrEmail;
            }
            if (loadCurrentBalance == true)
            {
                // GetCurrentBalance runs once per customer, so in a list this adds one call for
                // every record.
                customerModel.CurrentBalance = pastelCustomer.GetCurrentBalance();
            }
            return customerModel;
        }

        private void LoadPostalAddress(Customer pastelCustomer, CustomerModel customerModel)
        {
            // The list always has five entries, in PostalAddress1 to PostalAddress5 order, even
            // when some are empty after trimming.
            customerModel.Address = new List<string>() { pastelCustomer.PostalAddress1.Trim(), pastelCustomer.PostalAddress2.Trim(),
                    pastelCustomer.PostalAddress3.Trim(), pastelCustomer.PostalAddress4.Trim(), pastelCustomer.PostalAddress5.Trim() };
        }

        private void LoadDeliveryAddress(DeliveryAddress pastelDeliveryAddress, CustomerModel customerModel)
        {
            // The list always has five trimmed entries, from DelAddress01 to DelAddress05 in
            // order.
            customerModel.DeliveryAddress = new List<string>() { pastelDeliveryAddress.DelAddress01.Trim(), pastelDeliveryAddress.DelAddress02.Trim(),
                    pastelDeliveryAddress.DelAddress03.Trim(), pastelDeliveryAddress.DelAddress04.Trim(), pastelDeliveryAddress.DelAddress05.Trim() };
        }

        private void LoadUDFValues(Customer pastelCustomer, CustomerModel customerModel)
        {
            // The list always has five trimmed entries, from UserDefined01 to UserDefined05 in
            // order.
            customerModel.UserFields = new List<string>() { pastelCustomer.UserDefined01.Trim(), pastelCustomer.UserDefined02.Trim(),
                    pastelCustomer.UserDefined03.Trim(), pastelCustomer.UserDefined04.Trim(), pastelCustomer.UserDefined05.Trim() };
        }

        private void LoadCustomerCategories(CustomerModels customerModels)
        {
            // Opens a separate category table, already marked connected, on the same company data
            // path.
            PastelCustomerCategoryTable pastelCustomerCategoryTable = new PastelCustomerCategoryTable(CompanyDataPath, true);
            CustomerCategoryModels customerCategoryModels = pastelCustomerCategoryTable.GetAllCustomerCategories();
            if (customerCategoryModels.Response.RequestSuccessful == true)
            {
                customerModels.CustomerCategoryModelList = customerCategoryModels.CustomerCategoryModelList;
            }
            else
            {
                // When the category lookup fails, an empty list is stored instead of null, so
                // SetCustomerCategoryInstances skips its matching step.
                customerModels.CustomerCategoryModelList = new List<CustomerCategoryModel>();
            }
        }

        private void LoadSingleCustomerCategory(CustomerModel customerModel)
        {
            PastelCustomerCategoryTable pastelCustomerCategoryTable = new PastelCustomerCategoryTable(CompanyDataPath, true);
            CustomerCategoryModel customerCategoryModel = pastelCustomerCategoryTable.GetCustomerCategoryByID(customerModel.Category);
            if (customerCategoryModel.Response.RequestSuccessful == true)
            {
                // Clears the nested Response so the attached category carries no status of its
                // own. On failure, CategoryInstance is left as it was.
                customerCategoryModel.Response = null;
                customerModel.CategoryInstance = customerCategoryModel;
            }
        }

        /// <summary>
        /// Loads details for the whole list in one pass through the client table, then closes that
        /// table's connection. Clients other than Students and Relations, or data sets not using
        /// Zalvovia, get no details.
        /// </summary>
        private void LoadCustomerDetails(ZalvoviaDataSet zalvoviaDataSet, CustomerModels customerModels)
        {
            if (zalvoviaDataSet.UsesZalvovia == true)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.Students:
                        CustomerTableProperty customerTableProperty = new CustomerTableProperty(zalvoviaDataSet);
                        customerTableProperty.LoadAllCustomerDetails(customerModels);
                        customerTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.Relations:
                        CustomerTableRelations customerTableRelations = new CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.LoadAllCustomerDetails(customerModels);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }
        /// <summary>
        /// Single-customer version of LoadCustomerDetails, with the same client rules; the table
        /// connection is closed after the load.
        /// </summary>
        private void LoadSingleCustomerDetails(ZalvoviaDataSet zalvoviaDataSet, CustomerModel customerModel)
        {
            if (zalvoviaDataSet.UsesZalvovia == true)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.Students:
                        CustomerTableProperty customerTableProperty = new CustomerTableProperty(zalvoviaDataSet);
                        customerTableProperty.LoadSingleCustomerDetails(customerModel);
                        customerTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.Relations:
                        CustomerTableRelations customerTableRelations = new CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.LoadSingleCustomerDetails(customerModel);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// The linked data depends on the client. Relations gets person statuses and linked
        /// objects. Students gets category instances and active leases. Drabera gets category
        /// instances only. Any other client gets nothing.
        /// </summary>
        private void LoadLinkedObjects(ZalvoviaDataSet zalvoviaDataSet, CustomerModels customerModels)
        {
            // Unlike LoadCustomerDetails, this switches on ZalvoviaClientID without checking
            // UsesZalvovia.
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case EnumZalvoviaClient.Relations:
                    CustomerTableRelations customerTableRelations = new CustomerTableRelations(zalvoviaDataSet);
                    customerTableRelations.LoadPersonStatusDescriptions(customerModels);
                    customerTableRelations.LoadPersonStatusValues(customerModels);
                    customerTableRelations.LoadLinkedObjectInstances(customerModels);
                    // The connection is closed only after all three Relations loads have used it.
                    customerTableRelations.CloseConnection();
                    break;
                case EnumZalvoviaClient.Students:
                    SetCustomerCategoryInstances(customerModels);
                    LoadActiveLeases(zalvoviaDataSet, customerModels);
                    break;
                case EnumZalvoviaClient.Drabera:
                    SetCustomerCategoryInstances(customerModels);
                    break;
            }
        }

        private void SetCustomerCategoryInstances(CustomerModels customerModels)
        {
            // Does nothing when there are no categories or no customer list.
            if (customerModels.CustomerCategoryModelList != null && customerModels.CustomerCategoryModelList.Count > 0)
            {
                if (customerModels.CustomerModelList != null)
                {
                    foreach (CustomerModel customerModel in customerModels.CustomerModelList)
                    {
                        // The first category whose Code, parsed by TryParseHelper, equals the
                        // customer's Category is used. List.Find yields null when none matches,
                        // which replaces any earlier instance.
                        customerModel.CategoryInstance = customerModels.CustomerCategoryModelList.Find(c => TryParseHelper.TryParseInt(c.Code) == customerModel.Category);
                    }
                }
            }
        }

        /// <summary>
        /// Counts up from 001 until the prefix plus the number is not an existing code. Example:
        /// with ABC001 and ABC002 taken, prefix ABC yields ABC003.
        /// </summary>
        private string GenerateNewCustomerCode(string codePrefix)
        {
            CustomerInfoList customerInfoList = CustomerInfoList.GetCustomerListOrderedByCode();
            string code = "001";
            int counter = 1;
            string codeToUse = codePrefix + code;
            // With no customers at all, prefix plus 001 is returned without a lookup.
            if (customerInfoList.Count > 0)
            {
                // The candidate is upper-cased and trimmed only for the lookup; the returned code
                // keeps the prefix's original case.
                CustomerInfo checkCustomerInfo = customerInfoList.FindCustomerInfo(codeToUse.ToUpper().Trim());
                if (checkCustomerInfo != null)
                {
                    while (checkCustomerInfo != null)
                    {
                        counter++;
                        // The "000" format pads to three digits and widens beyond them. Example:
                        // counter 7 gives 007, and counter 1000 gives 1000, so the code becomes
                        // ABC1000.
                        code = counter.ToString("000");
                        codeToUse = codePrefix + code;
                        checkCustomerInfo = customerInfoList.FindCustomerInfo(codeToUse.ToUpper().Trim());
                    }
                }
            }
            return codeToUse;
        }

        /// <summary>
        /// Only the Students path reaches this. Active leases are read once, then each customer is
        /// matched by code against the first matching row. Customers with no match, or with a
        /// BookingNumber that is not above zero, keep ActiveLease unchanged.
        /// </summary>
        private void LoadActiveLeases(ZalvoviaDataSet zalvoviaDataSet, CustomerModels customerModels)
        {
            if (customerModels != null)
            {
                // CustomerModelList is used without a null check.
                if (customerModels.CustomerModelList.Count > 0)
                {
                    DataTable dtActiveLeases = new BookingTable(zalvoviaDataSet).GetActiveLeases("");
                    if (dtActiveLeases.Rows.Count > 0)
                    {
                        foreach (CustomerModel customerModel in customerModels.CustomerModelList)
                        {
                            // A new view per customer makes each filter start from the full table.
                            DataView dvFilteredLeases = new DataView(dtActiveLeases);
                            // Single quotes are doubled to escape them inside the RowFilter
                            // literal, and a null code is filtered as an empty one. Example:
                            // O'Brien becomes CustomerCode = 'O''Brien'.
                            dvFilteredLeases.RowFilter = $"CustomerCode = '{(customerModel.Code ?? "").Replace("'", "''")}'";
                            if (dvFilteredLeases.Count > 0)
                            {
                                // Only row 0 of the filtered view is used, so a customer with
                                // several active leases gets one.
                                int curMonthBookingNo = TryParseHelper.TryParseInt(dvFilteredLeases[0]["BookingNumber"]);
                                if (curMonthBookingNo > 0)
                                {
                                    customerModel.ActiveLease = new ActiveLeaseDetails()
                                    {
                                        ContractID = TryParseHelper.TryParseInt(dvFilteredLeases[0]["ID"]),
                                        CustomerCode = customerModel.Code,
                                        CustomerDesc = customerModel.Description,
                                        ContractStart = TryParseHelper.TryParseDate(dvFilteredLeases[0]["DateStart"]),
                                        ContractEnd = TryParseHelper.TryParseDate(dvFilteredLeases[0]["DateEnd"]),
                                        ItemCode = TryParseHelper.TryParseString(dvFilteredLeases[0]["ItemCode"]),
                                        ItemDesc = TryParseHelper.TryParseString(dvFilteredLeases[0]["ItemDesc"]),
                                        CurrentMonthBookingNumber = curMonthBookingNo,
                                        CurrentMonthBookingStatus = TryParseHelper.TryParseString(dvFilteredLeases[0]["Status"])
                                    };
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A pageSize of 0 or less loads all matching customers; otherwise one page is loaded after
        /// lastValue. Details and linked objects are optional and are loaded after the base list is
        /// built.
        /// </summary>
        public CustomerModels GetAllCustomers(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, bool loadLinkedObjects,
            bool loadCurrentBalance, int pageSize = 0, string filterValue = "", int filterType = -1, string lastValue = "",
            List<int> categoryFilters = null)
        {
            CustomerModels customerModels = new CustomerModels();
            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected == true)
            {
                try
                {
                    // A filterType below 0, or the value none, turns filtering off. Otherwise the
                    // value is upper-cased and trimmed; for example, " abc " becomes "ABC".
                    filterValue = (filterValue == "none" || filterType < 0) ? "" : filterValue.ToUpper().Trim();
                    // lastValue only matters when paging, so it is cleared whenever pageSize is 0
                    // or less.
                    lastValue = (lastValue == "none" || pageSize <= 0) ? "" : lastValue.ToUpper().Trim();
                    CustomerList customerList = new CustomerList(CompanyManager.CurrentCompany);
                    if (pageSize <= 0)
                    {
                        customerList.LoadAll(filterValue, filterType, categoryFilters);
                    }
                    else
                    {
                        customerList.LoadPaged(pageSize, filterValue, filterType, lastValue, categoryFilters);
                    }
                    if (customerList.Count > 0)
                    {
                        // All delivery addresses are loaded once and then searched for each
                        // customer, rather than queried per customer.
                        DeliveryAddressList deliveryAddressList = new DeliveryAddressList(CompanyManager.CurrentCompany);
                        deliveryAddressList.LoadAll();
                        foreach (Customer pastelCustomer in customerList)
                        {
                            // The default delivery address is one with a blank CustDelivCode.
                            // Customer codes are compared lower-cased and trimmed.
                            DeliveryAddress pastelDeliveryAddress = deliveryAddressList.Find(c => c.CustomerCode.ToLower().Trim() == pastelCustomer.Code.ToLower().Trim() && c.CustDelivCode.Trim().Length == 0);
                            CustomerModel customerModel = GetInstance(pastelCustomer, pastelDeliveryAddress, zalvoviaDataSet, loadDetails, loadCurrentBalance);
                            customerModels.CustomerModelList.Add(customerModel);
                        }
                        // Details are loaded after the whole list is built, because the client
                        // tables fill the list in one pass.
                        if (loadDetails == true)
                        {
                            LoadCustomerDetails(zalvoviaDataSet, customerModels);
                        }
                        customerModels.ServerPageSize = pageSize;
                        customerModels.LastPage = customerList.LastPage;
                    }
                    else
                    {
                        response.ResponseError = "No customers found.";
                    }
                    // This runs even when no customers were found, so categories and linked data
                    // can be loaded while the response already reports the not-found error.
                    if (loadLinkedObjects == true)
                    {
                        LoadCustomerCategories(customerModels);
                        LoadLinkedObjects(zalvoviaDataSet, customerModels);
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error loading customers: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = CompanyError;
            }
            // Success is derived only from whether any branch recorded error text.
            response.RequestSuccessful = response.ResponseError.Length == 0;
            customerModels.Response = response;
            return customerModels;
        }

        /// <summary>
        /// Relations variant that is always paged. It always loads client details, categories,
        /// person statuses and linked objects, and never loads accounting info or balances. The
        /// active-state and three status filters are passed straight to
        /// CustomerListRelations.LoadPaged.
        /// </summary>
        public CustomerModels GetAllRelationsCustomers(ZalvoviaDataSet zalvoviaDataSet, int pageSize = 0, string searchValue = "",
            int searchType = -1, string lastValue = "", List<int> categoryFilters = null, int activeStateFilter = 0,
            int statusOneFilter = -1, int statusTwoFilter = -1, int statusThreeFilter = -1)
        {
            CustomerModels customerModels = new CustomerModels();
            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected == true)
            {
                try
                {
                    searchValue = (searchValue == "none" || searchType < 0) ? "" : searchValue.ToUpper().Trim();
                    // lastValue is cleared here when pageSize is 0 or less. Because pageSize only
                    // becomes 20 afterwards, such a call returns the first page of 20.
                    lastValue = (lastValue == "none" || pageSize <= 0) ? "" : lastValue.ToUpper().Trim();

                    CustomerListRelations customerList = new CustomerListRelations(CompanyManager.CurrentCompany, zalvoviaDataSet);
                    if (pageSize <= 0)
                    {
                        pageSize = 20;
                    }
                    customerList.LoadPaged(pageSize, searchValue, searchType, lastValue, activeStateFilter, categoryFilters,
                        statusOneFilter, statusTwoFilter, statusThreeFilter);
                    if (customerList.Count > 0)
                    {
                        DeliveryAddressList deliveryAddressList = new DeliveryAddressList(CompanyManager.CurrentCompany);
                        deliveryAddressList.LoadAll();
                        foreach (Customer pastelCustomer in customerList)
                        {
                            DeliveryAddress pastelDeliveryAddress = deliveryAddressList.Find(c => c.CustomerCode.ToLower().Trim() == pastelCustomer.Code.ToLower().Trim() && c.CustDelivCode.Trim().Length == 0);
                            // Models are built with loadDetails and loadCurrentBalance false, so
                            // AccountingInfo stays null and no balance is read.
                            CustomerModel customerModel = GetInstance(pastelCustomer, pastelDeliveryAddress, zalvoviaDataSet, false, false);
                            customerModels.CustomerModelList.Add(customerModel);
                        }
                        LoadCustomerDetails(zalvoviaDataSet, customerModels);
                        customerModels.ServerPageSize = pageSize;
                        customerModels.LastPage = customerList.LastPage;
                    }
                    else
                    {
                        response.ResponseError = "No customers found.";
                    }

                    LoadCustomerCategories(customerModels);

                    // Unlike LoadLinkedObjects, this uses the Relations table whatever
                    // ZalvoviaClientID holds, and it runs even when no customers were found.
                    CustomerTableRelations customerTableRelations = new CustomerTableRelations(zalvoviaDataSet);
                    customerTableRelations.LoadPersonStatusDescriptions(customerModels);
                    customerTableRelations.LoadPersonStatusValues(customerModels);
                    customerTableRelations.LoadLinkedObjectInstances(customerModels);
                    customerTableRelations.CloseConnection();
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error loading customers: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = CompanyError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            customerModels.Response = response;
            return customerModels;
        }

        #endregion

        #region GETBYCODE

        /// <summary>
        /// On failure, the caller gets the model made by NewCustomerModel with an error Response,
        /// not null.
        /// </summary>
        public CustomerModel GetCustomerByCode(ZalvoviaDataSet zalvoviaDataSet, string code, bool loadDetails,
            bool loadLinkedObjects, bool loadCurrentBalance)
        {
            CustomerModel customerModel = NewCustomerModel(zalvoviaDataSet, loadDetails);
            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected == true)
            {
                try
                {
                    Customer pastelCustomer = Customer.GetCustomerByNumber(code);
                    DeliveryAddress pastelDeliveryAddress = null;
                    if (pastelCustomer != null)
                    {
                        // The record from the lookup is accepted only when its code equals the
                        // requested one, ignoring case and surrounding spaces; any other record is
                        // reported as not found.
                        if (pastelCustomer.Code.ToLower().Trim() == code.ToLower().Trim())
                        {
                            if (pastelCustomer.DeliveryAddresses != null)
                            {
                                // Takes the first delivery address with a blank CustDelivCode as
                                // the default, the same rule the list methods use.
                                foreach (DeliveryAddress deliveryAddress in pastelCustomer.DeliveryAddresses)
                                {
                                    if (deliveryAddress.CustDelivCode.Trim().Length == 0)
                                    {
                                        pastelDeliveryAddress = deliveryAddress;
                                        break;
                                    }
                                }
                            }
                            customerModel = GetInstance(pastelCustomer, pastelDeliveryAddress, zalvoviaDataSet, loadDetails, loadCurrentBalance);
                            if (loadDetails == true)
                            {
                                LoadSingleCustomerDetails(zalvoviaDataSet, customerModel);
                            }
                            // Here linked objects mean only the category; no client-specific
                            // linked data is loaded for a single customer.
                            if (loadLinkedObjects == true)
                            {
                                LoadSingleCustomerCategory(customerModel);
                            }
                        }
                        else
                        {
                            response.ResponseError = $"Customer with code '{code}' not found.";
                        }
                    }
                    else
                    {
                        response.ResponseError = $"Customer with code '{code}' not found.";
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error loading customer: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = CompanyError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            customerModel.Response = response;
            return customerModel;
        }

        #endregion

        /// <summary>
        /// Creates and saves a customer from the contract's parent data. The connection is not
        /// checked, and exceptions are caught only around Save.
        /// </summary>
        public ResponseStatus ImportOAppCustomer(OAppContractModel OAppContract)
        {
            ResponseStatus response = new ResponseStatus();

            string prefix = "";
            string name = "";
            // The prefix comes from the upper-cased surname, or from the name when the surname is
            // empty.
            if (OAppContract.ParentSurname.Length > 0)
            {
                name = OAppContract.ParentSurname.ToUpper();
            }
            else
            {
                if (OAppContract.ParentName.Length > 0)
                {
                    name = OAppContract.ParentName.ToUpper();
                }
            }
            if (name.Length > 0)
            {
                // Collects the first three letters from A to Z and skips digits, spaces and
                // punctuation; for example, surname O'Neil gives ONE.
                foreach (char chr in name)
                {
                    if (chr >= 'A' && chr <= 'Z')
                    {
                        prefix += chr;
                    }
                    if (prefix.Length >= 3)
                    {
                        break;
                    }
                }
            }
            if (prefix.Length < 3)
            {
                // A short prefix is padded with A: Li gives LIA, and a name with no letters gives
                // AAA.
                prefix = prefix.PadRight(3, 'A');
            }

            string newCode = GenerateNewCustomerCode(prefix);
            if (newCode.Length > 0)
            {
                // The description is "Surname, Name" when a surname exists; otherwise it is just
                // the name.
                string customerDescription = OAppContract.ParentSurname;
                if (customerDescription.Length > 0)
                {
                    customerDescription = $"{customerDescription}, {OAppContract.ParentName}";
                }
                else
                {
                    customerDescription = OAppContract.ParentName;
                }

                DeliveryAddress deliveryAddress = null;

                Customer customer = Customer.NewCustomer();
                customer.Code = newCode;
                customer.Description = customerDescription;
                customer.PostalAddress1 = OAppContract.ParentAddress;
                customer.PostalAddress2 = OAppContract.ParentSuburb;
                customer.PostalAddress3 = OAppContract.ParentCity;
                customer.PostalAddress4 = OAppContract.ParentProvince;

                // Contact details are written to the first entry of the new customer's
                // DeliveryAddresses.
                deliveryAddress = customer.DeliveryAddresses[0];

                deliveryAddress.Cell = OAppContract.ParentCellNo;
                deliveryAddress.Telephone = OAppContract.ParentTelNo;
                deliveryAddress.Email = OAppContract.ParentEmailAddress;
                // StudentNumber is stored in Fax, so the read methods return it as
                // CustomerModel.Fax.
                deliveryAddress.Fax = OAppContract.StudentNumber;

                try
                {
                    // The new code and description are reported only after Save returns; a failed
                    // Save leaves them unset and records the message.
                    customer.Save();
                    response.NewRecordCode = newCode;
                    response.NewRecordDesc = customerDescription;
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error saving customer: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = $"Customer Code generation failed.";
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            return response;
        }

        /// <summary>
        /// Keeps the prospect's code unless a customer with that code already exists. In that case
        /// a new code is generated from the code's first three characters; for example, an existing
        /// PRO001 leads to PRO002 when that is free.
        /// </summary>
        public ResponseStatus ImportFromProspect(ProspectModel prospectModel)
        {
            ResponseStatus response = new ResponseStatus();
            string newCode = prospectModel.Code;
            Customer pastelCustomer = Customer.GetCustomerByNumber(newCode);
            if (pastelCustomer != null)
            {
                // Requires the prospect code to have at least three characters, because Substring
                // takes exactly three.
                string prefix = prospectModel.Code.Substring(0, 3);
                newCode = GenerateNewCustomerCode(prefix);
            }
            pastelCustomer = Customer.NewCustomer();
            pastelCustomer.Code = newCode;
            pastelCustomer.Description = prospectModel.Description;
            // prospectModel.Address must hold at least five entries, which map in order to
            // PostalAddress1 to PostalAddress5.
            pastelCustomer.PostalAddress1 = prospectModel.Address[0];
            pastelCustomer.PostalAddress2 = prospectModel.Address[1];
            pastelCustomer.PostalAddress3 = prospectModel.Address[2];
            pastelCustomer.PostalAddress4 = prospectModel.Address[3];
            pastelCustomer.PostalAddress5 = prospectModel.Address[4];

            DeliveryAddress pastelDeliveryAddress = pastelCustomer.DeliveryAddresses[0];
            pastelDeliveryAddress.Cell = prospectModel.Cellphone;
            pastelDeliveryAddress.Telephone = prospectModel.Telephone;
            pastelDeliveryAddress.Email = prospectModel.Email;
            pastelDeliveryAddress.Fax = prospectModel.Fax;

            try
            {
                // Save runs without a connection check; only its exceptions are caught and turned
                // into the response error.
                pastelCustomer.Save();
                response.NewRecordCode = newCode;
                response.NewRecordDesc = pastelCustomer.Description;
            }
            catch (Exception ex)
            {
                response.ResponseError = $"Error saving customer: {ex.Message}";
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            return response;
        }
    }
}
