/*
 * Loads and saves customers across two tables: CustomerMaster, which holds the contact fields and
 * five address and five delivery-address lines, and CustomerDetails, whose extra fields are keyed
 * by CustCode. GetCustomerData builds every customer read query. GetCustomerInstanceFromDataRow
 * turns each row into a model, and GetCustomerDetailsInstanceFromDataRow hangs a details object on
 * that same model. Bulk reads can then attach categories, status descriptions, status values and
 * per-customer links through sibling table classes that get this instance's DataSet and DBManager
 * with KeepConnectionOpen set. Saving writes the master row first and replaces the details row
 * only after that succeeds.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SeldeMex.Relations
{
    public class CustomerTableRelations : ZalvoviaTable
    {
        /// <summary>
        /// Both constructors turn on KeepConnectionOpen, and every helper table created in this
        /// class is given the same setting.
        /// </summary>
        public CustomerTableRelations(String dataSetCode) : base(dataSetCode) { KeepConnectionOpen = true; }

        public CustomerTableRelations(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet) { KeepConnectionOpen = true; }

        /// <summary>
        /// With fromZalvovia true the query reads CustomerMaster, optionally left-joined to
        /// CustomerDetails; with false it reads CustomerDetails alone. An empty custCode returns
        /// every row ordered by code, while a non-empty one adds a WHERE clause and the matching
        /// parameter.
        /// </summary>
        private DataTable GetCustomerData(bool fromZalvovia, bool loadDetails, ref ResponseStatus response, String custCode = "")
        {
            List<Parameter> parameters = new List<Parameter>();

            String query;

            if (fromZalvovia)
            {
                if (loadDetails)
                {
                    // Both tables carry a Category column, so the alias gives the details value
                    // its own name, which GetCustomerDetailsInstanceFromDataRow looks for. Because
                    // of the LEFT JOIN, master rows with no details row still appear, with the CD
                    // columns null.
                    query = "SELECT CM.*, CD.*, CD.Category AS DetailsCategory FROM CustomerMaster CM " +
                            "LEFT JOIN CustomerDetails CD ON CM.Number = CD.CustCode ";
                }
                else
                {
                    query = "SELECT * FROM CustomerMaster CM";
                }

                // WHERE and ORDER BY are exclusive: a single-code lookup gets the filter and no
                // ordering, while a full read gets the ordering and no filter.
                if (custCode.Length > 0)
                {
                    query = query + " WHERE CM.Number = @custCode";
                }
                else
                {
                    query = query + " ORDER BY CM.Number";
                }
            }
            else
            {
                query = "SELECT * FROM CustomerDetails";

                if (custCode.Length > 0)
                {
                    query = query + " WHERE CustCode = @custCode";
                }
                else
                {
                    query = query + " ORDER BY CustCode";
                }
            }

            // The parameter is added only when the WHERE clause above was appended, so the
            // @custCode placeholder and its value always appear together. For example, custCode
            // "C001" with fromZalvovia false gives "SELECT * FROM CustomerDetails WHERE CustCode =
            // @custCode" with custCode bound to "C001".
            if (custCode.Length > 0)
            {
                Parameter param = new Parameter("custCode", custCode, SqlDbType.VarChar);
                parameters.Add(param);
            }

            // The status comes back through out into the caller's ref variable, so callers check
            // response.RequestSuccessful before touching the table.
            return GetRows(query, parameters, out response);
        }

        /// <summary>
        /// Reads only CustomerMaster columns, so it works on both the plain and the joined query.
        /// The customer's Category here is the master's Category column.
        /// </summary>
        private CustomerModel GetCustomerInstanceFromDataRow(DataRow row)
        {
            CustomerModel customer = new CustomerModel
            {
                Code = TryParseHelper.TryParseString(row["Number"]),
                Description = TryParseHelper.TryParseString(row["Description"]),
                Cellphone = TryParseHelper.TryParseString(row["Cellphone"]),
                Telephone = TryParseHelper.TryParseString(row["Telephone"]),
                Fax = TryParseHelper.TryParseString(row["Fax"]),
                Email = TryParseHelper.TryParseString(row["Email"]),
                Category = TryParseHelper.TryParseInt(row["Category"])
            };

            // o runs from 0 to 4, reading Address1 to Address5 and DAddress1 to DAddress5, so list
            // index i holds column i+1. SaveCustomerMaster reads the same five indexes back.
            for (int o = 0; o < 5; o++)
            {
                customer.Address.Add(TryParseHelper.TryParseString(row["Address" + (o + 1).ToString()]));
                customer.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DAddress" + (o + 1).ToString()]));
            }

            return customer;
        }

        /// <summary>
        /// Replaces any details object already on the model. CustCode is copied from the model's
        /// Code rather than from the row, so Code must be set before this is called.
        /// </summary>
        private void GetCustomerDetailsInstanceFromDataRow(DataRow row, CustomerModel customerModel)
        {
            customerModel.CustomerDetailsRelationsInstance = new CustomerDetailsRelations
            {
                CustCode = customerModel.Code,
                IDNumber = TryParseHelper.TryParseString(row["IDNumber"]),
                FirstContactDate = TryParseHelper.TryParseDate(row["FirstContactDate"]),
                FirstContactUserID = TryParseHelper.TryParseInt(row["FirstContactUserID"]),
                Website = TryParseHelper.TryParseString(row["Website"]),
                LocationWWW = TryParseHelper.TryParseString(row["LocationWWW"]),
                LocationPath = TryParseHelper.TryParseString(row["LocationPath"]),
                Category = TryParseHelper.TryParseInt(row.Table.Columns.Contains("DetailsCategory") ? row["DetailsCategory"] : row["Category"]),
                EmailSMSOption = TryParseHelper.TryParseInt(row["EmailSMSOption"]),
                FlaggedUser = TryParseHelper.TryParseString(row["FlagedUser"]),
                FlagPriority = TryParseHelper.TryParseInt(row["FlagPriority"]),
                Coordinates = TryParseHelper.TryParseString(row["Coordinates"]),
                CustFlagStageID = TryParseHelper.TryParseInt(row["CustFlagStageID"]),
                CustFlagStageIDMulti = TryParseHelper.TryParseString(row["CustFlagStageIDMulti"]),
                IsInactive = TryParseHelper.TryParseBool(row["IsInactive"])
            };
        }

        /// <summary>
        /// On failure an empty list is assigned instead of null, because LoadLinkedObjectInstances
        /// calls Count on this list.
        /// </summary>
        private void LoadCustomerCategories(CustomerModels customerModels)
        {
            CustomerCategoryModels customerCategoryModels = new CustomerCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true }.GetAllZalvoviaCustomerCategories();

            if (customerCategoryModels.Response.RequestSuccessful)
            {
                customerModels.CustomerCategoryModelList = customerCategoryModels.CustomerCategoryModelList;
            }
            else
            {
                customerModels.CustomerCategoryModelList = new List<CustomerCategoryModel>();
            }
        }

        /// <summary>
        /// Leaves CategoryInstance untouched when the lookup fails. On success, the attached
        /// category's own Response is cleared and the customer's Response remains the status.
        /// </summary>
        private void LoadSingleCustomerCategory(CustomerModel customerModel)
        {
            CustomerCategoryModel custCatModel = new CustomerCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true }.GetZalvoviaCustomerCategoryByID(customerModel.Category);

            if (custCatModel.Response.RequestSuccessful)
            {
                customerModel.CategoryInstance = custCatModel;
                customerModel.CategoryInstance.Response = null;
            }
        }

        /// <summary>
        /// A failed query yields an empty list rather than null, so LoadLinkedObjectInstances can
        /// test Count directly.
        /// </summary>
        private List<PersonStatusValueLinkModel> GetPersonStatusValueLinks()
        {
            List<PersonStatusValueLinkModel> personStatusValueLinks = new List<PersonStatusValueLinkModel>();
            
            PersonStatusValueLinkModels personStatusValueLinksModel = new PersonStatusLinkTable(EnumPersonType.Customer, DataSet, DBManager) { KeepConnectionOpen = true }.GetAllPersonStatusLinks(true, "");
            if (personStatusValueLinksModel.Response.RequestSuccessful)
            {
                personStatusValueLinks = personStatusValueLinksModel.PersonStatusValueLinkModelList;
            }

            return personStatusValueLinks;
        }

        /// <summary>
        /// As with the status links, a failed query yields an empty list.
        /// </summary>
        private List<PersonLocationLinkModel> GetPersonLocationLinks()
        {
            List<PersonLocationLinkModel> personLocationLinks = new List<PersonLocationLinkModel>();

            PersonLocationLinkModels personLocationLinksModel = new PersonLocationLinkTable(EnumPersonType.Customer, DataSet, DBManager) { KeepConnectionOpen = true }.GetAllPersonLocationLinks(true, "");
            if (personLocationLinksModel.Response.RequestSuccessful)
            {
                personLocationLinks = personLocationLinksModel.PersonLocationLinkModelList;
            }

            return personLocationLinks;
        }

        private ResponseStatus SaveCustomerMaster(CustomerModel customerModel, String code)
        {
            List<Parameter> parameters = new List<Parameter>();

            String query;

            if (customerModel.Code.Length == 0)
            {
                query = "INSERT INTO CustomerMaster ([Number], Description, Address1, Address2, Address3, Address4, Address5, DAddress1, DAddress2, DAddress3, DAddress4, DAddress5, CellPhone, Telephone, Fax, Email, Category) VALUES (@code, @desc, @address1, @address2, @address3, @address4, @address5, @delivery1, @delivery2, @delivery3, @delivery4, @delivery5, @cell, @telephone, @fax, @email, @category)";
            }
            else
            {
                query = "UPDATE CustomerMaster SET Description = @desc, Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5, DAddress1 = @delivery1, DAddress2 = @delivery2, DAddress3 = @delivery3, DAddress4 = @delivery4, DAddress5 = @delivery5, CellPhone = @cell, Telephone = @telephone, Fax = @fax, Email = @email, Category = @category WHERE Number = @code";
            }

            Parameter param = new Parameter("code", code, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("desc", customerModel.Description, SqlDbType.VarChar);
            parameters.Add(param);
            
            // Address and DeliveryAddress must each hold at least five entries, as
            // GetCustomerInstanceFromDataRow produces. Entry i is bound to address(i+1) and
            // delivery(i+1).
            for (int i=0;i<5;i++)
            {
                param = new Parameter("address"+(i+1).ToString(), customerModel.Address[i], SqlDbType.VarChar);
                parameters.Add(param);
                param = new Parameter("delivery" + (i + 1).ToString(), customerModel.DeliveryAddress[i], SqlDbType.VarChar);
                parameters.Add(param);
            }

            // Parameters are matched by name, so their order here does not have to follow the
            // column order in either statement.
            param = new Parameter("category", customerModel.Category, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("cell", customerModel.Cellphone, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("email", customerModel.Email, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("fax", customerModel.Fax, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("telephone", customerModel.Telephone, SqlDbType.VarChar);
            parameters.Add(param);
            
            return ModifyRows(query, parameters);
        }

        /// <summary>
        /// Builds one model per row of the master query. The linked-object steps run only after the
        /// list is complete. LoadCustomerCategories must come before LoadLinkedObjectInstances,
        /// which reads the category list it fills.
        /// </summary>
        public CustomerModels GetAllZalvoviaCustomers(bool loadDetails, bool loadLinkedObjects)
        {
            CustomerModels customerModels = new CustomerModels();
            ResponseStatus response = new ResponseStatus();

            DataTable customersTable = GetCustomerData(true, loadDetails, ref response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in customersTable.Rows)
                {
                    CustomerModel customer = GetCustomerInstanceFromDataRow(row);
                    
                    if (loadDetails)
                    {
                        GetCustomerDetailsInstanceFromDataRow(row, customer);
                    }

                    customerModels.CustomerModelList.Add(customer);
                }

                if (loadLinkedObjects)
                {
                    LoadCustomerCategories(customerModels);
                    LoadPersonStatusDescriptions(customerModels);
                    LoadPersonStatusValues(customerModels);
                    LoadLinkedObjectInstances(customerModels);
                }
            }

            // The status is attached even on failure, and in that case the list stays empty.
            customerModels.Response = response;

            return customerModels;
        }

        /// <summary>
        /// On a failed query this returns a blank model carrying the failed status. With
        /// loadLinkedObjects, only the category is attached; status and location links are not.
        /// </summary>
        public CustomerModel GetZalvoviaCustomerByCode(String custCode, bool loadDetails, bool loadLinkedObjects)
        {
            CustomerModel customer = new CustomerModel();
            ResponseStatus response = new ResponseStatus();

            DataTable customersTable = GetCustomerData(true, loadDetails, ref response, custCode);

            if (response.RequestSuccessful)
            {
                customer = GetCustomerInstanceFromDataRow(customersTable.Rows[0]);
                
                if (loadDetails)
                {
                    GetCustomerDetailsInstanceFromDataRow(customersTable.Rows[0], customer);
                }

                if (loadLinkedObjects)
                {
                    // Fetches just this customer's category by ID, rather than loading the full
                    // list as the bulk path does.
                    LoadSingleCustomerCategory(customer);
                }
            }

            customer.Response = response;

            return customer;
        }

        /// <summary>
        /// Reads every CustomerDetails row and attaches it to the already-loaded model with the
        /// same code. The match is an exact string compare, and rows whose code has no model are
        /// skipped. If two rows share a code, the later one replaces the earlier one.
        /// </summary>
        public void LoadAllCustomerDetails(CustomerModels customerModels)
        {
            ResponseStatus response = new ResponseStatus();

            DataTable customersTable = GetCustomerData(false, true, ref response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in customersTable.Rows)
                {
                    // Find scans the whole list for each details row, so the cost grows with rows
                    // times customers.
                    CustomerModel customer = customerModels.CustomerModelList.Find(c => c.Code == TryParseHelper.TryParseString(row["CustCode"].ToString()));
                    
                    if (customer != null)
                    {
                        GetCustomerDetailsInstanceFromDataRow(row, customer);
                    }
                }
            }

            // Initialize customer details in cases where none was loaded from Zalvovia
            foreach (var customer in customerModels.CustomerModelList)
            {
                // This runs even when the query failed, so after the call every customer has a
                // details object, at least a stub holding only CustCode.
                if (customer.CustomerDetailsRelationsInstance == null)
                {
                    customer.CustomerDetailsRelationsInstance = new CustomerDetailsRelations
                    {
                        CustCode = customer.Code,
                    };
                }
            }
        }

        /// <summary>
        /// Unlike LoadAllCustomerDetails, this creates a stub model per details row holding just
        /// the code and its details. A failed query returns an empty list, and no status is
        /// reported.
        /// </summary>
        public List<CustomerModel> GetAllCustomerDetails()
        {
            List<CustomerModel> customerModels = new List<CustomerModel>();
            ResponseStatus response = new ResponseStatus();

            DataTable customersTable = GetCustomerData(false, true, ref response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in customersTable.Rows)
                {
                    // Code is set before the details are parsed because
                    // GetCustomerDetailsInstanceFromDataRow copies CustCode from the model.
                    CustomerModel customer = new CustomerModel { Code = TryParseHelper.TryParseString(row["CustCode"].ToString()) };

                    GetCustomerDetailsInstanceFromDataRow(row, customer);

                    customerModels.Add(customer);
                }
            }

            return customerModels;
        }

        /// <summary>
        /// Looks up details by the model's own Code. On a failed query the model is left unchanged.
        /// </summary>
        public void LoadSingleCustomerDetails(CustomerModel customerModel)
        {
            ResponseStatus response = new ResponseStatus();

            DataTable customersTable = GetCustomerData(false, true, ref response, customerModel.Code);

            if (response.RequestSuccessful)
            {
                GetCustomerDetailsInstanceFromDataRow(customersTable.Rows[0], customerModel);
            }
        }

        /// <summary>
        /// Saves a customer in the Zalvovia database
        /// </summary>
        /// <param name="customerModel">The customer model object instance</param>
        /// <param name="code">The customer code(formatted including trailing Csp if applicable)</param>
        /// <returns>Response</returns>
        public ResponseStatus SaveZalvoviaCustomer(CustomerModel customerModel, String code)
        {
            // The details are written only after the master save succeeds. A failure while saving
            // them is returned in place of the master's status.
            ResponseStatus response = SaveCustomerMaster(customerModel, code);

            if (response.RequestSuccessful)
            {
                // With no details object, a stub holding only CustCode is saved. This means every
                // successful master save also writes a details row.
                if (customerModel.CustomerDetailsRelationsInstance == null)
                {
                    customerModel.CustomerDetailsRelationsInstance = new CustomerDetailsRelations
                    {
                        CustCode = code,
                    };

                }

                // Save customer details
                ResponseStatus detailsResponse = SaveCustomerDetails(code, customerModel.CustomerDetailsRelationsInstance);
                if (!detailsResponse.RequestSuccessful)
                {
                    response = detailsResponse;
                }
            }

            return response;
        }

        /// <summary>
        /// Replaces the row by deleting then inserting, so at most one details row per code remains
        /// when both succeed. The insert's status is returned; the delete's is ignored, and no
        /// transaction is visible here, so a failed insert leaves the customer with no details row.
        /// </summary>
        public ResponseStatus SaveCustomerDetails(String code, CustomerDetailsRelations customerDetails)
        {
            // Remove current record
            String query = "DELETE FROM CustomerDetails WHERE CustCode = @code";
            List<Parameter> parameters = new List<Parameter>();
            // The same list is reused for the insert below, so @code keeps its value for the new
            // row's CustCode.
            Parameter param = new Parameter("code", code, SqlDbType.VarChar);
            parameters.Add(param);
            ModifyRows(query, parameters);

            // Add new details
            query = "INSERT INTO CustomerDetails (CustCode, IdNumber, FirstContactDate, FirstContactUserId, Website, LocationWWW, LocationPath, Category, EmailSMSOption, FlagedUser, FlagPriority, Coordinates, CustFlagStageID, CustFlagStageIDMulti, IsInactive) VALUES (@code, @idNumber, @firstContactDate, @firstContactUserId, @website, @locationWWW, @locationPath, @category, @emailSMSOption, @flaggedUser, @flagPriority, @coordinates, @custFlagStageID, @custFlagStageIDMulti, @isInactive)";
            
            param = new Parameter("idNumber", customerDetails.IDNumber, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("firstContactDate", customerDetails.FirstContactDate, SqlDbType.DateTime);
            parameters.Add(param);
            param = new Parameter("firstContactUserId", customerDetails.FirstContactUserID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("website", customerDetails.Website, SqlDbType.VarChar);
            parameters.Add(param);
            
            // Empty strings for LocationWWW, LocationPath, FlaggedUser, Coordinates and
            // CustFlagStageIDMulti are sent as null. FlagPriority and CustFlagStageID at zero or
            // below are sent as null too. For example, FlagPriority 0 is bound as null and 3 is
            // bound as 3. IDNumber and Website are bound as given.
            if(customerDetails.LocationWWW.Length > 0) {
                param = new Parameter("locationWWW", customerDetails.LocationWWW, SqlDbType.VarChar);
                parameters.Add(param);
            }
            else {
                param = new Parameter("locationWWW", null, SqlDbType.VarChar);
                parameters.Add(param);
            }

            if(customerDetails.LocationPath.Length > 0) {
                param = new Parameter("locationPath", customerDetails.LocationPath, SqlDbType.VarChar);
                parameters.Add(param);
            }
            else {
                param = new Parameter("locationPath", null, SqlDbType.VarChar);
                parameters.Add(param);
            }

            param = new Parameter("category", customerDetails.Category, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("emailSMSOption", customerDetails.EmailSMSOption, SqlDbType.Int);
            parameters.Add(param);

            if(customerDetails.FlaggedUser.Length > 0) {
               param = new Parameter("flaggedUser", customerDetails.FlaggedUser, SqlDbType.VarChar);
                parameters.Add(param);
            }
            else {
                param = new Parameter("flaggedUser", null, SqlDbType.VarChar);
                parameters.Add(param);
            }

            if(customerDetails.FlagPriority > 0) {
                param = new Parameter("flagPriority", customerDetails.FlagPriority, SqlDbType.Int);
                parameters.Add(param);
            }
            else {
                param = new Parameter("flagPriority", null, SqlDbType.Int);
                parameters.Add(param);
            }

            if (customerDetails.Coordinates.Length > 0)
        {
                param = new Parameter("coordinates", customerDetails.Coordinates, SqlDbType.VarChar);
            parameters.Add(param);
        }
            else {
                param = new Parameter("coordinates", null, SqlDbType.VarChar);
                parameters.Add(param);
            }

            if(customerDetails.CustFlagStageID > 0) {
                param = new Parameter("custFlagStageID", customerDetails.CustFlagStageID, SqlDbType.Int);
                parameters.Add(param);
            }
            else {
                param = new Parameter("custFlagStageID", null, SqlDbType.Int);
                parameters.Add(param);
            }

            if(customerDetails.CustFlagStageIDMulti.Length > 0) {
                param = new Parameter("custFlagStageIDMulti", customerDetails.CustFlagStageIDMulti, SqlDbType.VarChar);
                parameters.Add(param);
            }
            else {
                param = new Parameter("custFlagStageIDMulti", null, SqlDbType.VarChar);
                parameters.Add(param);
            }
                        
            // IsInactive is bound as a bit with no null case.
            param = new Parameter("isInactive", customerDetails.IsInactive, SqlDbType.Bit);
            parameters.Add(param);
            
            return ModifyRows(query, parameters);
        }

        /// <summary>
        /// A failed read leaves an empty list rather than null.
        /// </summary>
        public void LoadPersonStatusDescriptions(CustomerModels customerModels)
        {
            PersonStatusDescModels personStatusDescModels = new PersonStatusDescTable(EnumPersonType.Customer, DataSet, DBManager) { KeepConnectionOpen = true }.GetAllPersonStatusDescriptions();
            
            if (personStatusDescModels.Response.RequestSuccessful)
            {
                customerModels.PersonStatusDescModelList = personStatusDescModels.PersonStatusDescModelList;
            }
            else
            {
                customerModels.PersonStatusDescModelList = new List<PersonStatusDescModel>();
            }
        }

        public void LoadPersonStatusValues(CustomerModels customerModels)
        {
            // Fills the status value list for customers. A failed read leaves an empty list.
            PersonStatusValueModels personstatusValueModels = new PersonStatusValueTable(EnumPersonType.Customer, -1, DataSet, DBManager) { KeepConnectionOpen = true }.GetAllPersonStatusValues();
            
    if (personstatusValueModels.Response.RequestSuccessful)
            {
                customerModels.PersonStatusValueModelList= personstatusValueModels.PersonStatusValueModelList;
            }
            else
            {
                customerModels.PersonStatusValueModelList = new List<PersonStatusValueModel>();
            }
        }
        
        /// <summary>
        /// Each link list is fetched once and then filtered per customer. Both link filters trim
        /// and lower-case the codes on each side, so " c001 " matches "C001".
        /// CustomerCategoryModelList must already be set, as GetAllZalvoviaCustomers does by
        /// calling LoadCustomerCategories first.
        /// </summary>
        public void LoadLinkedObjectInstances(CustomerModels customerModels)
        {
            if (customerModels.CustomerModelList != null)
            {
                List<PersonStatusValueLinkModel> personStatusValueLinks = GetPersonStatusValueLinks();
                List<PersonLocationLinkModel> personLocationLinks = GetPersonLocationLinks();
                
                foreach (CustomerModel customerModel in customerModels.CustomerModelList)
                {
                    if (customerModels.CustomerCategoryModelList.Count > 0)
                    {
                        // Each category Code is parsed to int and compared with the customer's
                        // Category. Find gives null when none matches. When the category list is
                        // empty, CategoryInstance is not touched.
                        customerModel.CategoryInstance = customerModels.CustomerCategoryModelList.Find(c => TryParseHelper.TryParseInt(c.Code) == customerModel.Category);
                    }

                    if (personStatusValueLinks.Count > 0)
                    {
                        // Each customer's filter scans the whole link list. When the list is
                        // empty, the customer's existing links are left as they are.
                        customerModel.PersonStatusValueLinks = personStatusValueLinks.Where(c => c.PersonCode.Trim().ToLower() == customerModel.Code.Trim().ToLower()).ToList();
                    }
                    
                    if (personLocationLinks.Count > 0)
                    {
                        customerModel.PersonLocationLinks = personLocationLinks.Where(c => c.PersonCode.Trim().ToLower() == customerModel.Code.Trim().ToLower()).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Counts details rows with this ID number that belong to any other customer. Because the
        /// customer's own row is excluded, re-saving a customer with its own ID is not reported.
        /// For example, if ID "X" is stored only on C001, checking with C001 gives 0 (false) and
        /// checking with C002 gives 1 (true). A failed query returns false.
        /// </summary>
        public bool IDNumberExists(String idNumber, String custCode)
        {
            bool exists = false;

            String query = "SELECT COUNT(CD.CustCode) As CustCount FROM CustomerDetails CD WHERE IDNumber = @idNumber AND CustCode != @custCode";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("idNumber", idNumber, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("custCode", custCode, SqlDbType.VarChar);
            parameters.Add(param);

            ResponseStatus response;
            DataTable dtCount = GetRows(query, parameters, out response);

            if (response.RequestSuccessful)
            {
                exists = TryParseHelper.TryParseInt(dtCount.Rows[0]["CustCount"]) > 0;
            }

            return exists;
        }
    }
}
