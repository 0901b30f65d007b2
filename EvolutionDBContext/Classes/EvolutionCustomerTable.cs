/*
 * Converts customer records between three shapes: the Evolution SDK Customer object, raw rows of
 * the Client table, and the application's CustomerModel, for listing, single lookups and saves.
 * The constructor loads the five user-defined field names, and optionally the default payment term
 * and price list, into fields that every later mapping reuses. GetAllCustomers normalises its
 * filters, has GetCustomerList run one SQL query with keyset paging and turn rows into models
 * through GetInstanceFromDataRow, then optionally adds extra details, categories and linked
 * objects; _lastPage carries the paging result between those two methods. GetCustomerByCode works
 * through the SDK object and GetInstance instead, adding term, tax and preference data from
 * further SQL lookups. SaveCustomer copies the model onto an SDK Customer, saves it, and only then
 * writes the ageing term, passport and business type with direct UPDATE statements and, when
 * enabled, extra detail tables.
 */
using SeldeMex.General;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionCustomerTable : EvolutionTable
    {
        // Custom Evolution Customer Table class. Intermediary between the ObveTia.Classes.CustomerModel class
        // and the Evolution.Customer class to ensure consistency in properties between different models.

        // CONSTANTS:
        private const string NO_CUSTOMERS_ERROR = "No customers found.";

        // GENERAL PROPERTIES:
        private int _defaultPaymentTerm;
        /// <summary>
        /// Together with _defaultPaymentTerm, this flag and the price list ID below are filled once
        /// by the constructor, and only when loadDefaults is true and the SDK is connected;
        /// otherwise they keep 0 and false. NewCustomerModel copies them into every model built
        /// with loadDetails, so they act as starting values that GetInstance may then overwrite
        /// with the customer's own data.
        /// </summary>
        private bool _defaultMonthOrDay;
        private int _defaultPriceRegime;
        /// <summary>
        /// Written by GetCustomerList: true only when its row loop reached the final row of the
        /// query result. A page that fills before the final row leaves it false, and a query
        /// returning no rows leaves whatever value an earlier call set.
        /// </summary>
        private bool _lastPage;

        // PUBLIC PROPERTIES:
        public List<string> UDFFieldNames { get; private set; }
        /// <summary>
        /// Read-only view of _lastPage; GetAllCustomers also copies it into the returned
        /// CustomerModels, but only when the list is non-empty.
        /// </summary>
        public bool LastPage { get { return _lastPage; } }

        // CONSTRUCTOR:

        public EvolutionCustomerTable(ObveTia.Classes.PastelEvoSetting pastelEvoSetting, bool loadDefaults, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        {
            // Set before the lookups below so that they, and later calls on this instance, run
            // with it on.
            KeepConnectionOpen = true;

            // Without an SDK connection, UDFFieldNames stays null and the defaults stay zero. Each
            // public method returns an error status in that case before reaching code that reads
            // UDFFieldNames.
            if (EvolutionSDKConnected)
            {
                // The five empty slots must exist first: LoadUDFFieldNames writes into them by
                // index rather than adding, and any slot it does not fill stays an empty string,
                // which the UDF mappings treat as an unused slot.
                PrepareUDFFieldNameList();
                LoadUDFFieldNames();

                if (loadDefaults)
                {
                    LoadDefaultPaymentTerm();
                    LoadDefaultPriceList();
                }
            }

            // Starts false; after construction only GetCustomerList changes it.
            _lastPage = false;
        }

        // PRIVATE METHODS:

        private void LoadDefaultPaymentTerm()
        {
            // The term ID comes from a subquery on CliDef, so one statement resolves the default
            // term for the branch and reads its description option at the same time.
            string query = "SELECT T.iTermID, T.iTermDescOption FROM _etblTerms T WHERE T.iTermID = ";
            ObveTia.Classes.ResponseStatus requestResult;
            System.Data.DataTable dataTable;

            // A branch ID of 0 selects the CliDef row whose CliDef_iBranchID is NULL; only the
            // branch case needs the @branchID parameter.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += "(SELECT iDefaultTermID FROM CliDef WHERE CliDef_iBranchID = @branchID)";
                List<Parameter> parameters = new List<Parameter>();
                Parameter parameter = new Parameter("branchID", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);

                dataTable = GetRows(query, parameters, out requestResult);
            }
            else
            {
                query += "(SELECT iDefaultTermID FROM CliDef WHERE CliDef_iBranchID IS NULL)";
                dataTable = GetRows(query, null, out requestResult);
            }

            // Anything other than exactly one row, or a failed request, leaves both defaults at 0
            // and false. iTermDescOption becomes a flag: any non-zero value gives true, e.g. 1
            // gives true and 0 gives false.
            if (requestResult.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                _defaultPaymentTerm = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermID"]);
                _defaultMonthOrDay = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermDescOption"]) != 0;
            }
        }

        private void LoadDefaultPriceList()
        {
            // Load DefaultPriceListApply setting list:
            string query = "SELECT IDPriceListName FROM _etblPriceListName WHERE bDefault = @defaultValue";
            List<Parameter> parameters = new List<Parameter>();
            // The bit parameter true selects only the price list flagged as default.
            Parameter parameter = new Parameter("defaultValue", true, SqlDbType.Bit);
            parameters.Add(parameter);

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;
            dataTable = GetRows(query, parameters, out requestResult);

            // Only a single flagged price list is accepted, so zero or several flagged lists leave
            // _defaultPriceRegime at 0.
            if (requestResult.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                _defaultPriceRegime = TryParseHelper.TryParseInt(dataTable.Rows[0]["IDPriceListName"]);
            }
        }

        private void PrepareUDFFieldNameList()
        {
            UDFFieldNames = new List<string>();

            // Fixed at five because the UDF query asks for TOP 5 and LoadUDFValues loops over
            // exactly five positions.
            for (int i = 0; i < 5; i++)
            {
                UDFFieldNames.Add("");
            }
        }

        private void LoadUDFFieldNames()
        {
            // Load cFieldName values for the User Defined Fields for Customer table from the _rtblUserDict table:
            string query = "SELECT TOP 5 cFieldName From _rtblUserDict WHERE cTableName = @tableName AND iPageIndex = @pageIndex AND iFieldType = @fieldType ORDER BY idUserDict";
            List<Parameter> parameters = new List<Parameter>();
            // Only entries registered against the Client table with page index 0 and field type 0
            // are read, in idUserDict order.
            Parameter parameter = new Parameter("tableName", "Client", SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("pageIndex", 0, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("fieldType", 0, SqlDbType.Int);
            parameters.Add(parameter);

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;
            dataTable = GetRows(query, parameters, out requestResult);

            // On failure the list keeps its five empty names. TOP 5 caps the result at five rows,
            // so i never passes index 4; with three rows returned, slots 0 to 2 get names and
            // slots 3 and 4 stay empty.
            if (requestResult.RequestSuccessful)
            {
                int i = 0;
                foreach (DataRow row in dataTable.Rows)
                {
                    UDFFieldNames[i] = row[0].ToString(); // Field name is in column 0.
                    i += 1;
                }
            }
        }

        private ObveTia.Classes.CustomerModel NewCustomerModel(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            ObveTia.Classes.CustomerModel customerModel = new ObveTia.Classes.CustomerModel();

            // AccountingInfo is created only when loadDetails is true, so any caller that later
            // writes AccountingInfo fields, as GetInstance does, must have built the model with
            // the same flag.
            if (loadDetails)
            {
                SetDetailsInstance(zalvoviaDataSet, customerModel);
                customerModel.AccountingInfo = new ObveTia.Classes.CustomerAccountingInfo();
                customerModel.AccountingInfo.PaymentTerms = _defaultPaymentTerm;
                customerModel.AccountingInfo.MonthOrDay = _defaultMonthOrDay;
                // "0" is the period text that SetPaymentTerm maps to AccountTerms 0 and that
                // LoadPaymentTermPeriod writes for AccountTerms 0, so a model whose term lookup
                // fails still round-trips to AccountTerms 0.
                customerModel.AccountingInfo.PaymentTermPeriod = "0";
                customerModel.AccountingInfo.PriceList = _defaultPriceRegime;
                customerModel.AccountingInfo.OpenItem = false;
            }

            return customerModel;
        }

        private void SetDetailsInstance(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModel customerModel)
        {
            // The detail object matching the configured client type is created only when still
            // null, so an instance already on the model keeps its data. Other client types, or
            // UsesZalvovia false, leave the model unchanged.
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPROPERTY:
                        if (customerModel.CustomerDetailsPropertyInstance == null)
                        {
                            customerModel.CustomerDetailsPropertyInstance = new ObveTia.Classes.CustomerDetailsProperty();
                        }
                        break;

                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPERSONS:
                        if (customerModel.CustomerDetailsRelationsInstance == null)
                        {
                            customerModel.CustomerDetailsRelationsInstance = new ObveTia.Classes.CustomerDetailsRelations();
                        }
                        break;
                }
            }
        }

        private ObveTia.Classes.CustomerModel GetInstance(Customer evolutionCustomer,
                                                                     ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet,
                                                                     bool loadDetails, bool loadCurrentBalance)
        {
            // loadDetails is passed through unchanged because the AccountingInfo writes further
            // down depend on NewCustomerModel having created AccountingInfo for the same flag.
            ObveTia.Classes.CustomerModel customerModel = NewCustomerModel(zalvoviaDataSet, loadDetails);

            // GroupID feeds the model's Category here and, with details, also
            // AccountingInfo.Category and CategoryEvo.
            customerModel.Category = evolutionCustomer.GroupID;
            customerModel.Code = evolutionCustomer.Code;
            customerModel.Description = evolutionCustomer.Description;
            customerModel.Telephone = evolutionCustomer.Telephone;
            customerModel.Cellphone = evolutionCustomer.CellPhone;
            customerModel.Fax = evolutionCustomer.Fax;
            customerModel.Email = evolutionCustomer.EmailAddress;
            customerModel.DefaultPriceListNameID = evolutionCustomer.DefaultPriceListID;

            // Addresses and UDF values are filled on every lookup, whether or not details were
            // requested.
            LoadPostalAddress(evolutionCustomer, customerModel);
            LoadDeliveryAddress(evolutionCustomer, customerModel);
            LoadUDFValues(evolutionCustomer, customerModel);

            if (loadDetails)
            {
                LoadStatementPreferences(evolutionCustomer, customerModel);
                LoadDocumentPreferences(evolutionCustomer, customerModel);

                customerModel.AccountingInfo.TaxCode = evolutionCustomer.DefaultTaxRateID;
                customerModel.AccountingInfo.EvoTaxCode = evolutionCustomer.DefaultTaxRateID;
                customerModel.AccountingInfo.Category = evolutionCustomer.GroupID;
                customerModel.AccountingInfo.CategoryEvo = evolutionCustomer.GroupID;
                customerModel.AccountingInfo.Blocked = evolutionCustomer.IsOnHold;
                customerModel.AccountingInfo.CurrencyCode = evolutionCustomer.CurrencyID;
                customerModel.AccountingInfo.Discount = evolutionCustomer.SettlementDiscount;
                customerModel.AccountingInfo.TaxExempt = evolutionCustomer.DefaultTaxRate != null;
                // Math.Round without a mode uses banker's rounding, so a limit of 1234.5 becomes
                // 1234 and 1235.5 becomes 1236 before the cast to int.
                customerModel.AccountingInfo.CreditLimit = (int)Math.Round(evolutionCustomer.CreditLimit, 0);
                customerModel.AccountingInfo.PriceList = evolutionCustomer.DefaultPriceListID;
                // RawFieldData reads the cPassportNumber column by name; SaveNonSDKValues writes
                // the same column back with SQL because it is saved outside the SDK properties.
                customerModel.AccountingInfo.Passport = evolutionCustomer.RawFieldData["cPassportNumber"].ToString();
                customerModel.AccountingInfo.Contact = evolutionCustomer.ContactPerson;
                customerModel.AccountingInfo.CurrentBalance = evolutionCustomer.AccountBalance;
                customerModel.AccountingInfo.OpenItem = evolutionCustomer.AgeingMethod == AccountAgeingMethod.Transaction; // 0 = open item, 1 = balance brought forward
                // Without a settlement terms object, SettlementTerms is not written here.
                if (evolutionCustomer.DefaultSettlementTerms != null)
                {
                    customerModel.AccountingInfo.SettlementTerms = evolutionCustomer.DefaultSettlementTerms.ID;
                }
                // Runs after the defaults were copied in NewCustomerModel and replaces
                // PaymentTerms, and on a successful lookup also MonthOrDay and PaymentTermPeriod,
                // with the customer's own term. This call and the two after it each run their own
                // SQL or SDK lookup per customer.
                LoadPaymentTermPeriod(evolutionCustomer, customerModel);
                LoadSoleProprietor(evolutionCustomer, customerModel);
                LoadSalesRep(evolutionCustomer, customerModel);
                // AccountingInfo.CurrentBalance is filled whenever details load, while the
                // top-level CurrentBalance also needs loadCurrentBalance; a caller asking for the
                // balance without details gets neither on this path.
                if (loadCurrentBalance)
                {
                    customerModel.CurrentBalance = evolutionCustomer.AccountBalance;
                }
            }

            return customerModel;
        }

        private ObveTia.Classes.CustomerModel GetInstanceFromDataRow(DataRow dataRow, 
                                                                                ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, 
                                                                                bool loadDetails, bool loadCurrentBalance)
        {
            // Row-based counterpart of GetInstance, used for lists: it reads columns of a SELECT *
            // FROM Client row and, even with loadDetails, fills no tax, term or preference data,
            // so AccountingInfo holds only the constructor defaults.
            ObveTia.Classes.CustomerModel customerModel = NewCustomerModel(zalvoviaDataSet, loadDetails);

            customerModel.Category = TryParseHelper.TryParseInt(dataRow["iClassID"]);
            customerModel.Code = TryParseHelper.TryParseString(dataRow["Account"]);
            customerModel.Description = TryParseHelper.TryParseString(dataRow["Name"]);
            customerModel.Telephone = TryParseHelper.TryParseString(dataRow["Telephone"]);
            customerModel.Cellphone = TryParseHelper.TryParseString(dataRow["Fax1"]);
            customerModel.Fax = TryParseHelper.TryParseString(dataRow["Fax2"]);
            customerModel.Email = TryParseHelper.TryParseString(dataRow["Email"]);
            customerModel.DefaultPriceListNameID = TryParseHelper.TryParseInt(dataRow["iARPriceListNameID"]);

            // Unlike GetInstance, the balance here does not depend on loadDetails; DCBalance is
            // read whenever loadCurrentBalance is true.
            if (loadCurrentBalance)
            {
                customerModel.CurrentBalance = TryParseHelper.TryParseDouble(dataRow["DCBalance"]);
            }
            
            // These three assign new lists to the model instead of appending to existing ones.
            LoadPostalAddressFromDataRow(dataRow, customerModel);
            LoadDeliveryAddressFromDataRow(dataRow, customerModel);
            LoadUDFValuesFromDataRow(dataRow, customerModel);
            
            return customerModel;
        }

        private void LoadPostalAddress(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            // A null PostalAddress adds nothing; the loop below then pads with empty strings up to
            // five entries, so a model that starts with an empty list ends with exactly five lines
            // either way.
            if (evolutionCustomer.PostalAddress != null)
            {
                customerModel.Address.Add(evolutionCustomer.PostalAddress.Line1);
                customerModel.Address.Add(evolutionCustomer.PostalAddress.Line2);
                customerModel.Address.Add(evolutionCustomer.PostalAddress.Line3);
                customerModel.Address.Add(evolutionCustomer.PostalAddress.Line4);
                customerModel.Address.Add(evolutionCustomer.PostalAddress.Line5);
            }
            while (customerModel.Address.Count < 5)
            {
                customerModel.Address.Add("");
            }
        }

        private void LoadPostalAddressFromDataRow(DataRow dataRow, ObveTia.Classes.CustomerModel customerModel)
        {
            // Always exactly five entries, one per Post1 to Post5 column, matching the five lines
            // SetPostalAddress indexes.
            customerModel.Address = new List<string>() { TryParseHelper.TryParseString(dataRow["Post1"]),
                                                         TryParseHelper.TryParseString(dataRow["Post2"]),
                                                         TryParseHelper.TryParseString(dataRow["Post3"]),
                                                         TryParseHelper.TryParseString(dataRow["Post4"]),
                                                         TryParseHelper.TryParseString(dataRow["Post5"])};
        }

        private void LoadDeliveryAddress(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            // Same pattern as LoadPostalAddress, applied to the physical address that feeds
            // DeliveryAddress.
            if (evolutionCustomer.PhysicalAddress != null)
            {
                customerModel.DeliveryAddress.Add(evolutionCustomer.PhysicalAddress.Line1);
                customerModel.DeliveryAddress.Add(evolutionCustomer.PhysicalAddress.Line2);
                customerModel.DeliveryAddress.Add(evolutionCustomer.PhysicalAddress.Line3);
                customerModel.DeliveryAddress.Add(evolutionCustomer.PhysicalAddress.Line4);
                customerModel.DeliveryAddress.Add(evolutionCustomer.PhysicalAddress.Line5);
            }
            while (customerModel.DeliveryAddress.Count < 5)
            {
                customerModel.DeliveryAddress.Add("");
            }
        }

        private void LoadDeliveryAddressFromDataRow(DataRow dataRow, ObveTia.Classes.CustomerModel customerModel)
        {
            customerModel.DeliveryAddress = new List<string>() {TryParseHelper.TryParseString(dataRow["Physical1"]),
                                                                TryParseHelper.TryParseString(dataRow["Physical2"]),
                                                                TryParseHelper.TryParseString(dataRow["Physical3"]),
                                                                TryParseHelper.TryParseString(dataRow["Physical4"]),
                                                                TryParseHelper.TryParseString(dataRow["Physical5"])};
        }

        private void LoadUDFValues(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            for (int i = 1; i <= 5; i++)
            {
                // Each of the five iterations adds exactly one entry, so position k of UserFields
                // lines up with slot k of UDFFieldNames; an unnamed slot or a null SDK value adds
                // an empty string. With names [X, "", Y, "", ""] the result is [value of X, "",
                // value of Y, "", ""].
                if (UDFFieldNames[i - 1].Length > 0)
                {
                    if (evolutionCustomer.UserFields[UDFFieldNames[i - 1]] != null)
                    {
                        customerModel.UserFields.Add(evolutionCustomer.UserFields[UDFFieldNames[i - 1]].ToString());
                    }
                    else
                    {
                        customerModel.UserFields.Add("");
                    }
                }
                else
                {
                    customerModel.UserFields.Add("");
                }
            }
        }

        private void LoadUDFValuesFromDataRow(DataRow dataRow, ObveTia.Classes.CustomerModel customerModel)
        {
            customerModel.UserFields = new List<string>();
            foreach (string fieldName in UDFFieldNames)
            {
                // Only named slots add an entry, so the result can hold fewer than five values;
                // names [X, "", Y, "", ""] give two. dataRow[fieldName] needs each name to be a
                // column of the row, which the SELECT * FROM Client query in GetCustomerList
                // supplies when the names are Client columns.
                if (fieldName.Length > 0)
                {
                    customerModel.UserFields.Add(TryParseHelper.TryParseString(dataRow[fieldName]));
                }
            }
        }

        private void LoadPaymentTermPeriod(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            // Convert.ToInt32 throws on empty or non-numeric text; the exception is not caught
            // here and reaches the caller's catch. The parsed term ID replaces the default set in
            // NewCustomerModel and keys the lookup below.
            customerModel.AccountingInfo.PaymentTerms = Convert.ToInt32(evolutionCustomer.RawFieldData["iAgeingTermID"].ToString());
            string query = "SELECT T.iTermDescOption, T.iInterval1Days, T.iInterval2Days, T.iInterval3Days, T.iInterval4Days, T.iInterval5Days, T.iInterval6Days FROM _etblTerms T WHERE T.iTermID = @paymentTermID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("paymentTermID", customerModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;
            dataTable = GetRows(query, parameters, out requestResult);

            // With a failed lookup or a row count other than one, MonthOrDay and PaymentTermPeriod
            // keep the defaults from NewCustomerModel.
            if (requestResult.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                customerModel.AccountingInfo.MonthOrDay = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermDescOption"]) != 0; // month = True, day = False
                // AccountTerms chooses which interval column becomes the period: 0 gives "0", 1 to
                // 6 give iInterval1Days to iInterval6Days as text. For example, AccountTerms 2
                // with iInterval2Days = 60 sets PaymentTermPeriod to "60". Values outside 0 to 6
                // match no case and keep the "0" from NewCustomerModel.
                switch (evolutionCustomer.AccountTerms)
                {
                    case 0: // On Receipt
                        customerModel.AccountingInfo.PaymentTermPeriod = "0";
                        break;

                    case 1:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval1Days"]);
                        break;

                    case 2:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval2Days"]);
                        break;

                    case 3:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval3Days"]);
                        break;

                    case 4:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval4Days"]);
                        break;

                    case 5:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval5Days"]);
                        break;

                    case 6:
                        customerModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval6Days"]);
                        break;
                }
            }
        }

        private void LoadStatementPreferences(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            // Folds the two SDK flags into one number: print and email give 3, print only 1, email
            // only 2, neither 4. SetStatementPreferences reads 2 and 3 back as email on.
            if (evolutionCustomer.PrintStatement)
            {
                customerModel.AccountingInfo.StatPrintOrEmail = evolutionCustomer.EmailStatement ? 3 : 1;
            }
            else
            {
                customerModel.AccountingInfo.StatPrintOrEmail = evolutionCustomer.EmailStatement ? 2 : 4;
            }
        }

        private void LoadDocumentPreferences(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            // Same encoding as statements except that neither flag gives 0 rather than 4;
            // SetDocumentPreferences turns 0 to 3 back into the same pair of flags.
            if (evolutionCustomer.PrintSourceDocument)
            {
                customerModel.AccountingInfo.DocPrintOrEmail = evolutionCustomer.EmailSourceDocument ? 3 : 1;
            }
            else
            {
                customerModel.AccountingInfo.DocPrintOrEmail = evolutionCustomer.EmailSourceDocument ? 2 : 0;
            }
        }

        private void LoadSoleProprietor(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            string query = "SELECT D.TypeofBus FROM CCDetail D INNER JOIN Client C ON C.DCLink = D.DebtorLink WHERE C.DCLink = @custID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("custID", evolutionCustomer.ID, SqlDbType.Int);
            parameters.Add(parameter);

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;
            dataTable = GetRows(query, parameters, out requestResult);

            // Only a single CCDetail row whose text is exactly "Sole Proprietor" sets the flag to
            // 1; any other outcome leaves SoleProprietor untouched rather than writing 0. DataRow
            // lookup by name ignores case when no column differs only by case, so "TypeOfBus"
            // finds the selected TypeofBus column.
            if (requestResult.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                if (TryParseHelper.TryParseString(dataTable.Rows[0]["TypeOfBus"]) == "Sole Proprietor")
                {
                    customerModel.AccountingInfo.SoleProprietor = 1;
                }
            }
        }

        private void LoadSalesRep(Customer evolutionCustomer, ObveTia.Classes.CustomerModel customerModel)
        {
            SalesRepresentative salesRep = null;
            try
            {
                salesRep = new SalesRepresentative(evolutionCustomer.SalesRepID);
            }
            catch (Exception E)
            {
                Console.WriteLine(E.Message);
            }

            if (salesRep != null)
            {
                customerModel.AccountingInfo.SalesAnalysisCode = salesRep.Code;
            }
        }

        private List<ObveTia.Classes.CustomerModel> GetCustomerList(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, 
                                                                               bool loadDetails, bool loadLinkedObjects, bool loadCurrentBalance, 
                                                                               int pageSize = -1, string filterValue = "", int filterType = -1, 
                                                                               string lastValue = "", List<int> categoryFilters = null)
        {
            List<ObveTia.Classes.CustomerModel> customerModels = new List<ObveTia.Classes.CustomerModel>();
            List<Parameter> parameters = new List<Parameter>();
            ObveTia.Classes.CustomerModel customerModel;
            // whereClause records that one of the filter branches below ran, which decides whether
            // the branch condition is joined with WHERE or AND.
            bool whereClause = false;
            bool additionalFiltersSatisfied = false;
            int recordCount = 0;

            // Filter, paging and branch conditions are appended to this text; in this method every
            // user value goes in as a parameter, not into the SQL string.
            string query = "SELECT * FROM Client";

            // Filter:
            if (pageSize > 0 && lastValue.Length > 0)
            {
                // A filterType other than 0 or 1 (no filter) only starts the page from the last
                // value.
                switch (filterType)
                {
                    // Keyset paging: rows start at the last code of the previous page, inclusive,
                    // and the row equal to lastValue is dropped later in the loop. With
                    // filterValue "AB" and lastValue "AB010", the query keeps accounts from AB010
                    // upward that start with AB.
                    case 0: // By code beginning.
                        query += " WHERE Account >= @lastValue";
                        parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        if (filterValue.Length > 0)
                        {
                            query += " AND Account LIKE @filterValue + '%'";
                            parameters.Add(new Parameter("filterValue", filterValue, SqlDbType.VarChar));
                        }
                        break;

                    case 1: // By description containing.
                        if (filterValue.Length > 0)
                        {
                            // & and / are removed from both the stored name and the filter, so
                            // filter "A&B" becomes "AB" and matches a name such as "A/B Traders".
                            query += " WHERE REPLACE(REPLACE(Name, '&', ''), '/', '') LIKE '%' + @filterValue + '%' AND Account >= @lastValue";
                            parameters.Add(new Parameter("filterValue", filterValue.Replace("&", "").Replace("/", ""), SqlDbType.VarChar));
                            parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        }
                        else
                        {
                            query += " WHERE Account >= @lastValue";
                            parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        }
                        break;

                    default:
                        query += " WHERE Account >= @lastValue";
                        parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        break;
                }
                whereClause = true;
            }
            else if (filterValue.Length > 0)
            {
                // Reached without paging, that is with lastValue empty or pageSize not positive,
                // so only the filter condition applies.
                switch (filterType)
                {
                    case 0: // By code beginning.
                        query += " WHERE Account LIKE @filterValue + '%'";
                        parameters.Add(new Parameter("filterValue", filterValue, SqlDbType.VarChar));
                        break;

                    case 1: // By description containing.
                        query += " WHERE REPLACE(REPLACE(Name, '&', ''), '/', '') LIKE '%' + @filterValue + '%'";
                        parameters.Add(new Parameter("filterValue", filterValue.Replace("&", "").Replace("/", ""), SqlDbType.VarChar));
                        break;
                }
                whereClause = true;
            }

            if (!whereClause)
            {
                query += " WHERE";
            }
            else
            {
                query += " AND";
            }

            // Customers with a NULL branch or branch 0 are included in every case; a configured
            // branch adds its own customers. The parameters for these placeholders are added after
            // the query text is complete, below.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " (Client_iBranchID IS NULL OR Client_iBranchID = @branchIDOne OR Client_iBranchID = @branchIDTwo)";
            }
            else
            {
                query += " (Client_iBranchID IS NULL OR Client_iBranchID = @branchIDOne)";
            }

            // Sorting by Account keeps the Account >= @lastValue paging consistent from page to
            // page.
            query += " ORDER BY Account";

            Parameter parameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(parameter);
            if (EvolutionSettings.EvoBranchID != 0)
            {
                parameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);
            }

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;

            dataTable = GetRows(query, parameters, out requestResult);

            // The whole filtered result is read at once; paging limits only how many rows become
            // models.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (pageSize > 0)
                    {
                        // The full-page check comes before the row is processed, so the loop stops
                        // at the first row after pageSize models were kept; rows rejected by the
                        // in-memory filters below do not count toward the page.
                        if (customerModels.Count == pageSize) // Page is full.
                        {
                            break;
                        }
                    }

                    additionalFiltersSatisfied = true;
                    customerModel = GetInstanceFromDataRow(dataRow, zalvoviaDataSet, loadDetails, loadCurrentBalance);

                    if (lastValue.Length > 0)
                    {
                        // Removes the lastValue row that Account >= @lastValue brings back at the
                        // top of every following page; the comparison trims both sides and ignores
                        // case.
                        additionalFiltersSatisfied = customerModel.Code.Trim().ToLower() != lastValue.Trim().ToLower();
                    }
                    // Category filtering runs in memory after SQL, so a page is filled only from
                    // rows that pass it, however many rows are skipped along the way.
                    if (additionalFiltersSatisfied && categoryFilters != null && categoryFilters.Count > 0)
                    {
                        additionalFiltersSatisfied = categoryFilters.Contains(customerModel.Category);
                    }

                    if (additionalFiltersSatisfied)
                    {
                        customerModels.Add(customerModel);
                    }
                    // recordCount counts every row examined, kept or not. Example: rows AB010,
                    // AB011, AB012, lastValue "AB010", pageSize 2: AB010 is dropped, AB011 and
                    // AB012 are kept, and recordCount reaches 3 on the final row, so _lastPage is
                    // true. With a fourth row the loop breaks before it and _lastPage stays false.
                    recordCount += 1;
                    _lastPage = false;
                    if (recordCount == dataTable.Rows.Count) // Check if this is the last page.
                    {
                        _lastPage = true;
                    }
                }
            }

            return customerModels;
        }

        private void SetPostalAddress(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            // Indexes 0 to 4 directly, so the model must hold at least five address lines or the
            // list indexer throws.
            Address postalAddress = new Address()
            {
                Line1 = customerModel.Address[0],
                Line2 = customerModel.Address[1],
                Line3 = customerModel.Address[2],
                Line4 = customerModel.Address[3],
                Line5 = customerModel.Address[4]
            };

            // The SDK customer receives a new Address object on each save instead of edits to its
            // existing one.
            evolutionCustomer.PostalAddress = postalAddress;
        }

        private void SetDeliveryAddress(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            Address deliveryAddress = new Address()
            {
                Line1 = customerModel.DeliveryAddress[0],
                Line2 = customerModel.DeliveryAddress[1],
                Line3 = customerModel.DeliveryAddress[2],
                Line4 = customerModel.DeliveryAddress[3],
                Line5 = customerModel.DeliveryAddress[4]
            };

            evolutionCustomer.PhysicalAddress = deliveryAddress;
        }

        private void SetUDFValues(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            int i = 0;
            // i advances for every slot, named or not, so model value i goes to field slot i and
            // unnamed slots are skipped; this matches the five-entry layout LoadUDFValues builds.
            foreach (string fieldName in UDFFieldNames)
            {
                if (fieldName.Length > 0)
                {
                    evolutionCustomer.UserFields[fieldName] = customerModel.UserFields[i];
                }
                i++;
            }
        }

        private void SetSettlementTerm(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            SettlementTerms settlementTerm = null;

            // 0 means no settlement term is requested; a term whose constructor throws is logged,
            // and in both cases the customer keeps its existing settlement terms.
            if (customerModel.AccountingInfo.SettlementTerms != 0)
            {
                try
                {
                    settlementTerm = new SettlementTerms(customerModel.AccountingInfo.SettlementTerms);
                }
                catch (Exception E)
                {
                    Console.WriteLine(E.Message);
                }
            }

            if (settlementTerm != null)
            {
                evolutionCustomer.DefaultSettlementTerms = settlementTerm;
            }
        }

        private void SetPaymentTerm(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            string query = "SELECT T.iInterval1Days, T.iInterval2Days, T.iInterval3Days, T.iInterval4Days, T.iInterval5Days, T.iInterval6Days FROM _etblTerms T WHERE T.iTermID = @paymentTerms";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("paymentTerms", customerModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);

            DataTable dataTable;
            ObveTia.Classes.ResponseStatus requestResult;
            dataTable = GetRows(query, parameters, out requestResult);

            // Reverse of LoadPaymentTermPeriod: the period text is compared with each interval
            // column in turn and the first equal one gives AccountTerms. Example: intervals 30,
            // 60, 90 and period "60" give AccountTerms 2; if two intervals were both 30, period
            // "30" would give 1. Comparison is exact string equality, text matching none falls
            // back to 0, and a failed lookup leaves AccountTerms unchanged.
            if (requestResult.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                if (customerModel.AccountingInfo.PaymentTermPeriod == "0")
                {
                    evolutionCustomer.AccountTerms = 0; // On Receipt
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval1Days"]))
                {
                    evolutionCustomer.AccountTerms = 1;
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval2Days"]))
                {
                    evolutionCustomer.AccountTerms = 2;
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval3Days"]))
                {
                    evolutionCustomer.AccountTerms = 3;
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval4Days"]))
                {
                    evolutionCustomer.AccountTerms = 4;
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval5Days"]))
                {
                    evolutionCustomer.AccountTerms = 5;
                    return;
                }
                else if (customerModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval6Days"]))
                {
                    evolutionCustomer.AccountTerms = 6;
                    return;
                }
                else
                {
                    evolutionCustomer.AccountTerms = 0; // On Receipt
                }
            }
        }

        private void SetStatementPreferences(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            // SDK in this state cannot allow both Print and Email on and Email requires Print to be on.
            // As a workaround, we set Print always to True.
            evolutionCustomer.PrintStatement = true; 
            // StatPrintOrEmail values 2 and 3 turn email on. Other values leave it off.
            evolutionCustomer.EmailStatement = customerModel.AccountingInfo.StatPrintOrEmail == 2 || customerModel.AccountingInfo.StatPrintOrEmail == 3;
        }

        private void SetDocumentPreferences(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            // Both flags are cleared first so that any DocPrintOrEmail outside 1 to 3, including
            // 0, saves as neither print nor email.
            evolutionCustomer.PrintSourceDocument = false;
            evolutionCustomer.EmailSourceDocument = false;

            switch (customerModel.AccountingInfo.DocPrintOrEmail)
            {
                case 1:
                    evolutionCustomer.PrintSourceDocument = true;
                    break;

                case 2:
                    evolutionCustomer.EmailSourceDocument = true;
                    break;

                case 3:
                    evolutionCustomer.PrintSourceDocument = true;
                    evolutionCustomer.EmailSourceDocument = true;
                    break;
            }
        }

        private void SetSalesRep(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            // An empty SalesAnalysisCode leaves SalesRepID unchanged, and so does a code whose
            // constructor throws; that error is only logged.
            if (customerModel.AccountingInfo.SalesAnalysisCode.Length > 0)
            {
                SalesRepresentative salesRep = null;
                try
                {
                    salesRep = new SalesRepresentative(customerModel.AccountingInfo.SalesAnalysisCode);
                }
                catch (Exception E)
                {
                    Console.WriteLine(E.Message);
                }

                if (salesRep != null)
                {
                    evolutionCustomer.SalesRepID = salesRep.ID;
                }
            }
        }

        private void SaveNonSDKValues(ObveTia.Classes.CustomerModel customerModel, Customer evolutionCustomer)
        {
            // Values required outside of what evolutionCustomer SDK allows:
            string query = "UPDATE Client SET iAgeingTermID = @paymentTerm, cPassportNumber = @passport WHERE DCLink = @custID";
            // Runs after evolutionCustomer.Save(), keyed on evolutionCustomer.ID, and writes the
            // ageing term ID and passport that LoadPaymentTermPeriod and GetInstance read back.
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("paymentTerm", customerModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("passport", customerModel.AccountingInfo.Passport, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("custID", evolutionCustomer.ID, SqlDbType.Int);
            parameters.Add(parameter);

            ModifyRows(query, parameters);

            // Only the value 1 writes a business type; any other value leaves CCDetail.TypeofBus
            // as stored, so this path does not clear the flag.
            if (customerModel.AccountingInfo.SoleProprietor == 1)
            {
                query = "UPDATE CCDetail SET TypeofBus = @typeOfBusiness WHERE DebtorLink = @custID";
                parameters = new List<Parameter>();
                parameter = new Parameter("typeOfBusiness", "Sole Proprietor", SqlDbType.VarChar);
                parameters.Add(parameter);
                parameter = new Parameter("custID", evolutionCustomer.ID, SqlDbType.Int);
                parameters.Add(parameter);

                ModifyRows(query, parameters);
            }
        }

        private void LoadCustomerCategories(ObveTia.Classes.CustomerModels customerModels)
        {
            // The category table shares this table's settings and database manager.
            EvolutionCustomerCategoryTable customerCategoryTable = new EvolutionCustomerCategoryTable(EvolutionSettings, EvolutionDBManager);
            customerCategoryTable.KeepConnectionOpen = true;
            
            ObveTia.Classes.CustomerCategoryModels customerCategoryModels = customerCategoryTable.GetAllCustomerCategories();
            // A failed category load yields an empty list rather than null, so
            // SetCustomerCategoryInstances sees no categories and assigns none.
            if (customerCategoryModels.Response.RequestSuccessful)
            {
                customerModels.CustomerCategoryModelList = customerCategoryModels.CustomerCategoryModelList;
            }
            else
            {
                customerModels.CustomerCategoryModelList = new List<ObveTia.Classes.CustomerCategoryModel>();
            }
        }

        private void LoadSingleCustomerCategory(ObveTia.Classes.CustomerModel customerModel)
        {
            EvolutionCustomerCategoryTable customerCategoryTable = new EvolutionCustomerCategoryTable(EvolutionSettings, EvolutionDBManager);
            ObveTia.Classes.CustomerCategoryModel customerCategoryModel = customerCategoryTable.GetCustomerCategoryByID(customerModel.Category);
            // On failure CategoryInstance is left as it was.
            if (customerCategoryModel.Response.RequestSuccessful)
            {
                customerCategoryModel.Response = null; // Not required.
                customerModel.CategoryInstance = customerCategoryModel;
            }
        }

        private void LoadCustomerDetails(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModels customerModels)
        {
            // Each helper is created for one call and closed straight after; any other client
            // type, or UsesZalvovia false, loads nothing.
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPROPERTY:
                        SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);
                        customerTableProperty.LoadAllCustomerDetails(customerModels);
                        customerTableProperty.CloseConnection();
                        break;

                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPERSONS:
                        SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.LoadAllCustomerDetails(customerModels);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }

        private void LoadSingleCustomerDetails(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModel customerModel)
        {
            // Single-customer counterpart of LoadCustomerDetails, with the same client types and
            // the same open-use-close pattern.
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPROPERTY:
                        SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);
                        customerTableProperty.LoadSingleCustomerDetails(customerModel);
                        customerTableProperty.CloseConnection();
                        break;

                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPERSONS:
                        SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.LoadSingleCustomerDetails(customerModel);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }

        private void LoadLinkedObjects(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModels customerModels)
        {
            // This switches on ZalvoviaClientID without checking UsesZalvovia. Client types not
            // listed load nothing.
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPERSONS:
                    SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                    customerTableRelations.LoadPersonStatusDescriptions(customerModels);
                    customerTableRelations.LoadPersonStatusValues(customerModels);
                    customerTableRelations.LoadLinkedObjectInstances(customerModels);
                    customerTableRelations.CloseConnection();
                    break;

                case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPROPERTY:
                    // Category instances need CustomerCategoryModelList, which GetAllCustomers
                    // fills in LoadCustomerCategories just before calling this method.
                    SetCustomerCategoryInstances(customerModels);
                    LoadActiveLeases(zalvoviaDataSet, customerModels);
                    break;

                case ObroFenSettings.Classes.EnumZalvoviaClient.WEBAPI:
                    SetCustomerCategoryInstances(customerModels);
                    break;

                default:
                    return;
            }
        }

        private void SetCustomerCategoryInstances(ObveTia.Classes.CustomerModels customerModels)
        {
            if (customerModels.CustomerCategoryModelList != null && customerModels.CustomerCategoryModelList.Count > 0)
            {
                foreach (ObveTia.Classes.CustomerModel customerModel in customerModels.CustomerModelList)
                {
                    // Category codes are text and are parsed to int for the comparison; List.Find
                    // returns null when no category matches, which clears CategoryInstance.
                    customerModel.CategoryInstance = customerModels.CustomerCategoryModelList.Find(c => TryParseHelper.TryParseInt(c.Code) == customerModel.Category);
                }
            }
        }

        private void SaveZalvoviaCustomerDetails(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModel customerModel, string code)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPROPERTY:
                        SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);
                        // Details are keyed on the code argument passed to SaveCustomer, not on
                        // customerModel.Code, which is empty for new customers.
                        customerTableProperty.SaveCorporateCustomer(code, customerModel.CorporateCustomer);
                        customerTableProperty.SaveMonthlyBilling(code, customerModel.UseMonthlyBilling);
                        customerTableProperty.SaveCustomerTaxReferenceNumber(code, customerModel.TaxRefNo);
                        // SetDetailsInstance runs here so that SaveCustomerDetails receives a
                        // CustomerDetailsPropertyInstance even when the model had none; an
                        // existing instance is kept as it is.
                        SetDetailsInstance(zalvoviaDataSet, customerModel);
                        customerTableProperty.SaveCustomerDetails(code, customerModel.CustomerDetailsPropertyInstance);
                        customerTableProperty.CloseConnection();
                        break;

                    case ObroFenSettings.Classes.EnumZalvoviaClient.EVOLUTIONPERSONS:
                        SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.SaveCustomerDetails(code, customerModel.CustomerDetailsRelationsInstance);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }

        private void LoadActiveLeases(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet, ObveTia.Classes.CustomerModels customerModels)
        {
            if (customerModels != null && customerModels.CustomerModelList.Count > 0)
            {
                SeldeMex.Property.BookingTable bookingTable = new SeldeMex.Property.BookingTable(zalvoviaDataSet);
                // The active leases are read once and each customer is matched with a fresh
                // DataView filter over them.
                DataTable activeLeases = bookingTable.GetActiveLeases("");
                if (activeLeases.Rows.Count > 0)
                {
                    foreach (ObveTia.Classes.CustomerModel customerModel in customerModels.CustomerModelList)
                    {
                        DataView dataView = new DataView(activeLeases);
                        // Single quotes in the code are doubled so a code such as AB'1 becomes
                        // 'AB''1' inside the RowFilter expression. Only the first matching row is
                        // used, and a BookingNumber of 0 or less attaches no lease.
                        dataView.RowFilter = "CustomerCode = '" + (customerModel.Code ?? "").Replace("'", "''") + "'";
                        if (dataView.Count > 0)
                        {
                            int currentMonthBookingNumber = TryParseHelper.TryParseInt(dataView[0]["BookingNumber"]);
                            if (currentMonthBookingNumber > 0)
                            {
                                customerModel.ActiveLease = new ObveTia.Classes.ActiveLeaseDetails()
                                {
                                    ContractID = TryParseHelper.TryParseInt(dataView[0]["ID"]),
                                    CustomerCode = customerModel.Code,
                                    CustomerDesc = customerModel.Description,
                                    ContractStart = TryParseHelper.TryParseDate(dataView[0]["DateStart"]),
                                    ContractEnd = TryParseHelper.TryParseDate(dataView[0]["DateEnd"]),
                                    ItemCode = TryParseHelper.TryParseString(dataView[0]["ItemCode"]),
                                    ItemDesc = TryParseHelper.TryParseString(dataView[0]["ItemDesc"]),
                                    CurrentMonthBookingNumber = currentMonthBookingNumber,
                                    CurrentMonthBookingStatus = TryParseHelper.TryParseString(dataView[0]["Status"])
                                };
                            }
                        }
                    }
                }
            }
        }

        // PUBLIC METHODS:

        // Customer List:
        public ObveTia.Classes.CustomerModels GetAllCustomers(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet,
                                                                         bool loadDetails, bool loadLinkedObjects, bool loadCurrentBalance,
                                                                         int pageSize = -1, string filterValue = "", int filterType = -1,
                                                                         string lastValue = "", List<int> categoryFilters = null)
        {
            ObveTia.Classes.CustomerModels customerModels = new ObveTia.Classes.CustomerModels();
            ObveTia.Classes.ResponseStatus responseStatus = new ObveTia.Classes.ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    // Prepare filters:
                    if (filterValue == "none" || filterType < 0)
                    {
                        // "none" and a negative filterType both mean no filter; kept filters are
                        // upper-cased and trimmed, e.g. " ab " with filterType 0 becomes "AB".
                        filterValue = "";
                    }
                    else
                    {
                        filterValue = filterValue.ToUpper().Trim();
                    }

                    if (lastValue == "none" || pageSize <= 0)
                    {
                        // Paging applies only with a positive pageSize; otherwise lastValue is
                        // cleared, which sends GetCustomerList down its non-paged branch.
                        lastValue = "";
                    }
                    else
                    {
                        lastValue = lastValue.ToUpper().Trim();
                    }

                    // GetCustomerList sets _lastPage as a side effect, which is copied below only
                    // for a non-empty list.
                    customerModels.CustomerModelList = GetCustomerList(zalvoviaDataSet, loadDetails, loadLinkedObjects, loadCurrentBalance, pageSize, filterValue, filterType, lastValue, categoryFilters);

                    if (customerModels.CustomerModelList != null)
                    {
                        if (customerModels.CustomerModelList.Count > 0)
                        {
                            // Load customer details:
                            if (loadDetails)
                            {
                                LoadCustomerDetails(zalvoviaDataSet, customerModels);
                            }
                            // ServerPageSize echoes the requested size, -1 when the caller left
                            // the default.
                            customerModels.ServerPageSize = pageSize;
                            customerModels.LastPage = _lastPage;
                        }
                        else
                        {
                            responseStatus.ResponseError = NO_CUSTOMERS_ERROR;
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = NO_CUSTOMERS_ERROR;
                    }

                    // Runs even when no customers were found, so the category list still comes
                    // back alongside the error. LoadCustomerCategories must come first because
                    // LoadLinkedObjects reads the list it fills.
                    if (loadLinkedObjects)
                    {
                        // Load Categories list:
                        LoadCustomerCategories(customerModels);
                        LoadLinkedObjects(zalvoviaDataSet, customerModels);
                    }
                }
                catch (Exception E)
                {
                    // += keeps an earlier message in front of the exception text, e.g. "No
                    // customers found.Error loading customers: ..." when LoadLinkedObjects throws
                    // after an empty result.
                    responseStatus.ResponseError += "Error loading customers: " + E.Message;
                }
            }
            else
            {
                // The message joins the fixed connection-error prefix with the connection error
                // text recorded in EvolutionTable.
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success is decided only by whether any error text was collected.
            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerModels.Response = responseStatus;

            return customerModels;
        }

        // Get Individual Customer by code.
        public ObveTia.Classes.CustomerModel GetCustomerByCode(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet,
                                                                          string code, bool loadDetails, 
                                                                          bool loadLinkedObjects, bool loadCurrentBalance)
        {
            // Built before the try so that a failed lookup still returns a model carrying the
            // error Response; once GetInstance succeeds its result replaces this one, and a later
            // failure returns that filled model with the error.
            ObveTia.Classes.CustomerModel customerModel = NewCustomerModel(zalvoviaDataSet, loadDetails);
            ObveTia.Classes.ResponseStatus responseStatus = new ObveTia.Classes.ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    // The SDK constructor with a code is the lookup; an exception from it, or from
                    // the SQL lookups inside GetInstance, ends in the catch below.
                    Customer evolutionCustomer = new Customer(code);

                    customerModel = GetInstance(evolutionCustomer, zalvoviaDataSet, loadDetails, loadCurrentBalance);

                    if (loadDetails)
                    {
                        // Load customer details:
                        LoadSingleCustomerDetails(zalvoviaDataSet, customerModel);
                    }

                    if (loadLinkedObjects)
                    {
                        // Load Category:
                        LoadSingleCustomerCategory(customerModel);
                    }
                }
                catch (Exception E)
                {
                    responseStatus.ResponseError = "Error loading customer: " + E.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerModel.Response = responseStatus;

            return customerModel;
        }

        // Save Customer.
        public ObveTia.Classes.ResponseStatus SaveCustomer(ObveTia.Classes.CustomerModel customerModel, string code, ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet)
        {
            // Starts as a new SDK customer and is replaced by the loaded record only on the edit
            // path.
            Customer evolutionCustomer = new Customer();
            ObveTia.Classes.ResponseStatus responseStatus = new ObveTia.Classes.ResponseStatus();

            // Decide whether to edit or add a new customer:
            if (!EvolutionSDKConnected)
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            else if (customerModel.Code.Length > 0) // Editing existing customer
            {
                try
                {
                    // Edit versus add is decided by customerModel.Code being non-empty, while the
                    // record loaded is the one named by the code argument.
                    evolutionCustomer = new Customer(code);
                }
                catch (Exception E)
                {
                    responseStatus.ResponseError = "Error loading customer: " + E.Message; // Error needs to be displayed here, otherwise will switch to adding instead of editing.
                }
            }
            else
            {
                // New customers take their code from the argument, since customerModel.Code is
                // empty on this path.
                evolutionCustomer.Code = code;
            }

            // Any error so far, including a failed load on the edit path, skips every write below.
            if (responseStatus.ResponseError.Length == 0)
            {
                // Setting values that are common for new and edit:
                evolutionCustomer.GroupID = customerModel.AccountingInfo.Category;
                // These fields are copied on both paths, including empty model values.
                evolutionCustomer.Description = customerModel.Description;
                evolutionCustomer.DefaultTaxRateID = customerModel.AccountingInfo.TaxCode;
                evolutionCustomer.SettlementDiscount = customerModel.AccountingInfo.Discount;
                evolutionCustomer.IsOnHold = customerModel.AccountingInfo.Blocked;
                evolutionCustomer.CreditLimit = customerModel.AccountingInfo.CreditLimit;
                evolutionCustomer.DefaultPriceListID = customerModel.AccountingInfo.PriceList;
                evolutionCustomer.ContactPerson = customerModel.AccountingInfo.Contact;
                evolutionCustomer.Telephone = customerModel.Telephone;
                evolutionCustomer.CellPhone = customerModel.Cellphone;
                evolutionCustomer.Fax = customerModel.Fax;
                evolutionCustomer.EmailAddress = customerModel.Email;

                // Currency can only be set for new customers:
                if (customerModel.AccountingInfo.CurrencyCode > 0 && customerModel.Code.Length == 0)
                {
                    // A new customer with a currency gets open-item ageing regardless of OpenItem;
                    // every other case follows OpenItem.
                    evolutionCustomer.CurrencyID = customerModel.AccountingInfo.CurrencyCode;
                    evolutionCustomer.AgeingMethod = AccountAgeingMethod.Transaction; // 0 = open item, 1 = balance brought forward
                }
                else
                {
                    if (customerModel.AccountingInfo.OpenItem)
                    {
                        evolutionCustomer.AgeingMethod = AccountAgeingMethod.Transaction; // 0 = open item, 1 = balance brought forward
                    }
                    else
                    {
                        evolutionCustomer.AgeingMethod = AccountAgeingMethod.BalanceBroughtForward; // 0 = open item, 1 = balance brought forward
                    }
                }

                // Setting complex values:
                SetPostalAddress(customerModel, evolutionCustomer);
                SetDeliveryAddress(customerModel, evolutionCustomer);
                SetUDFValues(customerModel, evolutionCustomer);
                SetSettlementTerm(customerModel, evolutionCustomer);
                // SetPaymentTerm reads the interval columns for PaymentTerms before Save;
                // SaveNonSDKValues then writes the same term ID to iAgeingTermID after Save.
                SetPaymentTerm(customerModel, evolutionCustomer);
                SetStatementPreferences(customerModel, evolutionCustomer);
                SetDocumentPreferences(customerModel, evolutionCustomer);
                SetSalesRep(customerModel, evolutionCustomer);

                try
                {
                    // Order matters: the SDK Save comes first and the two follow-ups use the saved
                    // record's ID. An exception in any of the three steps ends the sequence, the
                    // later steps do not run, and it is reported as one save error.
                    evolutionCustomer.Save();
                    SaveNonSDKValues(customerModel, evolutionCustomer);
                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        SaveZalvoviaCustomerDetails(zalvoviaDataSet, customerModel, code);
                    }
                }
                catch (Exception E)
                {
                    responseStatus.ResponseError = "Error saving customer: " + E.Message;
                }
            }

            // Success is decided only by whether any error text was collected along the way.
            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            return responseStatus;
        }
    }
}
