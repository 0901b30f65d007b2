/*
 * Reads sales orders, customer credit notes, purchase orders and returns to supplier from the
 * Evolution company database, and writes them through the Evolution SDK. On the read side,
 * GetAllDocumentsForCode and GetDocumentByDocNumber resolve the account ID from a customer or
 * supplier code. They then build a parameterised query over InvNum with GetHeaderList, map each
 * row to a DocumentHeaderModel, and can load each document's lines from _btblInvoiceLines. On the
 * write side, UpdateDocument stores the incoming model and tax rates in the private fields,
 * validates the header and then the lines (which cache SDK objects in those fields), builds the
 * OrderDetail lines and then the order header, and saves and optionally processes it. Caught
 * failures come back as text in ResponseStatus.ResponseError, and RequestSuccessful is true only
 * when that text is empty.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace EvolutionDBContext.Classes
{
    /// <summary>
    /// Relies on EvolutionTable for GetRows, EvolutionSettings, EvolutionSDKConnected,
    /// EvolutionSDKConnectionError and EVOLUTION_SDK_CONNECTION_ERROR, none of which are declared
    /// in this class.
    /// </summary>
    public class EvolutionDocumentTable : EvolutionTable
    {
        /// <summary>
        /// Used only on the read path, to round the per-unit tax that GetLineInstanceFromDataRow
        /// derives. PrepareOrderLines does not round its tax totals.
        /// </summary>
        const int ROUNDING_DECIMAL_PLACES = 4;

        /// <summary>
        /// Filled by ValidateLineInventoryInfo with each accepted item. PrepareOrderLines then
        /// finds a line's item here by code, so lines must be validated before they are prepared.
        /// </summary>
        private List<InventoryItem> _lineInventoryItems;
        /// <summary>
        /// Comes either from the customer's default rep in ValidateHeaderCustomerInfo or from
        /// SalesManCode in ValidateHeaderSalesRepInfo. UpdateDocument clears it first so that a rep
        /// from an earlier call cannot stop the lookup.
        /// </summary>
        private SalesRepresentative _headerSalesRep;
        /// <summary>
        /// Filled by ValidateLineWarehouseInfo with each warehouse confirmed for its item.
        /// PrepareOrderLines matches a line's warehouse against it by code.
        /// </summary>
        private List<Warehouse> _lineWarehouses;
        /// <summary>
        /// Built by PrepareOrderLines. PrepareOrderHeader copies it into the header's Detail, so it
        /// has to be built before the header is prepared.
        /// </summary>
        private List<OrderDetail> _orderLines;
        /// <summary>
        /// Holds the model being written by UpdateDocument. Validation reads it and may also fill
        /// it: addresses, contact person and the sales rep code when these are empty.
        /// </summary>
        private DocumentHeaderModel _documentHeaderModel;
        /// <summary>
        /// The SDK document being written. SetOrderHeaderInstance picks its concrete type from
        /// DocumentType, and the rest of the preparation fills it.
        /// </summary>
        private OrderBase _orderHeader;
        /// <summary>
        /// Set from CostCode by ValidateHeaderProjectInfo. It stays null when no code is given or
        /// loading fails, and PrepareOrderHeader then leaves the header's project unset.
        /// </summary>
        private Project _headerProject;
        /// <summary>
        /// Set by ValidateHeaderCustomerInfo. For customer document types it becomes the header
        /// account and the source of default addresses.
        /// </summary>
        private Customer _customer;
        /// <summary>
        /// Set by ValidateHeaderSupplierInfo. For supplier document types it becomes the header
        /// account and the source of default addresses.
        /// </summary>
        private Supplier _supplier;
        /// <summary>
        /// Loaded at the start of each UpdateDocument call. ValidateLineTaxRateInfo checks line tax
        /// types against it, and PrepareOrderLines takes each line's percentage from it.
        /// </summary>
        private TaxRateModels _taxRateModels;

        /// <summary>
        /// Both constructors only pass their arguments to EvolutionTable. The working fields stay
        /// unset until UpdateDocument fills them.
        /// </summary>
        public EvolutionDocumentTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK) { }

        public EvolutionDocumentTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager) { }

        /// <summary>
        /// Maps the numeric InvNum.DocType to the model enum as 4, 1, 5 and 3 for sales order,
        /// credit note, purchase order and return to supplier. Any other code falls back to
        /// SalesOrder. GetEvolutionDocumentType is the reverse mapping.
        /// </summary>
        private EnumDocumentType GetDocumentType (int evolutionDocumentType)
        {
            EnumDocumentType documentType = EnumDocumentType.SalesOrder;

            switch (evolutionDocumentType)
            {
                case 4:
                    documentType = EnumDocumentType.SalesOrder;
                    break;
                case 1:
                    documentType = EnumDocumentType.CreditNote;
                    break;
                case 5:
                    documentType = EnumDocumentType.PurchaseOrder;
                    break;
                case 3:
                    documentType = EnumDocumentType.ReturnToSupplier;
                    break;
                default:
                    break;
            }

            return documentType;
        }

        /// <summary>
        /// Gives the display text for InvNum.DocState by casting it to the SDK DocumentState.
        /// Available is shown as "Unprocessed", and any state not listed gives an empty string.
        /// </summary>
        private string GetDocumentStatus (int evolutionDocumentState)
        {
            string strDocumentState = "";

            switch ((DocumentState)evolutionDocumentState)
            {
                case DocumentState.Available:
                    strDocumentState = "Unprocessed";
                    break;
                case DocumentState.Quote:
                    strDocumentState = "Quote";
                    break;
                case DocumentState.PartiallyProcessed:
                    strDocumentState = "Partially Processed";
                    break;
                case DocumentState.Archived:
                    strDocumentState = "Archived";
                    break;
                default:
                    break;
            }

            return strDocumentState;
        }

        /// <summary>
        /// The reverse of GetDocumentType, used to build the DocType filter in queries. An enum
        /// value not listed gives 0.
        /// </summary>
        private int GetEvolutionDocumentType (EnumDocumentType documentType)
        {
            int evolutionDocumentType = 0;

            switch (documentType)
            {
                case EnumDocumentType.SalesOrder:
                    evolutionDocumentType = 4;
                    break;
                case EnumDocumentType.CreditNote:
                    evolutionDocumentType = 1;
                    break;
                case EnumDocumentType.PurchaseOrder:
                    evolutionDocumentType = 5;
                    break;
                case EnumDocumentType.ReturnToSupplier:
                    evolutionDocumentType = 3;
                    break;
                default:
                    break;
            }

            return evolutionDocumentType;
        }

        /// <summary>
        /// Gives the longer type names used in list and lookup messages. For returns this reads
        /// "Return To Supplier", while GetHeaderDescription uses "Debit Note" for the saved
        /// document.
        /// </summary>
        private string GetDocumentTypeDescription (EnumDocumentType documentType)
        {
            string documentTypeDescription = "";

            switch (documentType)
            {
                case EnumDocumentType.SalesOrder:
                    documentTypeDescription = "Sales Order";
                    break;
                case EnumDocumentType.CreditNote:
                    documentTypeDescription = "Customer Credit Note";
                    break;
                case EnumDocumentType.PurchaseOrder:
                    documentTypeDescription = "Purchase Order";
                    break;
                case EnumDocumentType.ReturnToSupplier:
                    documentTypeDescription = "Return To Supplier";
                    break;
                default:
                    break;
            }

            return documentTypeDescription;
        }

        /// <summary>
        /// Expands a list filter into document types. The two "Any" filters each give two types,
        /// which makes GetHeaderList build an OR clause. A filter not listed gives an empty list.
        /// </summary>
        private List<EnumDocumentType> GetDocumentTypeList (EnumDocumentListTypeFilter documentTypeFilter)
        {
            List<EnumDocumentType> documentTypeList = new();

            switch (documentTypeFilter)
            {
                case EnumDocumentListTypeFilter.SalesOrder:
                    documentTypeList.Add(EnumDocumentType.SalesOrder);
                    break;
                case EnumDocumentListTypeFilter.CreditNote:
                    documentTypeList.Add(EnumDocumentType.CreditNote);
                    break;
                case EnumDocumentListTypeFilter.CustomerAny:
                    documentTypeList.Add(EnumDocumentType.SalesOrder);
                    documentTypeList.Add(EnumDocumentType.CreditNote);
                    break;
                case EnumDocumentListTypeFilter.PurchaseOrder:
                    documentTypeList.Add(EnumDocumentType.PurchaseOrder);
                    break;
                case EnumDocumentListTypeFilter.ReturnToSupplier:
                    documentTypeList.Add(EnumDocumentType.ReturnToSupplier);
                    break;
                case EnumDocumentListTypeFilter.SupplierAny:
                    documentTypeList.Add(EnumDocumentType.PurchaseOrder);
                    documentTypeList.Add(EnumDocumentType.ReturnToSupplier);
                    break;
                default:
                    break;
            }

            return documentTypeList;
        }

        /// <summary>
        /// Keeps the order of GetDocumentTypeList, and GetHeaderList uses that order to number its
        /// parameters. For example, SupplierAny becomes [5, 3].
        /// </summary>
        private List<int> GetEvolutionDocumentTypeList (EnumDocumentListTypeFilter documentTypeFilter)
        {
            List<EnumDocumentType> documentTypes = GetDocumentTypeList(documentTypeFilter);
            List<int> evolutionDocumentTypes = new();

            foreach (EnumDocumentType documentType in documentTypes)
            {
                evolutionDocumentTypes.Add(GetEvolutionDocumentType(documentType));
            }

            return evolutionDocumentTypes;
        }

        /// <summary>
        /// Builds the text reported when a list is empty or fails to load. Example for SalesOrder
        /// with code "C01": empty gives "No Sales Orders found for Code 'C01'", and error gives
        /// "Error loading Sales Orders for Code 'C01'".
        /// </summary>
        private string GetDocumentListMessage(EnumDocumentListTypeFilter documentTypeFilter, string code, bool error, bool empty)
        {
            string message = "";

            if (error)
            {
                message = "Error loading ";
            }
            else
            {
                if (empty)
                {
                    message = "No ";
                }
            }

            // The "Any" filters get a combined noun instead of a type description, for example "No
            // Customer Source Documents found for Code 'C01'".
            switch (documentTypeFilter)
            {
                case EnumDocumentListTypeFilter.SalesOrder:
                    message += GetDocumentTypeDescription(EnumDocumentType.SalesOrder);
                    break;
                case EnumDocumentListTypeFilter.CreditNote:
                    message += GetDocumentTypeDescription(EnumDocumentType.CreditNote);
                    break;
                case EnumDocumentListTypeFilter.CustomerAny:
                    message += "Customer Source Document";
                    break;
                case EnumDocumentListTypeFilter.PurchaseOrder:
                    message += GetDocumentTypeDescription(EnumDocumentType.PurchaseOrder);
                    break;
                case EnumDocumentListTypeFilter.ReturnToSupplier:
                    message += GetDocumentTypeDescription(EnumDocumentType.ReturnToSupplier);
                    break;
                case EnumDocumentListTypeFilter.SupplierAny:
                    message += "Supplier Source Document";
                    break;
                default:
                    break;
            }

            // The leading "s" of each suffix makes the type name plural. The error text leaves out
            // "found" so that the caller can append ": " and the exception message.
            if (error)
            {
                message += "s for Code '" + code + "'";
            }
            else
            {
                message += "s found for Code '" + code + "'";
            }

            return message;
        }

        /// <summary>
        /// Sales orders and credit notes are customer documents. Every other type is treated as a
        /// supplier document by the callers that branch on this.
        /// </summary>
        private bool IsCustomerDocumentType(EnumDocumentType documentType)
        {
            return (documentType == EnumDocumentType.SalesOrder || documentType == EnumDocumentType.CreditNote);
        }

        /// <summary>
        /// Chooses whether the list code is looked up as a Customer or as a Supplier in
        /// GetAllDocumentsForCode.
        /// </summary>
        private bool IsCustomerDocumentTypeFilter (EnumDocumentListTypeFilter documentTypeFilter)
        {
            return (documentTypeFilter == EnumDocumentListTypeFilter.SalesOrder || documentTypeFilter == EnumDocumentListTypeFilter.CreditNote ||
                    documentTypeFilter == EnumDocumentListTypeFilter.CustomerAny);
        }

        /// <summary>
        /// Sales and purchase orders are identified by InvNum.OrderNum, and the other types by
        /// InvNumber. This choice drives the document-number filter and the sort order in
        /// GetHeaderList, and it matches the number mapping in GetHeaderInstanceFromDataRow.
        /// </summary>
        private bool IsInvoiceDocumentTypeFilter (EnumDocumentListTypeFilter documentTypeFilter)
        {
            return (documentTypeFilter == EnumDocumentListTypeFilter.SalesOrder || documentTypeFilter == EnumDocumentListTypeFilter.PurchaseOrder);
        }

        /// <summary>
        /// True for the two filters that cover two document types. Their results are sorted by
        /// DocType first, so the types stay grouped.
        /// </summary>
        private bool IsAllDocumentTypeFilter(EnumDocumentListTypeFilter documentTypeFilter)
        {
            return (documentTypeFilter == EnumDocumentListTypeFilter.CustomerAny || documentTypeFilter == EnumDocumentListTypeFilter.SupplierAny);
        }

        /// <summary>
        /// Returns the InvNum header rows for one account and one filter. It matches either a
        /// single document number or an order-date range, and it is only called with an account ID
        /// already resolved from a code.
        /// </summary>
        private DataTable GetHeaderList (EnumDocumentListTypeFilter documentTypeFilter, int accountID, DateTime? dateStart = null, DateTime? dateEnd = null, string documentNumber = "")
        {
            List<Parameter> parameters = new();
            Parameter parameter;
            int intPredicate = 0;

            // The rep and project joins are LEFT JOINs, so documents without a rep or project
            // still come back, with null RepCode and ProjectCode values that TryParseHelper then
            // reads.
            string queryString = "SELECT INV.DocType, INV.DocState, INV.AutoIndex, INV.InvNumber, INV.OrderNum, INV.OrderDate, INV.Address1, " +
                                 "INV.Address2, INV.Address3, INV.Address4, INV.Address5, INV.PAddress1, INV.PAddress2, INV.PAddress3, INV.PAddress4, " +
                                 "INV.PAddress5, INV.Message1, INV.Message2, INV.Message3, INV.ExtOrderNum, INV.DocRepID, SR.Code As RepCode, SR.Name As RepDesc, " +
                                 "INV.ProjectID, P.ProjectCode, P.ProjectName, INV.InvTotIncl, INV.InvTotTax FROM ((InvNum INV LEFT JOIN SalesRep SR " +
                                 "ON INV.DocRepID = SR.idSalesRep) LEFT JOIN Project P ON INV.ProjectID = P.ProjectLink)";

            List<int> documentTypes = GetEvolutionDocumentTypeList(documentTypeFilter);

            // With several types it builds numbered placeholders inside parentheses. For example,
            // SupplierAny yields "WHERE (INV.DocType = @docType1 OR INV.DocType = @docType2)" with
            // values 5 and 3. The parentheses keep the OR from mixing with the AND conditions
            // added next.
            if(documentTypes.Count > 1)
            {
                foreach (int documentType in documentTypes)
                {
                    if (intPredicate == 0)
                    {
                        queryString += " WHERE (INV.DocType = @docType" + ++intPredicate;
                    }
                    else
                    {
                        queryString += " OR INV.DocType = @docType" + ++intPredicate;
                    }

                    // intPredicate has already been incremented in the text above, so intPredicate
                    // - 1 is the index of the current type: 0 for @docType1, 1 for @docType2.
                    parameter = new("docType" + intPredicate, documentTypes[intPredicate - 1], SqlDbType.Int);

                    parameters.Add(parameter);
                }

                queryString += ")";
            }
            else
            {
                // A single type uses the unnumbered @docType placeholder. Both branches end with a
                // WHERE clause in place, so the ANDs that follow are valid either way.
                queryString += " WHERE INV.DocType = @docType";

                parameter = new("docType", documentTypes[0], SqlDbType.Int);

                parameters.Add(parameter);
            }

            // OrigDocID is always bound to 0 further down, and the account filter ties every row
            // to the account resolved by the caller.
            queryString += " AND INV.OrigDocID = @origDocID AND INV.AccountID = @accountID";

            // A non-empty document number takes the place of the date range, and the date
            // arguments are then ignored. GetDocumentByDocNumber relies on this when it passes
            // null dates.
            if (documentNumber.Length > 0)
            {
                if (IsInvoiceDocumentTypeFilter(documentTypeFilter))
                {
                    queryString += " AND INV.OrderNum = @documentNumber";
                }
                else
                {
                    queryString += " AND INV.InvNumber = @documentNumber";
                }
            }
            else
            {
                // Both bounds are inclusive comparisons on INV.OrderDate.
                queryString += " AND INV.OrderDate >= @dateStart AND INV.OrderDate <= @dateEnd";
            }

            // Single-type lists are sorted by the same number column used to identify the
            // document. The mixed lists sort by type, then by both numbers.
            if (!IsAllDocumentTypeFilter(documentTypeFilter))
            {
                if (IsInvoiceDocumentTypeFilter(documentTypeFilter))
                {
                    queryString += " ORDER BY INV.OrderNum ";
                }
                else
                {
                    queryString += " ORDER BY INV.InvNumber";
                }
            }
            else
            {
                queryString += " ORDER BY INV.DocType, INV.InvNumber, INV.OrderNum";
            }

            // Parameters are added after the query text is complete. Each name must match a
            // placeholder built above without the "@" sign.
            parameter = new("origDocID", 0, SqlDbType.Int);

            parameters.Add(parameter);

            parameter = new("accountID", accountID, SqlDbType.Int);

            parameters.Add(parameter);

            if (documentNumber.Length > 0)
            {
                parameter = new("documentNumber", documentNumber, SqlDbType.VarChar);

                parameters.Add(parameter);
            }
            else
            {
                // These values are only bound when no document number was given.
                // GetAllDocumentsForCode always supplies real dates on this path.
                parameter = new("dateStart", dateStart, SqlDbType.DateTime);

                parameters.Add(parameter);

                parameter = new("dateEnd", dateEnd, SqlDbType.DateTime);

                parameters.Add(parameter);
            }

            // Only the DataTable is used. The callers treat a null result the same way as an empty
            // one.
            return base.GetRows(queryString, parameters, out _);
        }

        /// <summary>
        /// Maps one InvNum row to a header model. The account code comes from the caller rather
        /// than the row, and it is stored as CustomerCode or SupplierCode depending on the mapped
        /// type.
        /// </summary>
        private DocumentHeaderModel GetHeaderInstanceFromDataRow (string code, DataRow dataRow, bool detailed)
        {
            // DocumentDate is kept as a "yyyyMMdd" string. ValidateHeaderPeriod and
            // SetOrderHeaderDates parse back that exact format when a model is written.
            DocumentHeaderModel documentHeaderModel = new()
            {
                DocumentType = GetDocumentType(TryParseHelper.TryParseInt(dataRow["DocType"])),
                Status = GetDocumentStatus(TryParseHelper.TryParseInt(dataRow["DocState"])),
                EvolutionInvoiceID = TryParseHelper.TryParseInt(dataRow["AutoIndex"]),
                DocumentDate = TryParseHelper.TryParseDate(dataRow["OrderDate"]).ToString("yyyyMMdd"),
                SalesManCode = TryParseHelper.TryParseString(dataRow["RepCode"]),
                CostCode = TryParseHelper.TryParseString(dataRow["ProjectCode"]),
                Total = TryParseHelper.TryParseDouble(dataRow["InvTotIncl"]),
                TotalTax = TryParseHelper.TryParseDouble(dataRow["InvTotTax"])
            };

            // Rep and project names are filled only for detailed reads. The codes are always
            // filled.
            if (detailed)
            {
                documentHeaderModel.SalesManDesc = TryParseHelper.TryParseString(dataRow["RepDesc"]);
                documentHeaderModel.CostCodeDesc = TryParseHelper.TryParseString(dataRow["ProjectName"]);
            }

            // Sales and purchase orders use OrderNum as their document number and ExtOrderNum as
            // the order number. Credit notes and returns use InvNumber and OrderNum.
            // SetOrderHeaderOrderNumber writes these back to the matching SDK fields.
            switch (documentHeaderModel.DocumentType)
            {
                case EnumDocumentType.SalesOrder:
                case EnumDocumentType.PurchaseOrder:
                    documentHeaderModel.DocumentNumber = TryParseHelper.TryParseString(dataRow["OrderNum"]);
                    documentHeaderModel.OrderNumber = TryParseHelper.TryParseString(dataRow["ExtOrderNum"]);
                    break;
                case EnumDocumentType.CreditNote:
                case EnumDocumentType.ReturnToSupplier:
                    documentHeaderModel.DocumentNumber = TryParseHelper.TryParseString(dataRow["InvNumber"]);
                    documentHeaderModel.OrderNumber = TryParseHelper.TryParseString(dataRow["OrderNum"]);
                    break;
                default:
                    break;
            }

            if (IsCustomerDocumentType(documentHeaderModel.DocumentType))
            {
                documentHeaderModel.CustomerCode = code;
            }
            else
            {
                documentHeaderModel.SupplierCode = code;
            }

            // PAddress1 to 5 fill the postal address and Address1 to 5 the delivery address. The
            // lists are appended to, so a row always adds five entries to each, and three to
            // MessageLines below.
            for (int i = 1; i <= 5; i++)
            {
                documentHeaderModel.PostalAddress.Add(TryParseHelper.TryParseString(dataRow["PAddress" + i]));
                documentHeaderModel.DeliveryAddress.Add(TryParseHelper.TryParseString(dataRow["Address" + i]));
            }

            for (int i = 1; i <= 3; i++)
            {
                documentHeaderModel.MessageLines.Add(TryParseHelper.TryParseString(dataRow["Message" + i]));
            }

            return documentHeaderModel;
        }

        /// <summary>
        /// Reads a document's lines in idInvoiceLines order, so the model keeps entry order. LEFT
        /// JOINs let non-stock lines come back with null inventory and warehouse codes.
        /// </summary>
        private DataTable GetLinesList(int evolutionInvoiceID)
        {
            List<Parameter> parameters = new();
            Parameter parameter;

            string queryString = "SELECT INVL.cDescription, STK.Code As InventoryCode, WHS.Code As WarehouseCode, INVL.fQuantity, INVL.fUnitPriceIncl, " +
                                 "INVL.fUnitPriceExcl, INVL.iTaxTypeID FROM ((_btblInvoiceLines INVL LEFT JOIN StkItem STK ON " +
                                 "INVL.iStockCodeID = STK.StockLink) LEFT JOIN WhseMst WHS ON INVL.iWarehouseID = WHS.WhseLink) WHERE " +
                                 "iInvoiceId = @evoInvoiceId ORDER BY idInvoiceLines";

            parameter = new("evoInvoiceId", evolutionInvoiceID, SqlDbType.Int);

            parameters.Add(parameter);

            return base.GetRows(queryString, parameters, out _);
         }

        /// <summary>
        /// Maps one invoice line. Every line read here is typed Normal, and LineTaxPerc is left for
        /// the caller to fill from the tax rate list.
        /// </summary>
        private DocumentLineModel GetLineInstanceFromDataRow (DataRow dataRow)
        {
            DocumentLineModel documentLineModel = new()
            {
                LineType = EnumDocumentLineType.Normal,
                LineDescription = TryParseHelper.TryParseString(dataRow["cDescription"]),
                LineInventoryCode = TryParseHelper.TryParseString(dataRow["InventoryCode"]),
                LineMultiStoreCode = TryParseHelper.TryParseString(dataRow["WarehouseCode"]),
                LineQuantity = TryParseHelper.TryParseDouble(dataRow["fQuantity"]),
                LineInclusivePrice = TryParseHelper.TryParseDouble(dataRow["fUnitPriceIncl"]),
                LineTaxType = TryParseHelper.TryParseInt(dataRow["iTaxTypeID"])
            };

            // Per-unit tax is the inclusive price minus the exclusive price, rounded to four
            // places. For example, 114.99 and 99.9913 give 14.9987.
            documentLineModel.LineTaxAmount = Math.Round((documentLineModel.LineInclusivePrice - TryParseHelper.TryParseDouble(dataRow["fUnitPriceExcl"])), ROUNDING_DECIMAL_PLACES);

            return documentLineModel;
        }

        /// <summary>
        /// Builds the SDK document description from the type and the model's OrderNumber. For
        /// example, a return with order number "R7" gives "Debit Note - Order Number R7".
        /// </summary>
        private string GetHeaderDescription()
        {
            string headerDescription = "";

            switch (_documentHeaderModel.DocumentType)
            {
                case EnumDocumentType.SalesOrder:
                    headerDescription = "Sales Order";
                    break;
                case EnumDocumentType.CreditNote:
                    headerDescription = "Credit Note";
                    break;
                case EnumDocumentType.PurchaseOrder:
                    headerDescription = "Purchase Order";
                    break;
                case EnumDocumentType.ReturnToSupplier:
                    headerDescription = "Debit Note";
                    break;
                default:
                    break;
            }

            headerDescription += " - Order Number " + _documentHeaderModel.OrderNumber;

            return headerDescription;
        }

        /// <summary>
        /// Runs the header checks in sequence and returns the first error, or an empty string. The
        /// customer check comes before the rep check because it may load the customer's default
        /// rep. The project check applies to both customer and supplier documents.
        /// </summary>
        private string ValidateDocumentHeader(int agentID)
        {
            string errors = ValidateHeaderPeriod(agentID);

            if (errors.Length == 0)
            {
                if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
                {
                    errors = ValidateHeaderCustomerInfo();

                    if (errors.Length == 0)
                    {
                        errors = ValidateHeaderSalesRepInfo();
                    }
                }
                else
                {
                    errors = ValidateHeaderSupplierInfo();
                }

                if (errors.Length == 0)
                {
                    errors = ValidateHeaderProjectInfo();
                }
            }

            return errors;
        }

        /// <summary>
        /// Checks that an Evolution period exists for the document date, that it is not globally
        /// blocked, and that it is not blocked for this agent. The first failing check gives the
        /// message.
        /// </summary>
        private string ValidateHeaderPeriod(int agentID)
        {
            EvolutionPeriodTable periodTable = new(EvolutionSettings, false);
            // ParseExact throws a FormatException when DocumentDate is not in "yyyyMMdd" form, for
            // example "2024-01-05".
            DateTime documentDate = DateTime.ParseExact(_documentHeaderModel.DocumentDate, "yyyyMMdd", CultureInfo.InvariantCulture);
            string errors = "";

            if (!periodTable.PeriodExists(documentDate))
            {
                errors = "Evolution Period for date '" + documentDate.ToString("yyyy/MM/dd") + "' not found.";
            }
            else if (periodTable.IsPeriodGlobalBlocked(documentDate))
            {
                errors = "Evolution Period for date '" + documentDate.ToString("yyyy/MM/dd") + "' is blocked.";
            }
            else if (periodTable.IsPeriodBlockedAgent(documentDate, agentID))
            {
                errors = "Evolution Period for date '" + documentDate.ToString("yyyy/MM/dd") + "' is blocked for Agent ID '" + agentID + "'";
            }

            return errors;
        }

        /// <summary>
        /// Loads the customer into _customer, rejects it when it is on hold, and fills empty header
        /// fields from the customer record.
        /// </summary>
        private string ValidateHeaderCustomerInfo()
        {
            string error = "";

            // An empty CustomerCode is reported as a missing code, and no lookup is attempted.
            if (_documentHeaderModel.CustomerCode.Length > 0)
            {
                try
                {
                    _customer = new(_documentHeaderModel.CustomerCode);

                    if (!_customer.IsOnHold)
                    {
                        // Addresses are copied from the customer only when the model's list is
                        // empty. A model with any entries, even blank ones, keeps its own.
                        if (_documentHeaderModel.PostalAddress.Count == 0)
                        {
                            SetHeaderModelPostalAddress();
                        }

                        if (_documentHeaderModel.DeliveryAddress.Count == 0)
                        {
                            SetHeaderModelDeliveryAddress();
                        }

                        if (_documentHeaderModel.ContactPerson.Length == 0)
                        {
                            _documentHeaderModel.ContactPerson = _customer.ContactPerson;
                        }

                        // When no rep code was supplied and the customer has a default rep (ID not
                        // 0), that rep is loaded and its code copied into the model.
                        // ValidateHeaderSalesRepInfo then sees _headerSalesRep already set and
                        // skips its own lookup and on-hold check.
                        if (_documentHeaderModel.SalesManCode.Length == 0)
                        {
                            if (_customer.SalesRepID != 0)
                            {
                                try
                                {
                                    _headerSalesRep = new SalesRepresentative(_customer.SalesRepID);

                                    _documentHeaderModel.SalesManCode = _headerSalesRep.Code;
                                }
                                catch (Exception e)
                                {
                                    // The error is returned without stopping this method, and
                                    // ValidateDocumentHeader then skips the rep and project
                                    // checks.
                                    error = "Error loading Evolution Sales Representative with ID '" + _customer.SalesRepID + "' : " + e.Message;

                                    _headerSalesRep = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        error = "Evolution Customer with Code '" + _documentHeaderModel.CustomerCode + "' is blocked.";
                    }
                }
                catch (Exception e)
                {
                    // Covers failures from the Customer lookup and from anything later in the try,
                    // such as loading the address data.
                    error = "Error loading Evolution Customer with Code '" + _documentHeaderModel.CustomerCode + "' : " + e.Message;

                    _customer = null;
                }
            }
            else
            {
                error = "No Evolution Customer Code provided.";
            }

            return error;
        }

        /// <summary>
        /// Does the supplier counterpart of the customer check: it loads into _supplier, rejects
        /// suppliers on hold and fills empty address lists. There is no contact or rep defaulting
        /// here.
        /// </summary>
        private string ValidateHeaderSupplierInfo()
        {
            string error = "";

            if (_documentHeaderModel.SupplierCode.Length > 0)
            {
                try
                {
                    _supplier = new(_documentHeaderModel.SupplierCode);

                    if (!_supplier.IsOnHold)
                    {
                        if (_documentHeaderModel.PostalAddress.Count == 0)
                        {
                            SetHeaderModelPostalAddress();
                        }

                        if (_documentHeaderModel.DeliveryAddress.Count == 0)
                        {
                            SetHeaderModelDeliveryAddress();
                        }
                    }
                    else
                    {
                        error = "Evolution Supplier with Code '" + _documentHeaderModel.SupplierCode + "' is blocked.";
                    }
                }
                catch (Exception e)
                {
                    error = "Error loading Evolution Supplier with Code '" + _documentHeaderModel.SupplierCode + "' : " + e.Message;

                    _supplier = null;
                }
            }
            else
            {
                error = "No Evolution Supplier Code provided.";
            }

            return error;
        }

        /// <summary>
        /// Replaces the postal address with the five lines of the account's postal address. It is
        /// called only after _customer or _supplier has just been loaded for the matching document
        /// side.
        /// </summary>
        private void SetHeaderModelPostalAddress()
        {
            if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
            {
                _documentHeaderModel.PostalAddress = new List<string>
                {
                    _customer.PostalAddress.Line1,
                    _customer.PostalAddress.Line2,
                    _customer.PostalAddress.Line3,
                    _customer.PostalAddress.Line4,
                    _customer.PostalAddress.Line5
                };
            }
            else
            {
                _documentHeaderModel.PostalAddress = new List<string>
                {
                    _supplier.PostalAddress.Line1,
                    _supplier.PostalAddress.Line2,
                    _supplier.PostalAddress.Line3,
                    _supplier.PostalAddress.Line4,
                    _supplier.PostalAddress.Line5
                };
            }
        }

        /// <summary>
        /// Replaces the delivery address with the account's physical address, chosen by the same
        /// customer or supplier split.
        /// </summary>
        private void SetHeaderModelDeliveryAddress()
        {
            if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
            {
                _documentHeaderModel.DeliveryAddress = new List<string>
                {
                    _customer.PhysicalAddress.Line1,
                    _customer.PhysicalAddress.Line2,
                    _customer.PhysicalAddress.Line3,
                    _customer.PhysicalAddress.Line4,
                    _customer.PhysicalAddress.Line5
                };
            }
            else
            {
                _documentHeaderModel.DeliveryAddress = new List<string>
                {
                    _supplier.PhysicalAddress.Line1,
                    _supplier.PhysicalAddress.Line2,
                    _supplier.PhysicalAddress.Line3,
                    _supplier.PhysicalAddress.Line4,
                    _supplier.PhysicalAddress.Line5
                };
            }
        }
        
        /// <summary>
        /// Loads the rep named by SalesManCode, but only when no rep is loaded yet. An empty code
        /// is not an error, and the header then gets no representative.
        /// </summary>
        private string ValidateHeaderSalesRepInfo ()
        {
            string error = "";

            if (_documentHeaderModel.SalesManCode.Length > 0 && _headerSalesRep == null)
            {
                try
                {
                    _headerSalesRep = new SalesRepresentative(_documentHeaderModel.SalesManCode);
                }
                catch (Exception e)
                {
                    error = "Error loading Evolution Sales Representative with Code '" + _documentHeaderModel.SalesManCode + "' : " + e.Message;

                    _headerSalesRep = null;
                }

                // The on-hold check runs only when the lookup above succeeded. A failed lookup
                // keeps its load error.
                if (_headerSalesRep != null)
                {
                    if (_headerSalesRep.OnHold)
                    {
                        error = "Evolution Sales Representative with Code '" + _documentHeaderModel.SalesManCode + "' is blocked. ";
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// The project is optional. A given code must load and be Active, otherwise its error stops
        /// the header validation.
        /// </summary>
        private string ValidateHeaderProjectInfo ()
        {
            string error = "";

            if (_documentHeaderModel.CostCode.Length > 0)
            {
                try
                {
                    _headerProject = new Project(_documentHeaderModel.CostCode);

                    if (!_headerProject.Active)
                    {
                        error = "Evolution Project with Code '" + _documentHeaderModel.CostCode + "' is blocked. ";
                    }
                }
                catch (Exception e)
                {
                    error = "Error loading Evolution Project with Code '" + _documentHeaderModel.CostCode + "' : " + e.Message;

                    _headerProject = null;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the first line error, or an empty string. A document with no lines at all is
        /// rejected.
        /// </summary>
        private string ValidateDocumentLines()
        {
            string errors = "";

            if (_documentHeaderModel.DocumentLines.Count > 0)
            {
                foreach (DocumentLineModel documentLineModel in _documentHeaderModel.DocumentLines)
                {
                    // Only Normal lines are checked. Other line types carry text only, and
                    // PrepareOrderLines attaches them as notes.
                    if (documentLineModel.LineType == EnumDocumentLineType.Normal)
                    {
                        errors = ValidateLineInventoryInfo(documentLineModel);

                        if (errors.Length == 0)
                        {
                            errors = ValidateLineTaxRateInfo(documentLineModel);
                        }
                    }

                    // Stops at the first failing line, so later lines are not checked and add
                    // nothing to the cached item and warehouse lists.
                    if (errors.Length > 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                errors = "Document cannot be imported without any lines.";
            }

            return errors;
        }

        /// <summary>
        /// A line without an inventory code passes with no item. PrepareOrderLines then finds no
        /// item and leaves the line's InventoryItem and Warehouse unset.
        /// </summary>
        private string ValidateLineInventoryInfo(DocumentLineModel documentLineModel)
        {
            string error = "";

            if (documentLineModel.LineInventoryCode.Length > 0)
            {
                try
                {
                    InventoryItem inventory = new(documentLineModel.LineInventoryCode);

                    if (!inventory.Active)
                    {
                        error = "Inventory Item with Code '" + documentLineModel.LineInventoryCode + "' is blocked.";
                    }

                    if (error.Length == 0)
                    {
                        // The item is cached before the warehouse check. If that check fails, the
                        // whole update stops, so the extra entry is not used.
                        _lineInventoryItems.Add(inventory);

                        error = ValidateLineWarehouseInfo(documentLineModel, inventory);
                    }
                }
                catch (Exception e)
                {
                    error = "Error loading Evolution Inventory Item with Code '" + documentLineModel.LineInventoryCode + "' : " + e.Message;
                }
            }

            return error;
        }

        /// <summary>
        /// Checks the warehouse only for warehouse-tracked items that name a warehouse. Otherwise
        /// the line passes and no warehouse is cached.
        /// </summary>
        private string ValidateLineWarehouseInfo(DocumentLineModel documentLineModel, InventoryItem inventory)
        {
            bool warehouseContextExists = false;
            string error = "";

            if (inventory.IsWarehouseTracked && documentLineModel.LineMultiStoreCode.Length > 0)
            {
                try
                {
                    Warehouse warehouse = new(documentLineModel.LineMultiStoreCode);

                    // The warehouse is accepted only if the item has a warehouse context whose
                    // warehouse code equals the loaded warehouse's code.
                    foreach (WarehouseContext warehouseContext in inventory.WarehouseContexts)
                    {
                        if (warehouseContext.Warehouse.Code == warehouse.Code)
                        {
                            warehouseContextExists = true;

                            break;
                        }
                    }

                    if (warehouseContextExists)
                    {
                        _lineWarehouses.Add(warehouse);
                    }
                    else
                    {
                        error = "Evolution Warehouse Context does not exist for Inventory Item '" + documentLineModel.LineInventoryCode + "' and Warehouse '" + documentLineModel.LineMultiStoreCode + "'";
                    }
                }
                catch (Exception e)
                {
                    error = "Error loading Evolution Warehouse with code '" + documentLineModel.LineMultiStoreCode + "' : " + e.Message;
                }
            }

            return error;
        }

        /// <summary>
        /// A tax type of 0 passes here, and PrepareOrderLines then uses the zero tax rate. A
        /// non-zero type must match a TaxRateNumber in _taxRateModels.
        /// </summary>
        private string ValidateLineTaxRateInfo(DocumentLineModel documentLineModel)
        {
            string error = "";

            if (documentLineModel.LineTaxType != 0)
            {
                if (_taxRateModels != null)
                {
                    TaxRateModel taxRateModel = _taxRateModels.TaxRateList.Find(c => c.TaxRateNumber == documentLineModel.LineTaxType);

                    if (taxRateModel == null)
                    {
                        error = "Tax Rate with ID '" + documentLineModel.LineTaxType + "' not found.";
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Builds the SDK header from the validated model and cached objects. It must run after
        /// PrepareOrderLines, because the last step adds _orderLines to the header's Detail.
        /// </summary>
        private void PrepareOrderHeader()
        {
            SetOrderHeaderInstance();

            SetOrderHeaderAccount();

            SetOrderHeaderMessageLines();

            SetOrderHeaderPostalAddress();

            SetOrderHeaderDeliveryAddress();

            SetOrderHeaderOrderNumber();

            SetOrderHeaderDates();

            _orderHeader.Description = GetHeaderDescription();
            // The header is inclusive because line unit prices are passed as tax-inclusive
            // amounts.
            _orderHeader.TaxMode = TaxMode.Inclusive;

            if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
            {
                if (_headerSalesRep != null)
                {
                    // Representative is set through the concrete SalesOrder or CreditNote type,
                    // and only when a rep was loaded during validation.
                    switch (_documentHeaderModel.DocumentType)
                    {
                        case EnumDocumentType.SalesOrder:
                            ((SalesOrder)_orderHeader).Representative = _headerSalesRep;
                            break;
                        case EnumDocumentType.CreditNote:
                            ((CreditNote)_orderHeader).Representative = _headerSalesRep;
                            break;
                        default:
                            break;
                    }
                }
            }

            if (_headerProject != null)
            {
                _orderHeader.Project = _headerProject;
            }

            // Adds the lines in model order, with any note lines already folded into the line
            // before them.
            foreach (OrderDetail orderLine in _orderLines)
            {
                _orderHeader.Detail.Add(orderLine);
            }
        }

        /// <summary>
        /// Creates the SDK document class for the model's type. A type not listed leaves
        /// _orderHeader as it was.
        /// </summary>
        private void SetOrderHeaderInstance()
        {
            switch (_documentHeaderModel.DocumentType)
            {
                case EnumDocumentType.SalesOrder:
                    _orderHeader = new SalesOrder();
                    break;
                case EnumDocumentType.CreditNote:
                    _orderHeader = new CreditNote();
                    break;
                case EnumDocumentType.PurchaseOrder:
                    _orderHeader = new PurchaseOrder();
                    break;
                case EnumDocumentType.ReturnToSupplier:
                    _orderHeader = new ReturnToSupplier();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Customer documents take _customer as the account, and all others take _supplier, both
        /// set during header validation.
        /// </summary>
        private void SetOrderHeaderAccount()
        {
            if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
            {
                _orderHeader.Account = _customer;
            }
            else
            {
                _orderHeader.Account = _supplier;
            }
        }

        /// <summary>
        /// Copies up to three message lines. Extra entries are ignored, and missing ones leave the
        /// header's lines as they were.
        /// </summary>
        private void SetOrderHeaderMessageLines()
        {
            for (int i = 0; i < 3; i++)
            {
                if (i < _documentHeaderModel.MessageLines.Count)
                {
                    switch (i)
                    {
                        case 0:
                            _orderHeader.MessageLine1 = _documentHeaderModel.MessageLines[0];
                            break;
                        case 1:
                            _orderHeader.MessageLine2 = _documentHeaderModel.MessageLines[1];
                            break;
                        case 2:
                            _orderHeader.MessageLine3 = _documentHeaderModel.MessageLines[2];
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies up to five postal lines into a new Address. Missing entries leave those lines at
        /// the Address defaults, and extras beyond five are ignored.
        /// </summary>
        private void SetOrderHeaderPostalAddress()
        {
            Address invoiceTo = new();

            for (int i = 0; i < 5; i++)
            {
                if (i < _documentHeaderModel.PostalAddress.Count)
                {
                    switch (i)
                    {
                        case 0:
                            invoiceTo.Line1 = _documentHeaderModel.PostalAddress[0];
                            break;
                        case 1:
                            invoiceTo.Line2 = _documentHeaderModel.PostalAddress[1];
                            break;
                        case 2:
                            invoiceTo.Line3 = _documentHeaderModel.PostalAddress[2];
                            break;
                        case 3:
                            invoiceTo.Line4 = _documentHeaderModel.PostalAddress[3];
                            break;
                        case 4:
                            invoiceTo.Line5 = _documentHeaderModel.PostalAddress[4];
                            break;
                        default:
                            break;
                    }
                }
            }

            _orderHeader.InvoiceTo = invoiceTo;
        }

        /// <summary>
        /// Does the same five-line copy for the delivery address, which is assigned to DeliverTo.
        /// </summary>
        private void SetOrderHeaderDeliveryAddress ()
        {
            Address deliveryTo = new();

            for (int i = 0; i < 5; i++)
            {
                if (i < _documentHeaderModel.DeliveryAddress.Count)
                {
                    switch (i)
                    {
                        case 0:
                            deliveryTo.Line1 = _documentHeaderModel.DeliveryAddress[0];
                            break;
                        case 1:
                            deliveryTo.Line2 = _documentHeaderModel.DeliveryAddress[1];
                            break;
                        case 2:
                            deliveryTo.Line3 = _documentHeaderModel.DeliveryAddress[2];
                            break;
                        case 3:
                            deliveryTo.Line4 = _documentHeaderModel.DeliveryAddress[3];
                            break;
                        case 4:
                            deliveryTo.Line5 = _documentHeaderModel.DeliveryAddress[4];
                            break;
                        default:
                            break;
                    }
                }
            }

            _orderHeader.DeliverTo = deliveryTo;
        }

        /// <summary>
        /// Writes OrderNumber back to the field it was read from. Sales and purchase orders use
        /// ExternalOrderNo (ExtOrderNum), while credit notes and returns use OrderNo through their
        /// concrete types.
        /// </summary>
        private void SetOrderHeaderOrderNumber ()
        {
            switch (_documentHeaderModel.DocumentType)
            {
                case EnumDocumentType.SalesOrder:
                    _orderHeader.ExternalOrderNo = _documentHeaderModel.OrderNumber;
                    break;
                case EnumDocumentType.CreditNote:
                    ((CreditNote)_orderHeader).OrderNo = _documentHeaderModel.OrderNumber;
                    break;
                case EnumDocumentType.PurchaseOrder:
                    _orderHeader.ExternalOrderNo = _documentHeaderModel.OrderNumber;
                    break;
                case EnumDocumentType.ReturnToSupplier:
                    ((ReturnToSupplier)_orderHeader).OrderNo = _documentHeaderModel.OrderNumber;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All four header dates get the same document date, parsed from the "yyyyMMdd" string.
        /// </summary>
        private void SetOrderHeaderDates()
        {
            DateTime documentDate = DateTime.ParseExact(_documentHeaderModel.DocumentDate, "yyyyMMdd", CultureInfo.InvariantCulture);

            _orderHeader.InvoiceDate = documentDate;
            _orderHeader.OrderDate = documentDate;
            _orderHeader.DueDate = documentDate;
            _orderHeader.DeliveryDate = documentDate;
        }

        /// <summary>
        /// Turns model lines into SDK OrderDetail lines with inclusive prices and a tax total
        /// computed from the tax rate percentage. Non-Normal lines become notes on the line before
        /// them.
        /// </summary>
        private void PrepareOrderLines()
        {
            OrderDetail orderDetail = null;
            TaxRateModel taxRateModel = null;

            _orderLines = new List<OrderDetail>();

            foreach (DocumentLineModel documentLineModel in _documentHeaderModel.DocumentLines)
            {
                if (documentLineModel.LineType == EnumDocumentLineType.Normal)
                {
                    bool negativeQty = false;
                    double unconvertedItemExcl = 0;
                    double singleZeroDiff = 0;
                    double convertedQuantity = 0;
                    double taxPerc = 0;

                    // A non-zero tax type is looked up in the list already checked by
                    // ValidateLineTaxRateInfo. Type 0 uses the zero tax rate from TaxRateModels.
                    if (documentLineModel.LineTaxType != 0)
                    {
                        taxRateModel = _taxRateModels.TaxRateList.Find(c => c.TaxRateNumber == documentLineModel.LineTaxType);
                    }
                    else
                    {
                        taxRateModel = _taxRateModels.GetZeroTaxRate();
                    }

                    if (taxRateModel != null)
                    {
                        taxPerc = taxRateModel.TaxRatePercentage;
                    }

                    // The tax is worked out on the absolute quantity, and the sign is put back
                    // afterwards.
                    if (documentLineModel.LineQuantity < 0)
                    {
                        negativeQty = true;
                        convertedQuantity = documentLineModel.LineQuantity * -1;
                    }
                    else
                    {
                        convertedQuantity = documentLineModel.LineQuantity;
                    }

                    // The exclusive price is the inclusive price times 100 / (100 + rate), and the
                    // tax is the difference over the quantity. For example, a price of 115 at 15%
                    // with quantity 2 gives 100 each and a tax of 230 - 200 = 30.
                    unconvertedItemExcl = documentLineModel.LineInclusivePrice * (100 / (100 + taxPerc));
                    singleZeroDiff = documentLineModel.LineInclusivePrice * convertedQuantity - unconvertedItemExcl * convertedQuantity;

                    // With quantity -2 in the same example, the calculation uses 2 and yields 30,
                    // and both are then negated, giving quantity -2 and tax -30.
                    if (negativeQty)
                    {
                        convertedQuantity *= -1;
                        singleZeroDiff *= -1;
                    }

                    // Finds the item cached during validation by code. It is null for lines
                    // without an inventory code.
                    orderDetail = new()
                    {
                        InventoryItem = _lineInventoryItems.Find(c => c.Code == documentLineModel.LineInventoryCode)
                    };

                    // A warehouse is attached only to warehouse-tracked items whose line names a
                    // store code, which are the same conditions under which validation cached it.
                    if (orderDetail.InventoryItem != null && orderDetail.InventoryItem.IsWarehouseTracked && documentLineModel.LineMultiStoreCode.Length > 0)
                    {
                        orderDetail.Warehouse = _lineWarehouses.Find(c => c.Code == documentLineModel.LineMultiStoreCode);
                    }

                    orderDetail.TaxMode = TaxMode.Inclusive;
                    orderDetail.Description = documentLineModel.LineDescription;
                    orderDetail.Quantity = convertedQuantity;
                    // The whole quantity is marked to process, so the amount to process matches
                    // the line total.
                    orderDetail.ToProcess = convertedQuantity;
                    orderDetail.TaxType = new TaxRate(taxRateModel.TaxRateNumber);
                    // The cost price is always set to 0, and UnitSellingPrice takes the model's
                    // inclusive price unchanged.
                    orderDetail.UnitCostPrice = 0;
                    orderDetail.UnitSellingPrice = documentLineModel.LineInclusivePrice;
                    // TotalTax is the line's tax total from the calculation above, not a per-unit
                    // figure, and TotalToProcessTax mirrors it because all of the quantity is to
                    // be processed.
                    orderDetail.TotalTax = singleZeroDiff;
                    orderDetail.TotalToProcessTax = orderDetail.TotalTax;

                    _orderLines.Add(orderDetail);
                }
                else
                {
                    // A note line joins the note of the most recent OrderDetail, separated by
                    // newlines. A note line before any Normal line is dropped.
                    if (_orderLines.Count > 0)
                    {
                        orderDetail = _orderLines[_orderLines.Count - 1];

                        if (orderDetail.Note.Length == 0)
                        {
                            orderDetail.Note = documentLineModel.LineDescription;
                        }
                        else
                        {
                            orderDetail.Note += Environment.NewLine + documentLineModel.LineDescription;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists every document of the filter's types for an account code within a date range. It
        /// can also load lines and, when detailed, the rep and project names and each line's tax
        /// percentage.
        /// </summary>
        public DocumentHeaderModels GetAllDocumentsForCode (string code, EnumDocumentListTypeFilter documentTypeFilter, DateTime dateStart, DateTime dateEnd, bool loadLines, bool detailed)
        {
            DocumentHeaderModels documentHeaderModels = new();
            List<TaxRateModel> taxRateModels = new();
            ResponseStatus response = new();
            TaxRateModel taxRateModel = null;
            DocumentHeaderModel documentHeaderModel;
            DocumentLineModel documentLineModel;

            if (EvolutionSDKConnected)
            {
                try
                {
                    int evolutionAccountID;

                    // The code is resolved to an account ID as a customer or a supplier depending
                    // on the filter. A failed lookup ends in the catch with an error-loading
                    // message.
                    if (IsCustomerDocumentTypeFilter(documentTypeFilter))
                    {
                        Customer customer = new Customer(code);

                        evolutionAccountID = customer.ID;
                    }
                    else
                    {
                        Supplier supplier = new Supplier(code);

                        evolutionAccountID = supplier.ID;
                    }

                    // No document number is passed, so GetHeaderList filters by the date range.
                    DataTable headerData = GetHeaderList(documentTypeFilter, evolutionAccountID, dateStart, dateEnd);

                    if (headerData != null)
                    {
                        if (headerData.Rows.Count > 0)
                        {
                            // Tax rates are loaded once per call, and only when lines and details
                            // are both wanted. If loading them fails, the list stays empty and the
                            // lines simply get no percentage.
                            if (detailed && loadLines)
                            {
                                EvolutionTaxRateTable taxRateTable = new(EvolutionSettings, false);

                                TaxRateModels evolutionTaxRateModels = taxRateTable.GetAllTaxRates();

                                if (evolutionTaxRateModels.Response.RequestSuccessful)
                                {
                                    taxRateModels = evolutionTaxRateModels.TaxRateList;
                                }
                            }

                            foreach (DataRow headerRow in headerData.Rows)
                            {
                                documentHeaderModel = GetHeaderInstanceFromDataRow(code, headerRow, detailed);

                                if (loadLines)
                                {
                                    // Runs one line query per header row.
                                    DataTable linesData = GetLinesList(documentHeaderModel.EvolutionInvoiceID);

                                    if (linesData != null)
                                    {
                                        if (linesData.Rows.Count > 0)
                                        {
                                            foreach (DataRow lineRow in linesData.Rows)
                                            {
                                                documentLineModel = GetLineInstanceFromDataRow(lineRow);

                                                // Only lines with a positive tax type whose rate is
                                                // found get a percentage. Others keep the model's
                                                // default.
                                                if (detailed && taxRateModels.Count > 0 && documentLineModel.LineTaxType > 0)
                                                {
                                                    taxRateModel = taxRateModels.Find(c => c.TaxRateNumber == documentLineModel.LineTaxType);

                                                    if (taxRateModel != null)
                                                    {
                                                        documentLineModel.LineTaxPerc = taxRateModel.TaxRatePercentage;
                                                    }
                                                }

                                                documentHeaderModel.DocumentLines.Add(documentLineModel);
                                            }
                                        }
                                    }
                                }

                                documentHeaderModels.DocumentHeaderModelList.Add(documentHeaderModel);
                            }
                        }
                        else
                        {
                            // An empty result is reported as an error, so RequestSuccessful is
                            // false even though no exception occurred.
                            response.ResponseError = GetDocumentListMessage(documentTypeFilter, code, false, true);
                        }
                    }
                    else
                    {
                        response.ResponseError = GetDocumentListMessage(documentTypeFilter, code, false, true);
                    }
                }
                catch (Exception e)
                {
                    // Headers already added stay in the returned list, and the error text gets ":
                    // " plus the exception message.
                    response.ResponseError = GetDocumentListMessage(documentTypeFilter, code, true, false) + ": " + e.Message;
                }
            }
            else
            {
                // Nothing is queried without an SDK connection, because the account lookups use
                // SDK classes.
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success is judged only by whether an error message was set on one of the paths
            // above.
            response.RequestSuccessful = response.ResponseError.Length == 0;

            documentHeaderModels.Response = response;

            return documentHeaderModels;
        }

        /// <summary>
        /// Fetches one document by its number for an account code, using the same mapping and
        /// optional line loading as the list method.
        /// </summary>
        public DocumentHeaderModel GetDocumentByDocNumber (string code, string documentNumber, EnumDocumentType documentType, bool loadLines, bool detailed)
        {
            DocumentHeaderModel documentHeaderModel = new();
            EnumDocumentListTypeFilter documentTypeFilter = EnumDocumentListTypeFilter.SalesOrder;
            List<TaxRateModel> taxRateModels = new();
            ResponseStatus response = new();
            TaxRateModel taxRateModel = new();
            DocumentLineModel documentLineModel;

            if (EvolutionSDKConnected)
            {
                try
                {
                    int evolutionAccountID;

                    if (IsCustomerDocumentType(documentType))
                    {
                        Customer evolutionCustomer = new Customer(code);

                        evolutionAccountID = evolutionCustomer.ID;
                    }
                    else
                    {
                        Supplier evolutionSupplier = new Supplier(code);

                        evolutionAccountID = evolutionSupplier.ID;
                    }

                    // Maps the document type to the matching single-type filter. A type not listed
                    // keeps the SalesOrder default.
                    switch (documentType)
                    {
                        case EnumDocumentType.SalesOrder:
                            documentTypeFilter = EnumDocumentListTypeFilter.SalesOrder;
                            break;
                        case EnumDocumentType.CreditNote:
                            documentTypeFilter = EnumDocumentListTypeFilter.CreditNote;
                            break;
                        case EnumDocumentType.PurchaseOrder:
                            documentTypeFilter = EnumDocumentListTypeFilter.PurchaseOrder;
                            break;
                        case EnumDocumentType.ReturnToSupplier:
                            documentTypeFilter = EnumDocumentListTypeFilter.ReturnToSupplier;
                            break;
                        default:
                            break;
                    }

                    // A non-empty documentNumber makes GetHeaderList match the number column and
                    // ignore the null dates. An empty one selects the date path instead, and the
                    // dates bound are null.
                    DataTable headerData = GetHeaderList(documentTypeFilter, evolutionAccountID, null, null, documentNumber);

                    if (headerData != null)
                    {
                        // Exactly one row is required. Zero rows, or several rows sharing the
                        // number, fall through to the "No ... found" message.
                        if (headerData.Rows.Count == 1)
                        {
                            if (detailed && loadLines)
                            {
                                EvolutionTaxRateTable taxRateTable = new(EvolutionSettings, false);

                                TaxRateModels evolutionTaxRateModels = taxRateTable.GetAllTaxRates();

                                if (evolutionTaxRateModels.Response.RequestSuccessful)
                                {
                                    taxRateModels = evolutionTaxRateModels.TaxRateList;
                                }
                            }

                            documentHeaderModel = GetHeaderInstanceFromDataRow(code, headerData.Rows[0], detailed);

                            if (loadLines)
                            {
                                DataTable linesData = GetLinesList(documentHeaderModel.EvolutionInvoiceID);

                                if (linesData != null)
                                {
                                    if (linesData.Rows.Count > 0)
                                    {
                                        foreach (DataRow lineRow in linesData.Rows)
                                        {
                                            documentLineModel = GetLineInstanceFromDataRow(lineRow);

                                            if (detailed && taxRateModels.Count > 0 && documentLineModel.LineTaxType > 0)
                                            {
                                                taxRateModel = taxRateModels.Find(c => c.TaxRateNumber == documentLineModel.LineTaxType);

                                                if (taxRateModel != null)
                                                {
                                                    documentLineModel.LineTaxPerc = taxRateModel.TaxRatePercentage;
                                                }
                                            }

                                            documentHeaderModel.DocumentLines.Add(documentLineModel);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            response.ResponseError = "No " + GetDocumentTypeDescription(documentType) + " found for Code '" + code + "' and Document Number '" + documentNumber + "'";
                        }
                    }
                    else
                    {
                        response.ResponseError = "No " + GetDocumentTypeDescription(documentType) + " found for code '" + code + "' and Document Number '" + documentNumber + "'";
                    }
                }
                catch (Exception e)
                {
                    response.ResponseError = "Error loading " + GetDocumentTypeDescription(documentType) + " for code '" + code + "' and Document Number '" + documentNumber + "': " + e.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            // On any failure the returned model is the blank one created at the start, carrying
            // only the response.
            documentHeaderModel.Response = response;

            return documentHeaderModel;
        }

        /// <summary>
        /// Writes a new document from the model and returns the SDK reference. The steps run in a
        /// fixed order because each one relies on fields set by the step before: tax rates, header
        /// checks, line checks, lines, header, then save.
        /// </summary>
        public ResponseStatus UpdateDocument(DocumentHeaderModel documentHeaderModel, int agentID, bool saveOnly)
        {
            ResponseStatus response = new();
            string errors = "";

            if (EvolutionSDKConnected)
            {
                // The model is shared with the helper methods through this field, and validation
                // may change it by filling addresses, contact person or rep code.
                _documentHeaderModel = documentHeaderModel;
                // The rep and project are cleared so that no objects from a previous call reach
                // this document. ValidateHeaderSalesRepInfo only loads a rep when this field is
                // null.
                _headerSalesRep = null;
                _headerProject = null;

                EvolutionTaxRateTable taxRateModel = new(EvolutionSettings, false);
                // Tax rates are needed both for line validation and for the tax in
                // PrepareOrderLines. If they fail to load, nothing else runs.
                _taxRateModels = taxRateModel.GetAllTaxRates();
                
                if (_taxRateModels.Response.RequestSuccessful)
                {
                    errors = ValidateDocumentHeader(agentID);

                    if (errors.Length == 0)
                    {
                        // These lists are created before line validation, which adds to them, and
                        // they are rebuilt on every call.
                        _lineInventoryItems = new List<InventoryItem>();
                        _lineWarehouses = new List<Warehouse>();

                        errors = ValidateDocumentLines();
                        
                        if (errors.Length == 0)
                        {
                            // The lines are prepared before the header because PrepareOrderHeader
                            // copies _orderLines into Detail.
                            PrepareOrderLines();

                            PrepareOrderHeader();

                            try
                            {
                                // Save always runs. Process follows only when saveOnly is false,
                                // so a failure in Process is reported after the document has
                                // already been saved.
                                _orderHeader.Save();

                                if (!saveOnly)
                                {
                                    _orderHeader.Process();
                                }

                                // Sales and purchase orders report the header's OrderNo as the
                                // reference, and the other types report Reference.
                                if (documentHeaderModel.DocumentType == EnumDocumentType.SalesOrder || documentHeaderModel.DocumentType == EnumDocumentType.PurchaseOrder)
                                {
                                    response.DocumentReference = _orderHeader.OrderNo;
                                }
                                else
                                {
                                    response.DocumentReference = _orderHeader.Reference;
                                }
                            }
                            catch (Exception e)
                            {
                                // Save and process failures are reported with the header
                                // description, for example "Error saving document 'Sales Order -
                                // Order Number 123' : ...".
                                response.ResponseError = "Error saving document '" + _orderHeader.Description + "' : " + e.Message;
                            }
                        }
                        else
                        {
                            response.ResponseError = errors;
                        }
                    }
                    else
                    {
                        response.ResponseError = errors;
                    }
                }
                else
                {
                    response.ResponseError = "Error loading Evolution Tax Rates: " + _taxRateModels.Response.ResponseError;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // RequestSuccessful is true only when every step left ResponseError empty.
            response.RequestSuccessful = response.ResponseError.Length == 0;

            return response;
        }
    }
}
