/*
 * Reads and writes supplier records in an Evolution company database, converting between the SDK
 * Supplier object or raw Vendor table rows and SupplierModel. When the SDK is connected,
 * construction loads up to five user-defined field names for the Vendor table and, if asked, the
 * branch's default payment term; these later seed new models and drive user-field mapping.
 * GetAllSuppliers builds a filtered, branch-restricted, account-ordered Vendor query, pages
 * through the rows in code and records whether the last row was reached. GetSupplierByCode loads
 * one supplier through the SDK. SaveSupplier copies a model onto an SDK Supplier, saves it, writes
 * the extra Vendor columns with a direct UPDATE and then saves Zalvovia details. Optional detail
 * and category data come from SupplierTableProperty or SupplierTableRelations, chosen by
 * zalvoviaDataSet.ZalvoviaClientID.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Pastel.Evolution;
using SeldeMex.General;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace EvolutionDBContext.Classes
{
    /// <summary>
    /// Relies on the base EvolutionTable for GetRows, ModifyRows, EvolutionSettings and the SDK
    /// connection flags used by every public method here.
    /// </summary>
    public class EvolutionSupplierTable : EvolutionTable
    {
        #region Private Constants

        /// <summary>
        /// Set as the response error both when GetSupplierList yields null and when it yields an
        /// empty list, so a query that matches no suppliers reports RequestSuccessful false.
        /// </summary>
        private const string NO_SUPPLIERS_ERROR = "No suppliers found.";

        #endregion

        #region Private Fields

        /// <summary>
        /// Term ID read from the VenDef default by LoadDefaultPaymentTerm. It stays 0 when defaults
        /// aren't loaded or the lookup doesn't return exactly one row, and it is copied into every
        /// new SupplierModel built with details.
        /// </summary>
        private int _defaultPaymentTerm;
        /// <summary>
        /// True when the default term's iTermDescOption is non-zero; copied as MonthOrDay into new
        /// detailed models.
        /// </summary>
        private bool _defaultMonthOrDay;
        /// <summary>
        /// Shared between GetSupplierList, which sets it while walking the rows, and
        /// GetAllSuppliers, which copies it into SupplierModels.LastPage. It reflects only the most
        /// recent list call on this instance.
        /// </summary>
        private bool _lastPage;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDK connection decides what gets loaded: UDF names and defaults are read only when
        /// EvolutionSDKConnected is true. With no connection, UDFFieldNames stays null and the
        /// default term stays 0 and false.
        /// </summary>
        public EvolutionSupplierTable(PastelEvoSetting pastelEvoSetting, bool loadDefaults, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        {
            KeepConnectionOpen = true;

            if (EvolutionSDKConnected)
            {
                // The list must hold five empty slots before LoadUDFFieldNames fills them by
                // index.
                PrepareUDFFieldNameList();
                LoadUDFFieldNames();

                if (loadDefaults)
                    LoadDefaultPaymentTerm();
            }

            _lastPage = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the default payment term for the configured branch. The subquery picks VenDef's
        /// iDefaultTermID for EvoBranchID, or the row with a NULL branch when EvoBranchID is 0. The
        /// outer query then reads that term's ID and description option from _etblTerms.
        /// </summary>
        private void LoadDefaultPaymentTerm()
        {
            string query
                = "SELECT T.iTermID, " +
                         "T.iTermDescOption " +
                "FROM " +
                "    _etblTerms T " +
                "WHERE " +
                "    T.iTermID = ";

            ResponseStatus response;
            DataTable dataTable;

            if (EvolutionSettings.EvoBranchID != 0)
            {
                // The branch ID is passed as a parameter. The branch-less case has no value to
                // pass, so it uses IS NULL and sends no parameters.
                query += "(SELECT iDefaultTermID FROM VenDef WHERE VenDef_iBranchID = @branchID)";
                List<Parameter> parameters = new List<Parameter>();
                Parameter parameter = new Parameter("branchID", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);
                dataTable = GetRows(query, parameters, out response);
            }
            else
            {
                 query += "(SELECT iDefaultTermID FROM VenDef WHERE VenDef_iBranchID IS NULL)";
                 dataTable = GetRows(query, null, out response);
            }
            
            // A failed query or a missing term leaves both fields at their earlier values.
            // Example: a single row with iTermID 4 and iTermDescOption 1 gives default term 4 with
            // MonthOrDay true.
            if (response.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                _defaultPaymentTerm = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermID"]);
                _defaultMonthOrDay = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermDescOption"]) != 0;
            }
        }

        /// <summary>
        /// Each of the five positions is one UDF slot used throughout the class; an empty string
        /// marks a slot with no field.
        /// </summary>
        private void PrepareUDFFieldNameList()
        {
            UDFFieldNames = new List<string>();

            for (int i = 0; i < 5; i++)
            {
                UDFFieldNames.Add("");
            }
        }

        /// <summary>
        /// Reads the names of up to five user-defined fields on the Vendor table (page 0, field
        /// type 0) in idUserDict order and stores them by position. TOP 5 keeps the index i within
        /// the five prepared slots. With three defined fields, slots 0–2 get names and slots 3–4
        /// stay empty; if the query fails, every slot stays empty.
        /// </summary>
        private void LoadUDFFieldNames()
        {
            string query
                = "SELECT TOP 5 cFieldName " +
                "From _rtblUserDict " +
                "WHERE " +
                "    cTableName = @tableName " +
                "AND " +
                "    iPageIndex = @pageIndex " +
                "AND " +
                "    iFieldType = @fieldType " +
                "ORDER BY idUserDict";

            List<Parameter> parameters = new List<Parameter>();

            Parameter parameter = new Parameter("tableName", "Vendor", SqlDbType.VarChar);
            parameters.Add(parameter);

            parameter = new Parameter("pageIndex", 0, SqlDbType.Int);
            parameters.Add(parameter);

            parameter = new Parameter("fieldType", 0, SqlDbType.Int);
            parameters.Add(parameter);

            ResponseStatus response;
            DataTable dataTable = GetRows(query, parameters, out response);

            if (response.RequestSuccessful)
            {
                int i = 0;

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    UDFFieldNames[i] = dataRow[0].ToString();
                    i++;
                }
            }
        }

        /// <summary>
        /// Creates an empty model. With loadDetails it also attaches the client-specific details
        /// object and an AccountingInfo seeded from the branch default term, with period "0" and
        /// OpenItem false. Without loadDetails, AccountingInfo is not set here, so any code that
        /// touches it must be guarded by the same flag, as GetInstance is.
        /// </summary>
        private SupplierModel NewSupplierModel(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            SupplierModel supplierModel = new SupplierModel();

            if (loadDetails)
            {
                SetDetailsInstance(zalvoviaDataSet, supplierModel);

                supplierModel.AccountingInfo = new SupplierAccountingInfo()
                {
                    PaymentTerms = _defaultPaymentTerm,
                    MonthOrDay = _defaultMonthOrDay,
                    PaymentTermPeriod = "0",
                    OpenItem = false
                };
            }

            return supplierModel;
        }

        /// <summary>
        /// Creates only the details object that matches the client ID, and keeps one that already
        /// exists. Other client IDs, or UsesZalvovia false, leave the model unchanged.
        /// SaveZalvoviaSupplierDetails relies on this so it never passes a null details object.
        /// </summary>
        private void SetDetailsInstance(ZalvoviaDataSet zalvoviaDataSet, SupplierModel supplierModel)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.FamilySearch:
                        if (supplierModel.SupplierDetailsPropertyInstance == null)
                            supplierModel.SupplierDetailsPropertyInstance = new SupplierDetailsProperty();

                        break;
                    case EnumZalvoviaClient.FamilyTax:
                        if (supplierModel.SupplierDetailsRelationsInstance == null)
                            supplierModel.SupplierDetailsRelationsInstance = new SupplierDetailsRelations();

                        break;
                }
            }            
        }

        /// <summary>
        /// Maps an SDK Supplier onto a model. Base fields and addresses are always copied; the
        /// accounting block is filled only with loadDetails, because only then does
        /// NewSupplierModel create AccountingInfo. Fax1 becomes Cellphone and Fax2 becomes Fax, the
        /// same pairing SaveSupplier writes back.
        /// </summary>
        private SupplierModel GetInstance(Supplier evolutionSupplier, ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            SupplierModel supplierModel = NewSupplierModel(zalvoviaDataSet, loadDetails);

            supplierModel.Category = evolutionSupplier.GroupID;
            supplierModel.Code = evolutionSupplier.Code;
            supplierModel.Description = evolutionSupplier.Description;
            supplierModel.Telephone = evolutionSupplier.Telephone;
            supplierModel.Cellphone = evolutionSupplier.Fax1;
            supplierModel.Fax = evolutionSupplier.Fax2;
            supplierModel.Email = evolutionSupplier.EmailAddress;

            LoadPostalAddress(evolutionSupplier, supplierModel);
            LoadDeliveryAddress(evolutionSupplier, supplierModel);
            // Adds five UserFields entries, one per UDF slot, so positions line up with
            // UDFFieldNames for SetUDFValues.
            LoadUDFValues(evolutionSupplier, supplierModel);

            if (loadDetails)
            {
                LoadStatementPreferences(evolutionSupplier, supplierModel);
                LoadDocumentPreferences(evolutionSupplier, supplierModel);

                // TaxCode and EvoTaxCode, like Category and CategoryEvo, start out equal.
                // SaveSupplier writes back TaxCode and AccountingInfo.Category, not the Evo
                // copies.
                supplierModel.AccountingInfo.TaxCode = evolutionSupplier.DefaultTaxRateID;
                supplierModel.AccountingInfo.EvoTaxCode = evolutionSupplier.DefaultTaxRateID;
                supplierModel.AccountingInfo.Category = evolutionSupplier.GroupID;
                supplierModel.AccountingInfo.CategoryEvo = evolutionSupplier.GroupID;
                supplierModel.AccountingInfo.Blocked = evolutionSupplier.IsOnHold;
                supplierModel.AccountingInfo.CurrencyCode = evolutionSupplier.CurrencyID;
                supplierModel.AccountingInfo.TaxExempt = evolutionSupplier.DefaultTaxRate != null;
                // Math.Round with no rounding mode sends halves to the even neighbour: 2500.5
                // becomes 2500 and 2501.5 becomes 2502.
                supplierModel.AccountingInfo.CreditLimit = (int)Math.Round(evolutionSupplier.CreditLimit, 0);
                // The passport, iAgeingTermID and the source-document flags are read from
                // RawFieldData. SaveNonSDKValues writes the same columns back with SQL.
                supplierModel.AccountingInfo.Passport = evolutionSupplier.RawFieldData["cPassportNumber"].ToString();
                supplierModel.AccountingInfo.Contact = evolutionSupplier.ContactPerson;
                supplierModel.AccountingInfo.CurrentBalance = evolutionSupplier.AccountBalance;
                // A BalanceBroughtForward of 0 means open item. SaveSupplier writes 0 for OpenItem
                // true and 1 otherwise.
                supplierModel.AccountingInfo.OpenItem = evolutionSupplier.BalanceBroughtForward == 0;

                // Without settlement terms on the supplier, SettlementTerms keeps its default.
                if (evolutionSupplier.DefaultSettlementTerms != null)
                    supplierModel.AccountingInfo.SettlementTerms = evolutionSupplier.DefaultSettlementTerms.ID;

                // Runs last because it replaces the default PaymentTerms with the supplier's own
                // term ID and derives the period from that term.
                LoadPaymentTermPeriod(evolutionSupplier, supplierModel);
            }

            return supplierModel;
        }

        /// <summary>
        /// Builds a model from a Vendor row returned by SELECT *, reading columns by name. Unlike
        /// GetInstance it never fills the accounting block from the row: with loadDetails,
        /// AccountingInfo holds only the defaults set by NewSupplierModel.
        /// </summary>
        private SupplierModel GetInstanceFromDataRow(DataRow dataRow, ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            SupplierModel supplierModel = NewSupplierModel(zalvoviaDataSet, loadDetails);

            supplierModel.Category = TryParseHelper.TryParseInt(dataRow["iClassID"]);
            supplierModel.Code = TryParseHelper.TryParseString(dataRow["Account"]);
            supplierModel.Description = TryParseHelper.TryParseString(dataRow["Name"]);
            supplierModel.Telephone = TryParseHelper.TryParseString(dataRow["Telephone"]);
            supplierModel.Cellphone = TryParseHelper.TryParseString(dataRow["Fax1"]);
            supplierModel.Fax = TryParseHelper.TryParseString(dataRow["Fax2"]);
            supplierModel.Email = TryParseHelper.TryParseString(dataRow["Email"]);

            LoadPostalAddressFromDataRow(dataRow, supplierModel);
            LoadDeliveryAddressFromDataRow(dataRow, supplierModel);
            LoadUDFValuesFromDataRow(dataRow, supplierModel);

            return supplierModel;
        }

        /// <summary>
        /// Appends the five postal lines, then pads with empty strings so at least five entries
        /// exist even when the supplier has no postal address. SetPostalAddress reads indexes 0 to
        /// 4.
        /// </summary>
        private void LoadPostalAddress(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            if (evolutionSupplier.PostalAddress != null)
            {
                supplierModel.Address.Add(evolutionSupplier.PostalAddress.Line1);
                supplierModel.Address.Add(evolutionSupplier.PostalAddress.Line2);
                supplierModel.Address.Add(evolutionSupplier.PostalAddress.Line3);
                supplierModel.Address.Add(evolutionSupplier.PostalAddress.Line4);
                supplierModel.Address.Add(evolutionSupplier.PostalAddress.Line5);
            }

            while (supplierModel.Address.Count < 5)
                supplierModel.Address.Add("");
        }

        /// <summary>
        /// Replaces the list outright with the five Post columns, so it always has five entries.
        /// </summary>
        private void LoadPostalAddressFromDataRow(DataRow dataRow, SupplierModel supplierModel)
        {
            supplierModel.Address = new List<string>
            {
                TryParseHelper.TryParseString(dataRow["Post1"]),
                TryParseHelper.TryParseString(dataRow["Post2"]),
                TryParseHelper.TryParseString(dataRow["Post3"]),
                TryParseHelper.TryParseString(dataRow["Post4"]),
                TryParseHelper.TryParseString(dataRow["Post5"])
            };
        }

        /// <summary>
        /// Same padding rule for the physical address, which SetDeliveryAddress reads back by index
        /// 0 to 4.
        /// </summary>
        private void LoadDeliveryAddress(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            if (evolutionSupplier.PhysicalAddress != null)
            {
                supplierModel.DeliveryAddress.Add(evolutionSupplier.PhysicalAddress.Line1);
                supplierModel.DeliveryAddress.Add(evolutionSupplier.PhysicalAddress.Line2);
                supplierModel.DeliveryAddress.Add(evolutionSupplier.PhysicalAddress.Line3);
                supplierModel.DeliveryAddress.Add(evolutionSupplier.PhysicalAddress.Line4);
                supplierModel.DeliveryAddress.Add(evolutionSupplier.PhysicalAddress.Line5);
            }

            while (supplierModel.DeliveryAddress.Count < 5)
                supplierModel.DeliveryAddress.Add("");
        }

        /// <summary>
        /// Physical1 to Physical5 form the delivery list, always five entries.
        /// </summary>
        private void LoadDeliveryAddressFromDataRow(DataRow dataRow, SupplierModel supplierModel)
        {
            supplierModel.DeliveryAddress = new List<string>
            {
                TryParseHelper.TryParseString(dataRow["Physical1"]),
                TryParseHelper.TryParseString(dataRow["Physical2"]),
                TryParseHelper.TryParseString(dataRow["Physical3"]),
                TryParseHelper.TryParseString(dataRow["Physical4"]),
                TryParseHelper.TryParseString(dataRow["Physical5"])
            };
        }

        /// <summary>
        /// Loops over slots 1 to 5 and adds one entry per slot: the field value as text, or "" when
        /// the slot has no name or the supplier's value is null. One entry per slot is what lets
        /// SetUDFValues index UserFields by slot position.
        /// </summary>
        private void LoadUDFValues(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            for (int i = 1; i <= 5; i++)
            {
                if (UDFFieldNames[i - 1].Length > 0)
                {
                    if (evolutionSupplier.UserFields[UDFFieldNames[i - 1]] != null)
                        supplierModel.UserFields.Add(evolutionSupplier.UserFields[UDFFieldNames[i - 1]].ToString());
                    else
                        supplierModel.UserFields.Add("");
                }
                else
                    supplierModel.UserFields.Add("");
            }
        }

        /// <summary>
        /// Reads each named UDF as a column of the Vendor row. Only named slots add an entry, so
        /// with names in slots 0 and 2 the list has two entries, whereas LoadUDFValues always
        /// produces five.
        /// </summary>
        private void LoadUDFValuesFromDataRow(DataRow dataRow, SupplierModel supplierModel)
        {
            supplierModel.UserFields = new List<string>();

            foreach (string fieldName in UDFFieldNames)
            {
                if (fieldName.Length > 0)
                {
                    supplierModel.UserFields.Add(TryParseHelper.TryParseString(dataRow[fieldName]));
                }
            }
        }

        /// <summary>
        /// Replaces PaymentTerms with the supplier's iAgeingTermID, then reads that term's
        /// description option and six interval day counts. AccountTerms picks which interval
        /// becomes PaymentTermPeriod: 0 gives "0", and 1–6 give the matching iIntervalNDays.
        /// Example: AccountTerms 2 on a term with iInterval2Days 60 yields "60". If the lookup
        /// fails, or AccountTerms is outside 0–6, MonthOrDay and PaymentTermPeriod keep their
        /// earlier values.
        /// </summary>
        private void LoadPaymentTermPeriod(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            // Convert.ToInt32 on the text throws if the raw value is not numeric. That exception
            // ends GetInstance and reaches the caller's catch.
            supplierModel.AccountingInfo.PaymentTerms = Convert.ToInt32(evolutionSupplier.RawFieldData["iAgeingTermID"].ToString());

            string query
                = "SELECT " +
                        "T.iTermDescOption, " +
                        "T.iInterval1Days, " +
                        "T.iInterval2Days, " +
                        "T.iInterval3Days, " +
                        "T.iInterval4Days, " +
                        "T.iInterval5Days, " +
                        "T.iInterval6Days " +
                "FROM " +
                "    _etblTerms T " +
                "WHERE " +
                "    T.iTermID = @paymentTermID";

            List<Parameter> parameters = new List<Parameter>();

            Parameter parameter = new Parameter("paymentTermID", supplierModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);

            ResponseStatus response;
            DataTable dataTable = GetRows(query, parameters, out response);

            if (response.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                supplierModel.AccountingInfo.MonthOrDay = TryParseHelper.TryParseInt(dataTable.Rows[0]["iTermDescOption"]) != 0;

                switch (evolutionSupplier.AccountTerms)
                {
                    case 0:
                        supplierModel.AccountingInfo.PaymentTermPeriod = "0";
                        break;
                    case 1:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval1Days"]);
                        break;
                    case 2:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval2Days"]);
                        break;
                    case 3:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval3Days"]);
                        break;
                    case 4:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval4Days"]);
                        break;
                    case 5:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval5Days"]);
                        break;
                    case 6:
                        supplierModel.AccountingInfo.PaymentTermPeriod = TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval6Days"]);
                        break;
                }
            }
        }

        /// <summary>
        /// Encodes the two remittance flags as one number: print and email 3, print only 1, email
        /// only 2, neither 4. SetStatementPreferences decodes 1–3 and treats 4 like any other
        /// value, clearing both flags.
        /// </summary>
        private void LoadStatementPreferences(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            if (evolutionSupplier.PrintRemittance)
            {
                if (evolutionSupplier.EmailRemittance)
                    supplierModel.AccountingInfo.StatPrintOrEmail = 3;
                else
                    supplierModel.AccountingInfo.StatPrintOrEmail = 1;
            }
            else
            {
                if (evolutionSupplier.EmailRemittance)
                    supplierModel.AccountingInfo.StatPrintOrEmail = 2;
                else
                    supplierModel.AccountingInfo.StatPrintOrEmail = 4;
            }
        }

        /// <summary>
        /// Uses the same encoding for source documents, taken from the raw bSourceDoc columns,
        /// except that neither is 0 rather than 4. SaveNonSDKValues decodes 1–3 and clears both
        /// flags for any other value.
        /// </summary>
        private void LoadDocumentPreferences(Supplier evolutionSupplier, SupplierModel supplierModel)
        {
            if (Convert.ToBoolean(evolutionSupplier.RawFieldData["bSourceDocPrint"]))
            {
                if (Convert.ToBoolean(evolutionSupplier.RawFieldData["bSourceDocEmail"]))
                    supplierModel.AccountingInfo.DocPrintOrEmail = 3;
                else
                    supplierModel.AccountingInfo.DocPrintOrEmail = 1;
            }
            else
            {
                if (Convert.ToBoolean(evolutionSupplier.RawFieldData["bSourceDocEmail"]))
                    supplierModel.AccountingInfo.DocPrintOrEmail = 2;
                else
                    supplierModel.AccountingInfo.DocPrintOrEmail = 0;
            }
        }

        /// <summary>
        /// Runs one query for all matching Vendor rows and applies paging and category filtering in
        /// code. Rows come back ordered by Account. The loop stops once pageSize models are kept,
        /// drops the row equal to lastValue and drops rows that fail the category filter.
        /// </summary>
        private List<SupplierModel> GetSupplierList(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, bool loadLinkedObjects, int pageSize = -1, string filterValue = "", int filterType = -1, string lastValue = "", List<string> categoryFilters = null)
        {
            List<SupplierCategoryService> supplierCategoryServices = null;

            List<SupplierModel> supplierList = new List<SupplierModel>();
            List<Parameter> parameters = new List<Parameter>();
            SupplierModel supplierModel;
            bool whereClause = false;
            bool valid = false;
            int i = 0;

            string query ="SELECT * FROM Vendor";

            // Category service rows are fetched only for the client served by
            // SupplierTableProperty. For other clients the list stays null, and
            // ValidZalvoviaSupplierCategory then accepts a supplier only when the filters contain
            // "0".
            if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.FamilySearch)
            {
                SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                supplierCategoryServices = supplierTableProperty.GetSupplierCategoriesServices("");
                supplierTableProperty.CloseConnection();
            }

            // Paging only applies when both a page size and a last value are given. With a
            // filterType other than 0 or 1 (no filter), the page only starts from the last value.
            if (pageSize > 0 && lastValue.Length > 0)
            {
                // Account >= @lastValue includes the last row of the previous page; the loop below
                // removes it by comparing codes.
                switch (filterType)
                {
                    case 0:
                        query += " WHERE Account >= @lastValue";
                        parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        if (filterValue.Length > 0)
                        {
                            // The account filter is a prefix match: "AB" matches both "AB001" and
                            // "ABC".
                            query += " AND Account LIKE @filterValue + '%'";
                            parameters.Add(new Parameter("filterValue", filterValue, SqlDbType.VarChar));
                        }
                        break;
                    case 1:
                        if (filterValue.Length > 0)
                        {
                            // Ampersands and slashes are removed from both the name and the
                            // filter, so the filter "A&B" becomes "AB" and matches the name "A/B
                            // Supplies", which compares as "AB Supplies".
                            query += " WHERE REPLACE(REPLACE(Name, '&', ''), '/', '') LIKE '%' + @filterValue + '%' AND Account >= @lastValue";
                            parameters.Add(new Parameter("filterValue", filterValue.Replace("&", "").Replace("/", ""), SqlDbType.VarChar));
                        }
                        else
                            query += " WHERE Account >= @lastValue";
                        parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        break;
                    default:
                        query += " WHERE Account >= @lastValue";
                        parameters.Add(new Parameter("lastValue", lastValue, SqlDbType.VarChar));
                        break;
                }

                whereClause = true;
            }
            else
            {
                if (filterValue.Length > 0)
                {
                    switch (filterType)
                    {
                        case 0:
                            query += " WHERE Account LIKE @filterValue + '%'";
                            parameters.Add(new Parameter("filterValue", filterValue, SqlDbType.VarChar));
                            break;
                        case 1:
                            query += " WHERE REPLACE(REPLACE(Name, '&', ''), '/', '') LIKE '%' + @filterValue + '%'";
                            parameters.Add(new Parameter("filterValue", filterValue.Replace("&", "").Replace("/", ""), SqlDbType.VarChar));
                            break;
                    }

                    whereClause = true;
                }
            }

            // Always ends with WHERE or AND so the branch condition can be appended as the only
            // condition or the last one.
            if (!whereClause)
                query += " WHERE";
            else
                query += " AND";

            // Suppliers with no branch or with branch 0 are always included; with EvoBranchID 3,
            // rows for branch 3 are included too. branchIDOne is always 0, and branchIDTwo is
            // added only when the query references it.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " (Vendor_iBranchID IS NULL OR Vendor_iBranchID = @branchIDOne OR Vendor_iBranchID = @branchIDTwo)";
            }
            else
            {
                query += " (Vendor_iBranchID IS NULL OR Vendor_iBranchID = @branchIDOne)";
            }

            query += " ORDER BY Account";


            Parameter parameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(parameter);

            if (EvolutionSettings.EvoBranchID != 0)
            {                
                parameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);
            }

            ResponseStatus response;
            DataTable dataTable = GetRows(query, parameters, out response);

            // A null or empty table leaves the list empty, which GetAllSuppliers turns into the
            // no-suppliers error.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The check runs before the row is used, so the loop stops after pageSize kept
                    // models. Rows dropped by the lastValue or category checks do not count toward
                    // the page.
                    if (pageSize > 0 && supplierList.Count == pageSize)
                    {
                        break;
                    }

                    valid = true;
                    supplierModel = GetInstanceFromDataRow(dataRow, zalvoviaDataSet, loadDetails);

                    // Compares trimmed, lower-cased codes, so a stored "ABC002 " matches the
                    // upper-cased "ABC002" passed by GetAllSuppliers. This removes the previous
                    // page's last row, which the >= condition kept.
                    if (lastValue.Length > 0)
                        valid = (supplierModel.Code.Trim().ToLower() != lastValue.Trim().ToLower());

                    if (valid && categoryFilters != null && categoryFilters.Count > 0)
                    {
                        // Passes the code already trimmed and lower-cased, which is the form
                        // ValidZalvoviaSupplierCategory compares against SuppCode.
                        valid = ValidZalvoviaSupplierCategory(supplierModel.Code.Trim().ToLower(), categoryFilters, supplierCategoryServices);
                    }

                    if (valid)
                        supplierList.Add(supplierModel);

                    // _lastPage becomes true only when the final table row is processed. Example:
                    // with pageSize 3 and 5 rows, the loop breaks at the fourth row with three
                    // kept, so _lastPage stays false. With only 3 rows, all are processed and it
                    // becomes true.
                    i++;
                    _lastPage = false;
                    if (i == dataTable.Rows.Count)
                    {
                        _lastPage = true;
                    }
                }
            }

            return supplierList;
        }

        /// <summary>
        /// Requires at least five Address entries. Both load paths guarantee that; a model built
        /// with fewer throws ArgumentOutOfRangeException here.
        /// </summary>
        private void SetPostalAddress(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            Address postalAddress = new Address()
            {
                Line1 = supplierModel.Address[0],
                Line2 = supplierModel.Address[1],
                Line3 = supplierModel.Address[2],
                Line4 = supplierModel.Address[3],
                Line5 = supplierModel.Address[4]
            };

            evolutionSupplier.PostalAddress = postalAddress;
        }

        /// <summary>
        /// Same five-entry requirement, here for DeliveryAddress.
        /// </summary>
        private void SetDeliveryAddress(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            Address deliveryAddress = new Address()
            {
                Line1 = supplierModel.DeliveryAddress[0],
                Line2 = supplierModel.DeliveryAddress[1],
                Line3 = supplierModel.DeliveryAddress[2],
                Line4 = supplierModel.DeliveryAddress[3],
                Line5 = supplierModel.DeliveryAddress[4]
            };

            evolutionSupplier.PhysicalAddress = deliveryAddress;
        }

        /// <summary>
        /// Writes UserFields[i] to the field named in slot i, skipping unnamed slots but still
        /// advancing i, so UserFields must hold one entry per slot, as LoadUDFValues produces.
        /// Example: names "Region", "", "Rep" send UserFields[0] to Region and UserFields[2] to
        /// Rep.
        /// </summary>
        private void SetUDFValues(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            int i = 0;

            foreach (string udfName in UDFFieldNames)
            {
                if (udfName.Length > 0)
                    evolutionSupplier.UserFields[udfName] = supplierModel.UserFields[i];

                i++;
            }
        }

        /// <summary>
        /// A value of 0 means no change: the supplier keeps its current settlement terms. If the
        /// SettlementTerms constructor throws for the given ID, the message goes to the console and
        /// the existing terms also stay.
        /// </summary>
        private void SetSettlementTerm(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            SettlementTerms settlementTerms = null;

            if (supplierModel.AccountingInfo.SettlementTerms != 0)
            {
                try
                {
                    settlementTerms = new SettlementTerms(supplierModel.AccountingInfo.SettlementTerms);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }

            if (settlementTerms != null)
                evolutionSupplier.DefaultSettlementTerms = settlementTerms;
        }

        /// <summary>
        /// Reverses LoadPaymentTermPeriod: finds which interval of the chosen term has
        /// PaymentTermPeriod as its day count and stores that position in AccountTerms. Checks run
        /// in order 1 to 6 and the first match wins; no match gives 0. Example: intervals 30, 60
        /// and 90 with period "60" give AccountTerms 2. When the term row isn't found, AccountTerms
        /// keeps its loaded value.
        /// </summary>
        private void SetPaymentTerm(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            string query 
                = "SELECT " +
                        "T.iInterval1Days, " +
                        "T.iInterval2Days, " +
                        "T.iInterval3Days, " +
                        "T.iInterval4Days, " +
                        "T.iInterval5Days, " +
                        "T.iInterval6Days " +
                    "FROM " +
                    "    _etblTerms T " +
                    "WHERE " +
                    "    T.iTermID = @paymentTerms";

            List<Parameter> parameters = new List<Parameter>();

            Parameter parameter = new Parameter("paymentTerms", supplierModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);

            ResponseStatus response;
            DataTable dataTable = GetRows(query, parameters, out response);

            if (response.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                // "0" is checked before any interval, so it gives 0 even when an interval's day
                // count is also 0.
                if (supplierModel.AccountingInfo.PaymentTermPeriod == "0")
                {
                    evolutionSupplier.AccountTerms = 0;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval1Days"]))
                {
                    evolutionSupplier.AccountTerms = 1;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval2Days"]))
                {
                    evolutionSupplier.AccountTerms = 2;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval3Days"]))
                {
                    evolutionSupplier.AccountTerms = 3;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval4Days"]))
                {
                    evolutionSupplier.AccountTerms = 4;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval5Days"]))
                {
                    evolutionSupplier.AccountTerms = 5;
                    return;
                }

                if (supplierModel.AccountingInfo.PaymentTermPeriod == TryParseHelper.TryParseString(dataTable.Rows[0]["iInterval6Days"]))
                {
                    evolutionSupplier.AccountTerms = 6;
                    return;
                }

                evolutionSupplier.AccountTerms = 0;
            }
        }

        /// <summary>
        /// Both flags are cleared first, so any value other than 1–3, including the 4 that
        /// LoadStatementPreferences produces, leaves remittance neither printed nor emailed.
        /// </summary>
        private void SetStatementPreferences(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            evolutionSupplier.EmailRemittance = false;
            evolutionSupplier.PrintRemittance = false;

            switch (supplierModel.AccountingInfo.StatPrintOrEmail)
            {
                case 1:
                    evolutionSupplier.PrintRemittance = true;
                    break;
                case 2:
                    evolutionSupplier.EmailRemittance = true;
                    break;
                case 3:
                    evolutionSupplier.PrintRemittance = true;
                    evolutionSupplier.EmailRemittance = true;
                    break;
            }
        }

        /// <summary>
        /// Writes the Vendor columns that load reads through RawFieldData (ageing term, passport
        /// and source-document flags) with a direct UPDATE keyed on DCLink = evolutionSupplier.ID.
        /// SaveSupplier calls it only after Save() returns, so a failed SDK save skips it.
        /// DocPrintOrEmail decodes as 1 print, 2 email, 3 both, and any other value neither.
        /// </summary>
        private void SaveNonSDKValues(SupplierModel supplierModel, Supplier evolutionSupplier)
        {
            bool docPrint = false;
            bool docEmail = false;

            switch (supplierModel.AccountingInfo.DocPrintOrEmail)
            {
                case 1:
                    docPrint = true;
                    break;
                case 2:
                    docEmail = true;
                    break;
                case 3:
                    docPrint = true;
                    docEmail = true;
                    break;
            }

            string query
                = "UPDATE Vendor " +
                    "SET " +
                    "    iAgeingTermID = @paymentTerm, " +
                    "    cPassportNumber = @passport, " +
                    "    bSourceDocPrint = @docPrint, " +
                    "    bSourceDocEmail = @docEmail " +
                    "WHERE DCLink = @suppID";

            List<Parameter> parameters = new List<Parameter>();

            Parameter parameter = new Parameter("paymentTerm", supplierModel.AccountingInfo.PaymentTerms, SqlDbType.Int);
            parameters.Add(parameter);

            parameter = new Parameter("passport", supplierModel.AccountingInfo.Passport, SqlDbType.VarChar);
            parameters.Add(parameter);

            parameter = new Parameter("docPrint", docPrint, SqlDbType.Bit);
            parameters.Add(parameter);

            parameter = new Parameter("docEmail", docEmail, SqlDbType.Bit);
            parameters.Add(parameter);

            parameter = new Parameter("suppID", evolutionSupplier.ID, SqlDbType.Int);
            parameters.Add(parameter);

            ModifyRows(query, parameters);
        }

        /// <summary>
        /// Loads all Evolution supplier categories into the list. On failure the list is set to
        /// empty rather than left null, and SetSupplierCategoryInstances then leaves every
        /// CategoryInstance untouched.
        /// </summary>
        private void LoadSupplierCategories(SupplierModels supplierModels)
        {
            EvolutionSupplierCategoryTable evolutionSupplierCategoryTable = new EvolutionSupplierCategoryTable(EvolutionSettings, EvolutionDBManager)
            {
                KeepConnectionOpen = true
            };

            SupplierCategoryModels supplierCategoryModels = evolutionSupplierCategoryTable.GetAllSupplierCategories();

            if (supplierCategoryModels.Response.RequestSuccessful)
            {
                supplierModels.SupplierCategoryModelList = supplierCategoryModels.SupplierCategoryModelList;
            }
            else
            {
                supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();
            }
        }

        /// <summary>
        /// Copies the Zalvovia categories into a newly assigned list, so anything the list held
        /// before is dropped.
        /// </summary>
        private void LoadZalvoviaSupplierCategories(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            SupplierCategoryTable supplierCategoryTable = new SupplierCategoryTable(zalvoviaDataSet);
            SupplierCategoryModels supplierCategoryModels = supplierCategoryTable.GetAllZalvoviaSupplierCategories();
            supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();

            foreach (SupplierCategoryModel supplierCategoryModel in supplierCategoryModels.SupplierCategoryModelList)
            {
                supplierModels.SupplierCategoryModelList.Add(supplierCategoryModel);
            }
        }

        /// <summary>
        /// Looks up the model's Category ID. On success the category's own Response is cleared
        /// before it is attached; on failure CategoryInstance keeps its earlier value.
        /// </summary>
        private void LoadSingleSupplierCategory(SupplierModel supplierModel)
        {
            EvolutionSupplierCategoryTable evolutionSupplierCategoryTable = new EvolutionSupplierCategoryTable(EvolutionSettings, EvolutionDBManager);

            SupplierCategoryModel supplierCategoryModel = evolutionSupplierCategoryTable.GetSupplierCategoryByID(supplierModel.Category);
            
            if (supplierCategoryModel.Response.RequestSuccessful)
            {
                supplierCategoryModel.Response = null;
                supplierModel.CategoryInstance = supplierCategoryModel;
            }
        }

        /// <summary>
        /// Loads details for the whole list through the table class that matches the client ID,
        /// then closes that class's connection. Other clients, or UsesZalvovia false, load nothing.
        /// </summary>
        private void LoadSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.FamilySearch:
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                        supplierTableProperty.LoadAllSupplierDetails(supplierModels);
                        supplierTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.FamilyTax:
                        SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                        supplierTableRelations.LoadAllSupplierDetails(supplierModels);
                        supplierTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// Single-supplier counterpart of LoadSupplierDetails, with the same client dispatch and
        /// closing of the connection.
        /// </summary>
        private void LoadSingleSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModel supplierModel)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.FamilySearch:
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                        supplierTableProperty.LoadSingleSupplierDetails(supplierModel);
                        supplierTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.FamilyTax:
                        SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                        supplierTableRelations.LoadSingleSupplierDetails(supplierModel);
                        supplierTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// GetAllSuppliers calls this for clients other than the one served by
        /// SupplierTableProperty. One client value gets category instances matched from the list
        /// already loaded. The client served by SupplierTableRelations gets person status
        /// descriptions, status values and linked object instances on one connection. Any other
        /// client gets nothing.
        /// </summary>
        private void LoadLinkedObjects(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case EnumZalvoviaClient.FamilyChurch:
                    SetSupplierCategoryInstances(supplierModels);
                    break;
                case EnumZalvoviaClient.FamilyTax:
                    SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                    supplierTableRelations.LoadPersonStatusDescriptions(supplierModels);
                    supplierTableRelations.LoadPersonStatusValues(supplierModels);
                    supplierTableRelations.LoadLinkedObjectInstances(supplierModels);
                    supplierTableRelations.CloseConnection();
                    break;
            }
        }

        /// <summary>
        /// Matches each supplier's numeric Category against the category Code parsed as an int.
        /// List.Find returns null when nothing matches, so an unmatched supplier gets a null
        /// CategoryInstance. Nothing happens if the category list is missing or empty.
        /// </summary>
        private void SetSupplierCategoryInstances(SupplierModels supplierModels)
        {
            if (supplierModels.SupplierCategoryModelList != null && supplierModels.SupplierCategoryModelList.Count > 0 &&
                supplierModels.SupplierModelList != null)
            {
                foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                {
                    supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList.Find(c =>
                        TryParseHelper.TryParseInt(c.Code) == supplierModel.Category);
                }
            }
        }

        /// <summary>
        /// Resolves each supplier's category through its service rows: with several rows the last
        /// row's CategoryCode wins, and with none the code stays "0". Example: rows with codes "A"
        /// then "B" give "B". The code is then matched to a category Code, ignoring case and
        /// surrounding spaces; no match gives null.
        /// </summary>
        private void SetZalvoviaSupplierCategoryInstances(SupplierModels supplierModels, List<SupplierCategoryService> supplierCategoryServices)
        {
            if (supplierModels.SupplierCategoryModelList != null && supplierModels.SupplierCategoryModelList.Count > 0 &&
                supplierModels.SupplierModelList != null)
            {
                foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                {
                    string categoryCode = "0";

                    List<SupplierCategoryService> suppCatServ = supplierCategoryServices.Where(c => c.SuppCode.Trim().ToLower() == supplierModel.Code.Trim().ToLower()).ToList();

                    if (suppCatServ.Count > 0)
                    {
                        foreach (SupplierCategoryService currentSuppCategoryService in suppCatServ)
                        {
                            categoryCode = currentSuppCategoryService.CategoryCode;
                        }
                    }

                    supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList.Find(c =>
                        c.Code.Trim().ToLower() == categoryCode.Trim().ToLower());
                }
            }
        }

        /// <summary>
        /// Makes sure the client's details object exists (SetDetailsInstance) before saving it
        /// under code, so a model loaded without details saves an empty details object rather than
        /// null. Other clients save nothing.
        /// </summary>
        private void SaveZalvoviaSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModel supplierModel, string code)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.FamilySearch:
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                        SetDetailsInstance(zalvoviaDataSet, supplierModel);
                        supplierTableProperty.SaveSupplierDetails(code, supplierModel.SupplierDetailsPropertyInstance);
                        supplierTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.FamilyTax:
                        SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                        SetDetailsInstance(zalvoviaDataSet, supplierModel);
                        supplierTableRelations.SaveSupplierDetails(code, supplierModel.SupplierDetailsRelationsInstance);
                        supplierTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// Decides whether a supplier passes the category filter. If the supplier has service rows,
        /// it passes when any row's CategoryCode equals a filter, ignoring case and surrounding
        /// spaces. With no rows, or no service list at all, it passes only if the filters contain
        /// exactly "0". Example: filters "Cat1" and "0" accept both a supplier with no rows and one
        /// with a row " CAT1". supplierCode must already be trimmed and lower-cased.
        /// </summary>
        private bool ValidZalvoviaSupplierCategory(string supplierCode, List<string> categoryFilters = null, List<SupplierCategoryService> supplierCategoryServices = null)
        {
            bool isValid = false;

            if (supplierCategoryServices != null)
            {
                List<SupplierCategoryService> suppCatServ = supplierCategoryServices.Where(c => c.SuppCode.Trim().ToLower() == supplierCode).ToList();

                if (suppCatServ.Count > 0)
                {
                    foreach (SupplierCategoryService currentSuppCategoryService in suppCatServ)
                    {
                        if (categoryFilters.Where(c => c.Trim().ToLower() == currentSuppCategoryService.CategoryCode.Trim().ToLower()).Count() > 0)
                        {
                            isValid = true;
                            break;
                        }
                    }
                }
                else if (categoryFilters.Contains("0"))
                {
                    isValid = true;
                }
            }
            else if (categoryFilters.Contains("0"))
            {
                isValid = true;
            }

            return isValid;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Entry point for supplier lists: it normalises the filter and paging inputs, fetches the
        /// page through GetSupplierList, then adds details and category instances if asked.
        /// Example: pageSize 50, filterType 0, filterValue "ab" and lastValue "ab049" query Account
        /// &gt;= "AB049" with prefix "AB" and return up to 50 codes after AB049. RequestSuccessful
        /// is true only when no error text was recorded, so an empty result counts as a failure.
        /// </summary>
        public SupplierModels GetAllSuppliers(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, bool loadLinkedObjects, int pageSize = -1, string filterValue = "", int filterType = -1, string lastValue = "", List<string> categoryFilters = null)
        {
            List<SupplierCategoryService> supplierCategoryServices = null;

            SupplierModels supplierModels = new SupplierModels();
            ResponseStatus response = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    // Fetched here as well because SetZalvoviaSupplierCategoryInstances needs the
                    // list after the page is built; GetSupplierList fetches its own copy for
                    // filtering.
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.FamilySearch)
                    {
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                        supplierCategoryServices = supplierTableProperty.GetSupplierCategoriesServices("");
                        supplierTableProperty.CloseConnection();
                    }

                    // "none" and a negative filterType both mean no filter. Otherwise the value is
                    // upper-cased and trimmed.
                    if (filterValue == "none" || filterType < 0)
                        filterValue = "";
                    else
                        filterValue = filterValue.ToUpper().Trim();
                    
                    // Paging needs pageSize > 0; without it lastValue is dropped and the query
                    // starts from the first account. The upper-cased value is what GetSupplierList
                    // compares codes against.
                    if (lastValue == "none" || pageSize <= 0)
                        lastValue = "";
                    else
                        lastValue = lastValue.ToUpper().Trim();

                    supplierModels.SupplierModelList = GetSupplierList(zalvoviaDataSet, loadDetails, loadLinkedObjects, pageSize, filterValue, filterType, lastValue, categoryFilters);

                    if (supplierModels.SupplierModelList != null)
                    {
                        if (supplierModels.SupplierModelList.Count > 0)
                        {
                            if (loadDetails)
                                LoadSupplierDetails(zalvoviaDataSet, supplierModels);

                            // ServerPageSize and LastPage are set only when rows were returned.
                            supplierModels.ServerPageSize = pageSize;
                            supplierModels.LastPage = _lastPage;
                        }
                        else
                        {
                            response.ResponseError = NO_SUPPLIERS_ERROR;
                        }
                    }
                    else
                    {
                        response.ResponseError = NO_SUPPLIERS_ERROR;
                    }

                    // Linked objects are loaded even when the list came back empty.
                    if (loadLinkedObjects)
                    {
                        if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.FamilySearch)
                        {
                            LoadZalvoviaSupplierCategories(zalvoviaDataSet, supplierModels);
                            SetZalvoviaSupplierCategoryInstances(supplierModels, supplierCategoryServices);
                        }
                        else
                        {
                            LoadSupplierCategories(supplierModels);
                            LoadLinkedObjects(zalvoviaDataSet, supplierModels);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The += keeps any earlier error text in front of the exception message.
                    response.ResponseError += "Error loading suppliers: " + exception.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success is defined solely by an empty error text.
            response.RequestSuccessful = response.ResponseError.Length == 0;
            supplierModels.Response = response;

            return supplierModels;
        }

        /// <summary>
        /// Loads one supplier by code through the SDK. The model is created before the try, so a
        /// failed load still returns a model carrying the defaults and the error in Response. The
        /// category instance always comes from the Evolution category table, whatever the client.
        /// </summary>
        public SupplierModel GetSupplierByCode(ZalvoviaDataSet zalvoviaDataSet, string code, bool loadDetails, bool loadLinkedObjects)
        {
            SupplierModel supplierModel = NewSupplierModel(zalvoviaDataSet, loadDetails);
            ResponseStatus response = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    // The Supplier(code) constructor runs inside the try, so an SDK failure while
                    // loading the code becomes the "Error loading supplier" message.
                    Supplier evolutionSupplier = new Supplier(code);
                    supplierModel = GetInstance(evolutionSupplier, zalvoviaDataSet, loadDetails);

                    if (loadDetails)
                        LoadSingleSupplierDetails(zalvoviaDataSet, supplierModel);

                    if (loadLinkedObjects)
                        LoadSingleSupplierCategory(supplierModel);
                }
                catch (Exception exception)
                {
                    response.ResponseError = "Error loading supplier: " + exception.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;
            supplierModel.Response = response;

            return supplierModel;
        }

        /// <summary>
        /// Creates or updates a supplier. A non-empty supplierModel.Code marks an existing
        /// supplier, which is loaded by the code argument; an empty one creates a new supplier with
        /// that code. The steps run in order: copy the model onto the SDK object, Save(), run the
        /// SQL update of the non-SDK columns, then save Zalvovia details. An exception stops the
        /// remaining steps and becomes the response error, and this method does not undo the
        /// earlier steps.
        /// </summary>
        public ResponseStatus SaveSupplier(SupplierModel supplierModel, string code, ZalvoviaDataSet zalvoviaDataSet)
        {
            Supplier evolutionSupplier = new Supplier();
            ResponseStatus response = new ResponseStatus();

            if (!EvolutionSDKConnected)
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            else if (supplierModel.Code.Length > 0)
            {
                try
                {
                    evolutionSupplier = new Supplier(code);
                }
                catch (Exception exception)
                {
                    response.ResponseError = "Error loading supplier: " + exception.Message;
                }
            }
            else
            {
                evolutionSupplier.Code = code;
            }

            // Gate for all writes: they are skipped when the SDK is not connected or when loading
            // the existing supplier failed.
            if (response.ResponseError.Length == 0)
            {
                // AccountingInfo must be set on the incoming model, as it is when the model was
                // loaded or built with details.
                evolutionSupplier.GroupID = supplierModel.AccountingInfo.Category;
                evolutionSupplier.Description = supplierModel.Description;
                evolutionSupplier.DefaultTaxRateID = supplierModel.AccountingInfo.TaxCode;
                evolutionSupplier.IsOnHold = supplierModel.AccountingInfo.Blocked;
                evolutionSupplier.CreditLimit = supplierModel.AccountingInfo.CreditLimit;
                evolutionSupplier.ContactPerson = supplierModel.AccountingInfo.Contact;
                evolutionSupplier.Telephone = supplierModel.Telephone;
                evolutionSupplier.Fax1 = supplierModel.Cellphone;
                evolutionSupplier.Fax2 = supplierModel.Fax;
                evolutionSupplier.EmailAddress = supplierModel.Email;

                // Currency is set only for new suppliers with a positive currency code, and those
                // always start with BalanceBroughtForward 0. Everything else takes it from
                // OpenItem: true gives 0, false gives 1.
                if (supplierModel.AccountingInfo.CurrencyCode > 0 && supplierModel.Code.Length == 0)
                {
                    evolutionSupplier.CurrencyID = supplierModel.AccountingInfo.CurrencyCode;
                    evolutionSupplier.BalanceBroughtForward = 0;
                }
                else
                {
                    if (supplierModel.AccountingInfo.OpenItem)
                        evolutionSupplier.BalanceBroughtForward = 0;
                    else
                        evolutionSupplier.BalanceBroughtForward = 1;
                }

                // These setters only change the SDK object before Save(). SetPaymentTerm queries
                // the term given by PaymentTerms, and SetUDFValues needs the UDFFieldNames loaded
                // by the constructor.
                SetPostalAddress(supplierModel, evolutionSupplier);
                SetDeliveryAddress(supplierModel, evolutionSupplier);
                SetUDFValues(supplierModel, evolutionSupplier);
                SetSettlementTerm(supplierModel, evolutionSupplier);
                SetPaymentTerm(supplierModel, evolutionSupplier);
                SetStatementPreferences(supplierModel, evolutionSupplier);

                try
                {
                    evolutionSupplier.Save();
                    // Runs only after Save() returns, so the DCLink update targets the saved
                    // record.
                    SaveNonSDKValues(supplierModel, evolutionSupplier);

                    if (zalvoviaDataSet.UsesZalvovia)
                    {
                        // Uses the code argument as the key rather than supplierModel.Code, which
                        // is empty for new suppliers.
                        SaveZalvoviaSupplierDetails(zalvoviaDataSet, supplierModel, code);
                    }
                }
                catch (Exception exception)
                {
                    response.ResponseError = "Error saving supplier: " + exception.Message;
                }
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            return response;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Five positional UDF names for the Vendor table, with "" for unused slots; null when the
        /// constructor ran without an SDK connection. Each name's position ties it to the same
        /// index in SupplierModel.UserFields on load and save.
        /// </summary>
        public List<string> UDFFieldNames { get; private set; }

        #endregion
    }
}
