using Zalvovia.EvvaTixSDK;
using ObveTia.Classes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PastelDBContext.Classes
{
    /// <summary>
    /// Every public method checks CompanyConnected first; when it is false, the method returns the
    /// base CompanyError as the response error and does no work.
    /// </summary>
    public class PastelHistoryHeaderTable : PastelTable
    {
        /// <summary>
        /// Maximum lengths for values copied into header and line fields. A longer value makes the
        /// matching SetHeader or SetLine step return an error; nothing is truncated.
        /// </summary>
        private const int HISTORY_HEADER_DEL_ADDRESS_LINE_LIMIT = 30;
        private const int HISTORY_HEADER_MESSAGE_LINE_LIMIT = 30;
        private const int HISTORY_HEADER_ORDER_NUMBER_LIMIT = 25;
        private const int HISTORY_HEADER_CUST_CODE_LIMIT = 6;
        private const int HISTORY_HEADER_SUPP_CODE_LIMIT = 6;
        private const int HISTORY_HEADER_CONTACT_LIMIT = 16;
        private const int HISTORY_HEADER_SALES_REP_LIMIT = 5;
        private const int HISTORY_HEADER_COST_CODE_LIMIT = 5;
        private const int HISTORY_LINE_ITEM_CODE_LIMIT = 15;
        private const int HISTORY_LINE_DESCRIPTION_LIMIT = 40;
        /// <summary>
        /// All rounding here keeps four decimals; for example, 86.95652173… becomes 86.9565.
        /// </summary>
        private const int ROUNDING_DECIMAL_PLACES = 4;

        /// <summary>
        /// Default delivery address of the customer, chosen in SetHeaderCustomerInfo.
        /// SetHeaderContactPerson, SetHeaderAddress and SetHeaderSalesRep read it as their fallback
        /// source, and it stays null when the customer has no default address.
        /// </summary>
        private DeliveryAddress _pastelCustomerDeliveryAddress;

        /// <summary>
        /// Lines being built for the document, one per model line. Position _currentLineIndex is
        /// the line the SetLine helpers are writing.
        /// </summary>
        private List<HistoryLine> _pastelHistoryLines;

        /// <summary>
        /// Tax table loaded once per SetLineValues call. SetLineAmounts reads a line's percentage
        /// from it at index LineTaxType - 1.
        /// </summary>
        private TaxParameters _pastelTaxParameters;

        /// <summary>
        /// Header record being built by SetHeaderValues, extended by SetLineValues through
        /// UpdateHeaderTotals, and saved by UpdateDocument.
        /// </summary>
        private HistoryHeader _pastelHistoryHeader;

        /// <summary>
        /// Account user loaded by LoadAccountUser. It supplies the header UserID and the NextNumber
        /// array used to number the new document.
        /// </summary>
        private AccountUser _pastelAccountUser;

        /// <summary>
        /// Customer record loaded by SetHeaderCustomerInfo for customer documents.
        /// </summary>
        private Customer _pastelCustomer;

        /// <summary>
        /// Supplier record loaded by SetHeaderSupplierInfo. SetHeaderContactPerson and
        /// SetHeaderAddress read it as the fallback for supplier documents.
        /// </summary>
        private Supplier _pastelSupplier;

        /// <summary>
        /// Model being written by UpdateDocument. All SetHeader and SetLine steps read their input
        /// from here.
        /// </summary>
        private DocumentHeaderModel _documentHeaderModel;

        /// <summary>
        /// Picks how foreign-currency prices are derived when ExchangeRate is not 1: 0 multiplies
        /// by the rate, any other value divides by it.
        /// </summary>
        private int _currencyEntryMethod;
        /// <summary>
        /// Index into _pastelHistoryLines of the line currently being filled. SetLineValues resets
        /// it to 0 and advances it once per model line.
        /// </summary>
        private int _currentLineIndex;

        public PastelHistoryHeaderTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }

        #region Private Methods

        /// <summary>
        /// Maps a stored document type code to the model enum. Base codes and base+100 codes map to
        /// the same type, so 4 and 104 both give Customer_Credit_Note. Any other code falls back to
        /// Customer_Invoice.
        /// </summary>
        private EnumDocumentType GetDocumentType(int pastelDocumentType)
        {
            EnumDocumentType documentType = EnumDocumentType.Customer_Invoice;

            switch (pastelDocumentType)
            {
                case 3:
                case 103:
                    documentType = EnumDocumentType.Customer_Invoice;
                    break;
                case 4:
                case 104:
                    documentType = EnumDocumentType.Customer_Credit_Note;
                    break;
                case 8:
                case 108:
                    documentType = EnumDocumentType.Supplier_Invoice;
                    break;
                case 9:
                case 109:
                    documentType = EnumDocumentType.Supplier_Debit_Note;
                    break;
            }

            return documentType;
        }

        /// <summary>
        /// Codes below 100 read as "Updated" and codes of 100 or more as "Open Batch". For example,
        /// 3 gives "Updated" and 103 gives "Open Batch". SetHeaderRequiredFields saves new
        /// documents with base+100 codes, so they read back as "Open Batch".
        /// </summary>
        private string GetDocumentStatus(int pastelDocumentType)
        {
            string status = "Open Batch";

            if (pastelDocumentType < 100)
            {
                status = "Updated";
            }

            return status;
        }

        /// <summary>
        /// Inverse of GetDocumentType, returning only base codes (3, 4, 8, 9) and 0 for an unmapped
        /// enum. Callers subtract 1 from the result to index the account user's NextNumber array.
        /// </summary>
        private int GetPastelDocumentType(EnumDocumentType documentType)
        {
            int pastelDocumentType = 0;

            switch (documentType)
            {
                case EnumDocumentType.Customer_Invoice:
                    pastelDocumentType = 3;
                    break;
                case EnumDocumentType.Customer_Credit_Note:
                    pastelDocumentType = 4;
                    break;
                case EnumDocumentType.Supplier_Invoice:
                    pastelDocumentType = 8;
                    break;
                case EnumDocumentType.Supplier_Debit_Note:
                    pastelDocumentType = 9;
                    break;
            }
            return pastelDocumentType;
        }

        /// <summary>
        /// Singular display name used in response messages. GetDocumentListMessage makes it plural
        /// by appending "s". An unmapped type gives an empty string.
        /// </summary>
        private string GetDocumentTypeDescription(EnumDocumentType documentType)
        {
            string description = "";

            switch (documentType)
            {
                case EnumDocumentType.Customer_Invoice:
                    description = "Customer Invoice";
                    break;
                case EnumDocumentType.Customer_Credit_Note:
                    description = "Customer Credit Note";
                    break;
                case EnumDocumentType.Supplier_Invoice:
                    description = "Supplier Invoice";
                    break;
                case EnumDocumentType.Supplier_Debit_Note:
                    description = "Supplier Debit Note";
                    break;
            }

            return description;
        }

        /// <summary>
        /// Expands a list filter into the document types it covers. The two "All" filters give both
        /// the invoice type and the note type; an unmapped filter gives an empty list.
        /// </summary>
        private List<EnumDocumentType> GetDocumentTypeList(EnumDocumentListTypeFilter documentTypeFilter)
        {
            List<EnumDocumentType> documentTypeList = new List<EnumDocumentType>();

            switch (documentTypeFilter)
            {
                case EnumDocumentListTypeFilter.Customer_Invoices:
                    documentTypeList.Add(EnumDocumentType.Customer_Invoice);
                    break;
                case EnumDocumentListTypeFilter.Customer_Credit_Notes:
                    documentTypeList.Add(EnumDocumentType.Customer_Credit_Note);
                    break;
                case EnumDocumentListTypeFilter.All_Customer_Source_Documents:
                    documentTypeList.Add(EnumDocumentType.Customer_Invoice);
                    documentTypeList.Add(EnumDocumentType.Customer_Credit_Note);
                    break;
                case EnumDocumentListTypeFilter.Supplier_Invoices:
                    documentTypeList.Add(EnumDocumentType.Supplier_Invoice);
                    break;
                case EnumDocumentListTypeFilter.Supplier_Debit_Notes:
                    documentTypeList.Add(EnumDocumentType.Supplier_Debit_Note);
                    break;
                case EnumDocumentListTypeFilter.All_Supplier_Source_Documents:
                    documentTypeList.Add(EnumDocumentType.Supplier_Invoice);
                    documentTypeList.Add(EnumDocumentType.Supplier_Debit_Note);
                    break;
            }

            return documentTypeList;
        }

        /// <summary>
        /// Converts the filter's types to base stored codes for the header query. For example,
        /// All_Customer_Source_Documents gives [3, 4].
        /// </summary>
        private List<int> GetPastelDocumentTypeList(EnumDocumentListTypeFilter documentTypeFilter)
        {
            List<EnumDocumentType> documentTypeList = GetDocumentTypeList(documentTypeFilter);
            List<int> pastelDocumentTypeList = new List<int>();

            foreach (EnumDocumentType documentType in documentTypeList)
            {
                pastelDocumentTypeList.Add(GetPastelDocumentType(documentType));
            }

            return pastelDocumentTypeList;
        }

        /// <summary>
        /// Builds list messages from a prefix, a plural type name and the code. For example,
        /// Customer_Invoices with empty set gives "No Customer Invoices found for code 'C1'", and
        /// with error set gives "Error loading Customer Invoices for code 'C1'".
        /// </summary>
        private string GetDocumentListMessage(EnumDocumentListTypeFilter documentTypeFilter, string code, bool error, bool empty)
        {
            string message = "";

            // When both flags are set, error wins and the empty-result prefix is not added.
            if (error)
            {
                message = "Error loading ";
            }
            else if (empty)
            {
                message = "No ";
            }

            switch (documentTypeFilter)
            {
                case EnumDocumentListTypeFilter.Customer_Invoices:
                    message += GetDocumentTypeDescription(EnumDocumentType.Customer_Invoice);
                    break;
                case EnumDocumentListTypeFilter.Customer_Credit_Notes:
                    message += GetDocumentTypeDescription(EnumDocumentType.Customer_Credit_Note);
                    break;
                case EnumDocumentListTypeFilter.All_Customer_Source_Documents:
                    message += "Customer Source Document";
                    break;
                case EnumDocumentListTypeFilter.Supplier_Invoices:
                    message += GetDocumentTypeDescription(EnumDocumentType.Supplier_Invoice);
                    break;
                case EnumDocumentListTypeFilter.Supplier_Debit_Notes:
                    message += GetDocumentTypeDescription(EnumDocumentType.Supplier_Debit_Note);
                    break;
                case EnumDocumentListTypeFilter.All_Supplier_Source_Documents:
                    message += "Supplier Source Document";
                    break;
            }

            // The error form drops the word "found", so the text reads as a load failure rather
            // than an empty result.
            if (error)
            {
                message += "s for code '" + code + "'";
            }
            else
            {
                message += "s found for code '" + code + "'";
            }

            return message;
        }

        /// <summary>
        /// Only the two customer types count as customer documents. Callers treat every other type
        /// as a supplier document.
        /// </summary>
        private bool IsCustomerDocumentType(EnumDocumentType documentType)
        {
            return (documentType == EnumDocumentType.Customer_Invoice || documentType == EnumDocumentType.Customer_Credit_Note) ? true : false;
        }

        private DocumentHeaderModel GetHeaderInstance(HistoryHeader pastelHistoryHeader)
        {
            // Builds the model from a stored header. The date is written as yyyyMMdd, the same
            // format SetHeaderDates parses. Total is the stored exclusive Total plus TotalTax, so
            // it is the inclusive amount: for example, 200 plus 30 gives 230.
            DocumentHeaderModel returnValue = new DocumentHeaderModel()
            {
                DocumentType = GetDocumentType(pastelHistoryHeader.DocumentType),
                Status = GetDocumentStatus(pastelHistoryHeader.DocumentType),
                DocumentNumber = pastelHistoryHeader.DocumentNumber,
                DocumentDate = pastelHistoryHeader.DocumentDate.ToString("yyyyMMdd"),
                ContactPerson = pastelHistoryHeader.Contact,
                OrderNumber = pastelHistoryHeader.OrderNumber,
                SalesManCode = pastelHistoryHeader.SalesManCode,
                CostCode = pastelHistoryHeader.CostCode,
                UserID = (int)pastelHistoryHeader.UserID,
                TotalTax = pastelHistoryHeader.TotalTax,
                Total = pastelHistoryHeader.Total + pastelHistoryHeader.TotalTax
            };

            // The stored header keeps the account code in CustomerCode for both kinds of document.
            // Here it is routed to the model's SupplierCode when the document is not a customer
            // type.
            if (IsCustomerDocumentType(returnValue.DocumentType))
            {
                returnValue.CustomerCode = pastelHistoryHeader.CustomerCode;
            }
            else
            {
                returnValue.SupplierCode = pastelHistoryHeader.CustomerCode;
            }

            // Copies every stored address and message entry in order, blank entries included, so
            // the model lists keep the stored positions.
            if (pastelHistoryHeader.DelAddress.Length != 0)
            {
                for (int i = 0; i < pastelHistoryHeader.DelAddress.Length; i++)
                {
                    returnValue.DeliveryAddress.Add(pastelHistoryHeader.DelAddress[i]);
                }
            }

            if (pastelHistoryHeader.Message.Length != 0)
            {
                for (int i = 0; i < pastelHistoryHeader.Message.Length; i++)
                {
                    returnValue.MessageLines.Add(pastelHistoryHeader.Message[i]);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Finds a sales-rep description in a list that has already been loaded, so listing many
        /// documents needs no lookup per header. It returns "" for an empty code, a null list, a
        /// failed list response or no exact code match.
        /// </summary>
        private string GetSalesDescManFromList(SalesManModels salesManModels, string salesManCode)
        {
            string description = "";

            if (salesManCode.Length > 0 && salesManModels != null && salesManModels.Response.RequestSuccessful)
            {
                SalesManModel salesManModel = salesManModels.SalesManModelList.Where(c => c.Code == salesManCode).FirstOrDefault();

                if (salesManModel != null)
                {
                    description = salesManModel.Description;
                }
            }

            return description;
        }

        /// <summary>
        /// Looks up one sales rep's description through a new PastelSalesManTable. It returns ""
        /// when the code is empty, the result is null or the lookup reports failure.
        /// </summary>
        private string GetSalesManDesc(string salesManCode)
        {
            string description = "";

            if (salesManCode.Length > 0)
            {
                PastelSalesManTable pastelSalesManTable = new PastelSalesManTable(this.CompanyDataPath, true);

                SalesManModel salesManModel = pastelSalesManTable.GetSalesManByCode(salesManCode);

                if (salesManModel != null && salesManModel.Response.RequestSuccessful)
                {
                    description = salesManModel.Description;
                }
            }

            return description;
        }

        /// <summary>
        /// Cost-code version of GetSalesDescManFromList. The list is matched on Code with exact
        /// comparison, and every missing case gives "".
        /// </summary>
        private string GetCostCodeDescFromList(CostCodeModels costCodeModels, string costCode)
        {
            string description = "";

            if (costCode.Length > 0 && costCodeModels != null && costCodeModels.Response.RequestSuccessful)
            {
                CostCodeModel costCodeModel = costCodeModels.CostCodeModelList.Where(c => c.Code == costCode).FirstOrDefault();

                if (costCodeModel != null)
                {
                    description = costCodeModel.Description;
                }
            }

            return description;
        }

        /// <summary>
        /// Single cost-code lookup by job code through a new PastelCostCodeTable, giving "" when
        /// the code is empty or the lookup fails.
        /// </summary>
        private string GetCostCodeDesc(string costCode)
        {
            string description = "";

            if (costCode.Length > 0)
            {
                PastelCostCodeTable pastelCostCodeTable = new PastelCostCodeTable(this.CompanyDataPath, true);

                CostCodeModel costCodeModel = pastelCostCodeTable.GetCostCodeByJobCode(costCode);

                if (costCodeModel != null && costCodeModel.Response.RequestSuccessful)
                {
                    description = costCodeModel.Description;
                }
            }

            return description;
        }

        /// <summary>
        /// Converts a stored line to a model line. Every line gets its description, but only search
        /// type 4 (inventory) and search type 7 (comment) get a line type.
        /// </summary>
        private DocumentLineModel GetLineInstance(HistoryLine pastelHistoryLine)
        {
            DocumentLineModel returnValue = new DocumentLineModel()
            {
                LineDescription = pastelHistoryLine.Description
            };

            // Inventory lines also carry item, store, quantity, inclusive price and tax type.
            // Comment lines carry only their text.
            switch (pastelHistoryLine.SearchType)
            {
                case 4:
                    returnValue.LineType = EnumDocumentLineType.Inventory;
                    returnValue.LineInventoryCode = pastelHistoryLine.ItemCode;
                    returnValue.LineMultiStoreCode = pastelHistoryLine.MultiStore;
                    returnValue.LineQuantity = pastelHistoryLine.Qty;
                    returnValue.LineInclusivePrice = pastelHistoryLine.InclusivePrice;
                    returnValue.LineTaxType = (int)pastelHistoryLine.TaxType;

                    // Stored TaxAmt is the tax for the whole line, so it is divided back to a
                    // per-unit amount. For example, TaxAmt 30 with Qty 2 gives 15. When TaxAmt is
                    // not positive, LineTaxAmount keeps its default.
                    if (pastelHistoryLine.TaxAmt > 0)
                    {
                        returnValue.LineTaxAmount = Math.Round(pastelHistoryLine.TaxAmt / pastelHistoryLine.Qty, ROUNDING_DECIMAL_PLACES);
                    }

                    break;
                case 7:
                    returnValue.LineType = EnumDocumentLineType.Comment;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the user whose ID is given into _pastelAccountUser. It returns an error unless a
        /// user comes back carrying that same ID. UpdateDocument runs this first because
        /// SetHeaderRequiredFields and GetNextDocumentNumber both read the loaded user.
        /// </summary>
        private string LoadAccountUser(int id)
        {
            bool isLoaded = false;
            String error = "";

            _pastelAccountUser = AccountUser.GetAccountUserByID(id);

            if (_pastelAccountUser != null)
            {
                isLoaded = _pastelAccountUser.ID == id;
            }

            if (!isLoaded)
            {
                error = "Pastel Account User with ID '" + id + "' not found.";
            }

            return error;
        }

        /// <summary>
        /// Starts from the user's stored next number for this document type and steps forward until
        /// the number is unused. For example, a Customer_Credit_Note has base code 4, so the search
        /// starts from NextNumber[3]; if "CN0005" and "CN0006" both exist, the result is "CN0007".
        /// </summary>
        private string GetNextDocumentNumber()
        {
            int documentType = GetPastelDocumentType(_documentHeaderModel.DocumentType);
            string documentNumber = _pastelAccountUser.NextNumber[documentType - 1];

            while (DocumentNumberExists(documentType, documentNumber))
            {
                documentNumber = IncrementDocumentNumber(documentNumber);
            }

            return documentNumber;
        }

        /// <summary>
        /// Increments an alphanumeric number from its last character. A digit 9 becomes 0 and
        /// carries left; any other digit goes up by one and stops. For example, "INV0009" becomes
        /// "INV0010": the final '9' becomes '0', then the '0' before it becomes '1'.
        /// </summary>
        private string IncrementDocumentNumber(string documentNumber)
        {
            StringBuilder documentNumberBuilder = new StringBuilder(documentNumber);
            char currentCharacter;

            for (int i = documentNumber.Length - 1; i >= 0; i--)
            {
                currentCharacter = documentNumber[i];

                if (Char.IsDigit(currentCharacter))
                {
                    if (Convert.ToInt32(currentCharacter.ToString()) == 9)
                    {
                        documentNumberBuilder[i] = Convert.ToChar("0");
                    }
                    else
                    {
                        // Convert.ToInt16 on a char gives its character code, so adding 1 gives
                        // the next digit, and '4' becomes '5'.
                        documentNumberBuilder[i] = Convert.ToChar((Convert.ToInt16(currentCharacter) + 1));
                        break;
                    }
                }
                else if (currentCharacter.ToString().ToLower() == "z")
                {
                    documentNumberBuilder[i] = Convert.ToChar("A");
                }
                else
                {
                    documentNumberBuilder[i] = (char)(currentCharacter + 1);
                    break;
                }
            }

            return documentNumberBuilder.ToString();
        }

        private bool DocumentNumberExists(int documentType, string documentNumber)
        {
            // Looks up the number with an empty code, then accepts a returned header only if its
            // number matches the requested one, ignoring case and surrounding spaces.
            HistoryHeader pastelHistoryHeader = HistoryHeader.GetHistoryHeader(documentType, documentNumber, "");

            bool exists = false;

            if (pastelHistoryHeader != null)
            {
                exists = pastelHistoryHeader.DocumentNumber.Trim().ToLower() == documentNumber.Trim().ToLower();
            }

            return exists;
        }

        /// <summary>
        /// Fills a new header through the validation steps in order. Each step runs only while no
        /// earlier step has reported an error, so the first error is the one returned.
        /// </summary>
        private string SetHeaderValues()
        {
            _pastelHistoryHeader = HistoryHeader.NewHistoryHeader();

            string error = SetHeaderMessageLines();

            if (error.Length == 0)
            {
                error = SetHeaderOrderNumber();
            }

            if (error.Length == 0)
            {
                error = SetHeaderDates();
            }

            if (error.Length == 0)
            {
                // Customer or supplier info must be loaded before the contact, address and
                // sales-rep steps, because those steps fall back to the records loaded here.
                if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
                {
                    error = SetHeaderCustomerInfo();
                }
                else
                {
                    error = SetHeaderSupplierInfo();
                }
            }

            if (error.Length == 0)
            {
                error = SetHeaderContactPerson();
            }

            if (error.Length == 0)
            {
                error = SetHeaderAddress();
            }

            // Sales reps apply only to customer documents; for supplier documents the header
            // SalesManCode is left as created.
            if (error.Length == 0 && IsCustomerDocumentType(_documentHeaderModel.DocumentType))
            {
                error = SetHeaderSalesRep();
            }

            if (error.Length == 0)
            {
                error = SetHeaderCostCode();
            }

            if (error.Length == 0)
            {
                // Required fields are set last and cannot fail. They run only when every earlier
                // check passed.
                SetHeaderRequiredFields();
            }

            return error;
        }

        /// <summary>
        /// Copies at most three message lines into header slots 0 to 2, and any lines beyond the
        /// third are ignored. A line over 30 characters stops the copy and returns an error; the
        /// slots filled before it keep their values.
        /// </summary>
        private string SetHeaderMessageLines()
        {
            int messageLineCount = 0;
            string error = "";

            if (_documentHeaderModel.MessageLines.Count > 0)
            {
                foreach (string messageLine in _documentHeaderModel.MessageLines)
                {
                    if (messageLineCount >= 3)
                    {
                        break;
                    }
                    else if (messageLine.Length <= HISTORY_HEADER_MESSAGE_LINE_LIMIT)
                    {
                        _pastelHistoryHeader.Message[messageLineCount] = messageLine;
                        messageLineCount++;
                    }
                    else
                    {
                        error = "A single Message Line cannot be longer than " + HISTORY_HEADER_MESSAGE_LINE_LIMIT + " characters.";
                        break;
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Order number is optional. A non-empty value over 25 characters is rejected.
        /// </summary>
        private string SetHeaderOrderNumber()
        {
            string error = "";

            if (_documentHeaderModel.OrderNumber.Length > 0)
            {
                if (_documentHeaderModel.OrderNumber.Length <= HISTORY_HEADER_ORDER_NUMBER_LIMIT)
                {
                    _pastelHistoryHeader.OrderNumber = _documentHeaderModel.OrderNumber;
                }
                else
                {
                    error = "The Order Number cannot be longer than " + HISTORY_HEADER_ORDER_NUMBER_LIMIT + " characters.";
                }
            }

            return error;
        }

        /// <summary>
        /// Finds which period of the current year contains the document date. It sets the posting
        /// period, document date and closing date from that period, or returns an error when no
        /// period matches.
        /// </summary>
        private string SetHeaderDates()
        {
            LedgerParameters pastelLedgerParameters = LedgerParameters.GetInstance(CompanyManager.CurrentCompany);

            bool validDate = false;
            string error = "";

            // The period count must be 1 to 13, because the loop below reads that many entries
            // from the start-date and end-date arrays.
            if (pastelLedgerParameters.NumberPeriodsThis >= 1 && pastelLedgerParameters.NumberPeriodsThis <= 13)
            {
                // A date not in exact yyyyMMdd form throws here. UpdateDocument catches the
                // exception and reports it as an "Error saving" message.
                DateTime documentDate = DateTime.ParseExact(_documentHeaderModel.DocumentDate, "yyyyMMdd", CultureInfo.InvariantCulture);

                for (int i = 0; i < pastelLedgerParameters.NumberPeriodsThis; i++)
                {
                    // Both period boundaries are inclusive and compared as dates only, without
                    // time of day.
                    if (documentDate.Date >= pastelLedgerParameters.PerStartThis[i].Date && documentDate.Date <= pastelLedgerParameters.PerEndThis[i].Date)
                    {
                        // Posting periods are stored 1-based plus 100. A date in the third period
                        // (i = 2) gives 103.
                        _pastelHistoryHeader.PPeriod = (short)(i + 1 + 100);
                        _pastelHistoryHeader.DocumentDate = documentDate.Date;
                        _pastelHistoryHeader.ClosingDate = documentDate.Date;
                        validDate = true;
                        break;
                    }
                }

                if (!validDate)
                {
                    error = "Invoice date is out of period.";
                }
            }
            else
            {
                error = "Invalid number of Pastel Periods.";
            }

            return error;
        }

        /// <summary>
        /// Validates the customer code, which must be non-empty, at most 6 characters, found and
        /// not blocked. It then copies the code, currency and default delivery contact details into
        /// the header.
        /// </summary>
        private string SetHeaderCustomerInfo()
        {
            string error = "";

            if (_documentHeaderModel.CustomerCode.Length > 0)
            {
                if (_documentHeaderModel.CustomerCode.Length <= HISTORY_HEADER_CUST_CODE_LIMIT)
                {
                    _pastelCustomer = Customer.GetCustomerByNumber(_documentHeaderModel.CustomerCode);

                    if (_pastelCustomer != null)
                    {
                        // The lookup result is accepted only if its code equals the requested one,
                        // ignoring case and surrounding spaces. A returned record with a different
                        // code counts as not found.
                        if (_pastelCustomer.Code.Trim().ToLower() == _documentHeaderModel.CustomerCode.Trim().ToLower())
                        {
                            if (!_pastelCustomer.Blocked)
                            {
                                _pastelHistoryHeader.CustomerCode = _documentHeaderModel.CustomerCode;
                                _pastelHistoryHeader.CurrencyCode = _pastelCustomer.CurrencyCode;
                                // Cleared first so that a default address left over from an
                                // earlier UpdateDocument call on this instance cannot be reused.
                                _pastelCustomerDeliveryAddress = null;
                                if (_pastelCustomer.DeliveryAddresses.Count > 0)
                                {
                                    foreach (DeliveryAddress deliveryAddress in _pastelCustomer.DeliveryAddresses)
                                    {
                                        // The default delivery address is the first one with a
                                        // blank delivery code. If there is none, telephone and fax
                                        // stay unset and the later fallbacks find null.
                                        if (deliveryAddress.CustDelivCode.Trim().Length == 0)
                                        {
                                            _pastelCustomerDeliveryAddress = deliveryAddress;
                                            _pastelHistoryHeader.Telephone = deliveryAddress.Telephone;
                                            _pastelHistoryHeader.Fax = deliveryAddress.Fax;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                error = "Pastel Customer with code '" + _documentHeaderModel.CustomerCode + "' is blocked.";
                            }
                        }
                        else
                        {
                            error = "Pastel Customer with code '" + _documentHeaderModel.CustomerCode + "' not found.";
                        }
                    }
                    else
                    {
                        error = "Pastel Customer with code '" + _documentHeaderModel.CustomerCode + "' not found.";
                    }
                }
                else
                {
                    error = "The Pastel Customer Code cannot be longer than " + HISTORY_HEADER_CUST_CODE_LIMIT + " characters.";
                }
            }
            else
            {
                error = "The Pastel Customer Code cannot be empty.";
            }

            return error;
        }

        /// <summary>
        /// Supplier counterpart of SetHeaderCustomerInfo, with the same length, match and blocked
        /// checks. Telephone and fax come from the supplier record itself rather than a delivery
        /// address.
        /// </summary>
        private string SetHeaderSupplierInfo()
        {
            string error = "";

            if (_documentHeaderModel.SupplierCode.Length > 0)
            {
                if (_documentHeaderModel.SupplierCode.Length <= HISTORY_HEADER_SUPP_CODE_LIMIT)
                {
                    _pastelSupplier = Supplier.GetSupplierByNumber(_documentHeaderModel.SupplierCode);

                    if (_pastelSupplier != null)
                    {
                        if (_pastelSupplier.Code.Trim().ToLower() == _documentHeaderModel.SupplierCode.Trim().ToLower())
                        {
                            if (!_pastelSupplier.Blocked)
                            {
                                // The supplier code goes into the header's CustomerCode field,
                                // which is where GetHeaderInstance reads it back for supplier
                                // documents.
                                _pastelHistoryHeader.CustomerCode = _documentHeaderModel.SupplierCode;
                                _pastelHistoryHeader.CurrencyCode = _pastelSupplier.CurrencyCode;
                                _pastelHistoryHeader.Telephone = _pastelSupplier.Telephone;
                                _pastelHistoryHeader.Fax = _pastelSupplier.Fax;
                            }
                            else
                            {
                                error = "Pastel Supplier with code '" + _documentHeaderModel.SupplierCode + "' is blocked.";
                            }
                        }
                        else
                        {
                            error = "Pastel Supplier with code '" + _documentHeaderModel.SupplierCode + "' not found.";
                        }
                    }
                    else
                    {
                        error = "Pastel Supplier with code '" + _documentHeaderModel.SupplierCode + "' not found.";
                    }
                }
                else
                {
                    error = "The Pastel Supplier Code cannot be longer than " + HISTORY_HEADER_SUPP_CODE_LIMIT + " characters.";
                }
            }
            else
            {
                error = "The Pastel Supplier Code cannot be empty.";
            }

            return error;
        }

        /// <summary>
        /// An explicit contact of up to 16 characters is used as given. An empty contact falls back
        /// to the customer's default delivery address or the supplier record.
        /// </summary>
        private string SetHeaderContactPerson()
        {
            string error = "";

            if (_documentHeaderModel.ContactPerson.Length == 0)
            {
                if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
                {
                    // A customer without a default delivery address leaves the header contact as
                    // created, and no error is returned.
                    if (_pastelCustomerDeliveryAddress != null)
                    {
                        _pastelHistoryHeader.Contact = _pastelCustomerDeliveryAddress.Contact;
                    }
                }
                else
                {
                    _pastelHistoryHeader.Contact = _pastelSupplier.Contact;
                }
            }
            else
            {
                if (_documentHeaderModel.ContactPerson.Length <= HISTORY_HEADER_CONTACT_LIMIT)
                {
                    _pastelHistoryHeader.Contact = _documentHeaderModel.ContactPerson;
                }
                else
                {
                    error = "The Contact Person value cannot be longer than " + HISTORY_HEADER_CONTACT_LIMIT + " characters.";
                }
            }

            return error;
        }

        /// <summary>
        /// An empty model address falls back to the five address lines of the customer's default
        /// delivery address or of the supplier. Otherwise up to five model lines are copied in
        /// order.
        /// </summary>
        private string SetHeaderAddress()
        {
            int deliveryAddressLineCount = 0;
            string error = "";

            if (_documentHeaderModel.DeliveryAddress.Count == 0)
            {
                if (IsCustomerDocumentType(_documentHeaderModel.DocumentType))
                {
                    if (_pastelCustomerDeliveryAddress != null)
                    {
                        _pastelHistoryHeader.DelAddress = new string[] {
                            _pastelCustomerDeliveryAddress.DelAddress01,
                            _pastelCustomerDeliveryAddress.DelAddress02,
                            _pastelCustomerDeliveryAddress.DelAddress03,
                            _pastelCustomerDeliveryAddress.DelAddress04,
                            _pastelCustomerDeliveryAddress.DelAddress05 };
                    }
                }
                else
                {
                    _pastelHistoryHeader.DelAddress = new string[] {
                        _pastelSupplier.DeliveryAddress1,
                        _pastelSupplier.DeliveryAddress2,
                        _pastelSupplier.DeliveryAddress3,
                        _pastelSupplier.DeliveryAddress4,
                        _pastelSupplier.DeliveryAddress5 };
                }
            }
            else
            {
                foreach (string deliveryAddressLine in _documentHeaderModel.DeliveryAddress)
                {
                    // Only slots 0 to 4 are filled, and model lines after the fifth are ignored.
                    if (deliveryAddressLineCount > 4)
                    {
                        break;
                    }
                    else if (deliveryAddressLine.Length <= HISTORY_HEADER_DEL_ADDRESS_LINE_LIMIT)
                    {
                        // A line over 30 characters stops the copy with an error; the lines
                        // already placed stay in the header.
                        _pastelHistoryHeader.DelAddress[deliveryAddressLineCount] = deliveryAddressLine;
                        deliveryAddressLineCount++;
                    }
                    else
                    {
                        error = "A single Pastel Delivery Address Line cannot be longer than " + HISTORY_HEADER_DEL_ADDRESS_LINE_LIMIT + " characters.";
                        break;
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Chooses the sales-rep code, either from the model or from the customer's default
        /// delivery address. A non-empty code must be found and must not be blocked.
        /// </summary>
        private string SetHeaderSalesRep()
        {
            SalesMan salesPersonDetail;
            string salesManCode = "";
            string error = "";

            // With no model code and no default delivery address, salesManCode stays empty and no
            // sales rep is set.
            if (_documentHeaderModel.SalesManCode.Length == 0)
            {
                if (_pastelCustomerDeliveryAddress != null)
                {
                    salesManCode = _pastelCustomerDeliveryAddress.SalesmanCode;
                }
            }
            else
            {
                if (_documentHeaderModel.SalesManCode.Length <= HISTORY_HEADER_SALES_REP_LIMIT)
                {
                    salesManCode = _documentHeaderModel.SalesManCode;
                }
                else
                {
                    error = "The Pastel Sales Analysis Code cannot be longer than " + HISTORY_HEADER_SALES_REP_LIMIT + " characters.";
                }
            }

            // An empty code skips validation entirely, so a document without a sales rep is
            // accepted.
            if (error.Length == 0 && salesManCode.Length > 0)
            {
                salesPersonDetail = SalesMan.GetSalesManByCode(salesManCode);

                if (salesPersonDetail != null)
                {
                    // This match is exact and case-sensitive, unlike the customer and supplier
                    // checks.
                    if (salesPersonDetail.Code == salesManCode)
                    {
                        if (!salesPersonDetail.Blocked)
                        {
                            _pastelHistoryHeader.SalesManCode = salesManCode;
                        }
                        else
                        {
                            error = "Sales Analysis Code with code '" + salesManCode + "' is blocked.";
                        }
                    }
                    else
                    {
                        error = "Sales Analysis Code with code '" + salesManCode + "' not found.";
                    }
                }
                else
                {
                    error = "Sales Analysis Code with code '" + salesManCode + "' not found.";
                }
            }

            return error;
        }

        /// <summary>
        /// Cost code is optional. A non-empty code must be at most 5 characters, match the lookup's
        /// JobCode exactly and not be blocked.
        /// </summary>
        private string SetHeaderCostCode()
        {
            CostCode pastelCostCode;
            string error = "";

            if (_documentHeaderModel.CostCode.Length > 0)
            {
                if (_documentHeaderModel.CostCode.Length <= HISTORY_HEADER_COST_CODE_LIMIT)
                {
                    pastelCostCode = CostCode.GetCostCodeByJobCode(_documentHeaderModel.CostCode);

                    if (pastelCostCode != null)
                    {
                        if (pastelCostCode.JobCode == _documentHeaderModel.CostCode)
                        {
                            if (!pastelCostCode.Blocked)
                            {
                                _pastelHistoryHeader.CostCode = _documentHeaderModel.CostCode;
                            }
                            else
                            {
                                error = "Cost Code with code '" + _documentHeaderModel.CostCode + "' is blocked.";
                            }
                        }
                        else
                        {
                            error = "Cost Code with code '" + _documentHeaderModel.CostCode + "' not found.";
                        }
                    }
                    else
                    {
                        error = "Cost Code with code '" + _documentHeaderModel.CostCode + "' not found.";
                    }
                }
                else
                {
                    error = "The Cost Code cannot be longer than " + HISTORY_HEADER_COST_CODE_LIMIT + " characters.";
                }
            }

            return error;
        }

        /// <summary>
        /// Sets fields that do not come from the model. They are copied onto every line later, so
        /// this step must run before SetLineValues.
        /// </summary>
        private void SetHeaderRequiredFields()
        {
            int documentType = GetPastelDocumentType(_documentHeaderModel.DocumentType);

            // Stored type is base plus 100. For example, Customer_Invoice gives 103, which
            // GetDocumentStatus reports as "Open Batch".
            _pastelHistoryHeader.DocumentType = (short)(documentType + 100);
            // UserID is stored as a byte, so the account user's ID is narrowed to fit.
            _pastelHistoryHeader.UserID = (byte)_pastelAccountUser.ID;

            // Invoices get print status "Y", while credit notes and debit notes get "N".
            if (_documentHeaderModel.DocumentType == EnumDocumentType.Customer_Invoice || _documentHeaderModel.DocumentType == EnumDocumentType.Supplier_Invoice)
            {
                _pastelHistoryHeader.InvPrintStatus = "Y";
            }
            else
            {
                _pastelHistoryHeader.InvPrintStatus = "N";
            }

            // ExchangeRate 1 sends the line price steps through their same-currency branches and
            // turns on rounding of line and header totals.
            _pastelHistoryHeader.ExclIncl = false;
            _pastelHistoryHeader.DiscountPercent = 0.0;
            _pastelHistoryHeader.Terms = 0;
            _pastelHistoryHeader.ExchangeRate = 1;
        }

        /// <summary>
        /// Adds the current line to the header totals. Total takes the exclusive amount UnitPrice ×
        /// Qty, and TotalTax takes the line TaxAmt. For example, a line with unit price 100,
        /// quantity 2 and tax 30 adds 200 and 30.
        /// </summary>
        private void UpdateHeaderTotals()
        {
            // This runs after RoundLineTotals, so the sums are built from line amounts already
            // rounded to four decimals.
            _pastelHistoryHeader.Total += (_pastelHistoryLines[_currentLineIndex].UnitPrice * _pastelHistoryLines[_currentLineIndex].Qty);
            _pastelHistoryHeader.FCurrTotal += (_pastelHistoryLines[_currentLineIndex].FCurrUnitPrice * _pastelHistoryLines[_currentLineIndex].Qty);
            _pastelHistoryHeader.TotalTax += _pastelHistoryLines[_currentLineIndex].TaxAmt;
            _pastelHistoryHeader.FCurrTotalTax += _pastelHistoryLines[_currentLineIndex].FCurrTaxAmount;
        }

        /// <summary>
        /// Rounding applies only when ExchangeRate is 1, matching the rule in RoundLineTotals.
        /// </summary>
        private void RoundHeaderTotals()
        {
            if (_pastelHistoryHeader.ExchangeRate == 1)
            {
                _pastelHistoryHeader.Total = Math.Round(_pastelHistoryHeader.Total, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryHeader.FCurrTotal = Math.Round(_pastelHistoryHeader.FCurrTotal, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryHeader.TotalTax = Math.Round(_pastelHistoryHeader.TotalTax, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryHeader.FCurrTotalTax = Math.Round(_pastelHistoryHeader.FCurrTotalTax, ROUNDING_DECIMAL_PLACES);
            }
        }

        /// <summary>
        /// Builds one HistoryLine per model line in order and stops at the first line that fails. A
        /// document with no lines is rejected.
        /// </summary>
        private string SetLineValues()
        {
            string error = "";

            if (_documentHeaderModel.DocumentLines.Count > 0)
            {
                // A fresh list and index on each call, so lines from an earlier call on this
                // instance are dropped.
                _pastelHistoryLines = new List<HistoryLine>();
                _currentLineIndex = 0;

                // The tax table is loaded once for the whole document rather than once per line.
                _pastelTaxParameters = new TaxParameters(CompanyManager.CurrentCompany);

                foreach (DocumentLineModel documentLine in _documentHeaderModel.DocumentLines)
                {
                    // The new line is appended before validation so that _currentLineIndex already
                    // points at it when the helpers write through that index.
                    _pastelHistoryLines.Add(HistoryLine.NewHistoryLine());

                    error = SetLineDescription(documentLine);

                    if (error.Length == 0)
                    {
                        // Required fields set Qty, which SetLineAmounts later multiplies by, so
                        // this step must come before the amounts.
                        SetLineRequiredFields(documentLine);

                        // Comment lines stop after their required fields: they get no item, store,
                        // tax or amounts and add nothing to the header totals.
                        if (documentLine.LineType == EnumDocumentLineType.Inventory)
                        {
                            error = SetLineInventoryItem(documentLine);

                            if (error.Length == 0)
                            {
                                error = SetLineMultiStore(documentLine);
                            }

                            if (error.Length == 0)
                            {
                                error = SetLineTaxType(documentLine);
                            }

                            if (error.Length == 0)
                            {
                                SetLineAmounts(documentLine);

                                UpdateHeaderTotals();
                            }
                        }
                    }

                    // On error the partly built list is left as is. UpdateDocument saves nothing
                    // unless the returned error is empty.
                    if (error.Length != 0)
                    {
                        break;
                    }

                    // Advanced only after a line succeeds, so LinkNum and the index stay aligned
                    // with list positions.
                    _currentLineIndex++;
                }
            }
            else
            {
                // Returned when the model's DocumentLines is empty.
                error = "Pastel Source Document must contain atleast 1 line.";
            }

            return error;
        }

        /// <summary>
        /// Copies the header's user, type, account code, period and date onto the current line. The
        /// line-type specific fields follow.
        /// </summary>
        private void SetLineRequiredFields(DocumentLineModel documentLineModel)
        {
            _pastelHistoryLines[_currentLineIndex].UserID = _pastelHistoryHeader.UserID;
            _pastelHistoryLines[_currentLineIndex].DocumentType = _pastelHistoryHeader.DocumentType;
            // LinkNum is 1-based, so the first line gets 1.
            _pastelHistoryLines[_currentLineIndex].LinkNum = _currentLineIndex + 1;
            _pastelHistoryLines[_currentLineIndex].CustomerCode = _pastelHistoryHeader.CustomerCode;
            _pastelHistoryLines[_currentLineIndex].PPeriod = _pastelHistoryHeader.PPeriod;
            _pastelHistoryLines[_currentLineIndex].DDate = _pastelHistoryHeader.DocumentDate;

            switch (documentLineModel.LineType)
            {
                case EnumDocumentLineType.Inventory:
                    // Inventory lines take sales rep and cost code from the header, and mirror Qty
                    // into QtyLeft and CaseLotQty.
                    _pastelHistoryLines[_currentLineIndex].SearchType = 4;
                    _pastelHistoryLines[_currentLineIndex].SalesManCode = _pastelHistoryHeader.SalesManCode;
                    _pastelHistoryLines[_currentLineIndex].CostCode = _pastelHistoryHeader.CostCode;
                    _pastelHistoryLines[_currentLineIndex].Qty = documentLineModel.LineQuantity;
                    _pastelHistoryLines[_currentLineIndex].ShowQty = 1;
                    _pastelHistoryLines[_currentLineIndex].QtyLeft = _pastelHistoryLines[_currentLineIndex].Qty;
                    _pastelHistoryLines[_currentLineIndex].CaseLotQty = _pastelHistoryLines[_currentLineIndex].Qty;
                    break;
                case EnumDocumentLineType.Comment:
                    // Comment lines use a single-quote item code and a fixed quantity of 1 in
                    // every quantity field.
                    _pastelHistoryLines[_currentLineIndex].SearchType = 7;
                    _pastelHistoryLines[_currentLineIndex].ItemCode = "'";
                    _pastelHistoryLines[_currentLineIndex].Qty = 1;
                    _pastelHistoryLines[_currentLineIndex].ShowQty = 1;
                    _pastelHistoryLines[_currentLineIndex].QtyLeft = 1;
                    _pastelHistoryLines[_currentLineIndex].CaseLotQty = 1;
                    break;
            }
        }

        /// <summary>
        /// Checks the item code's length and looks it up. It accepts the item only on a match
        /// (ignoring case and surrounding spaces) with an item that is not blocked, then copies the
        /// item's discount type, flags and unit.
        /// </summary>
        private string SetLineInventoryItem(DocumentLineModel documentLineModel)
        {
            string error = "";

            if (documentLineModel.LineInventoryCode.Length <= HISTORY_LINE_ITEM_CODE_LIMIT)
            {
                Inventory pastelInventory = Inventory.GetInventoryByCode(documentLineModel.LineInventoryCode);

                if (pastelInventory != null)
                {
                    if (pastelInventory.Code.Trim().ToLower() == documentLineModel.LineInventoryCode.Trim().ToLower())
                    {
                        if (!pastelInventory.Blocked)
                        {
                            _pastelHistoryLines[_currentLineIndex].ItemCode = documentLineModel.LineInventoryCode;
                            _pastelHistoryLines[_currentLineIndex].DiscountType = (short)pastelInventory.DiscountType;
                            // The item's Physical and Fixed values are converted through Int16 to
                            // store as bytes.
                            _pastelHistoryLines[_currentLineIndex].Physical = Convert.ToByte(Convert.ToInt16(pastelInventory.Physical));
                            _pastelHistoryLines[_currentLineIndex].Fixed = Convert.ToByte(Convert.ToInt16(pastelInventory.Fixed));
                            _pastelHistoryLines[_currentLineIndex].UnitUsed = pastelInventory.Unit;
                        }
                        else
                        {
                            error = "Pastel Inventory item with code '" + documentLineModel.LineInventoryCode + "' is blocked.";
                        }
                    }
                    else
                    {
                        error = "Pastel Inventory item with code '" + documentLineModel.LineInventoryCode + "' not found.";
                    }
                }
                else
                {
                    error = "Pastel Inventory item with code '" + documentLineModel.LineInventoryCode + "' not found.";
                }
            }
            else
            {
                error = "The Pastel Inventory item code cannot be longer than " + HISTORY_LINE_ITEM_CODE_LIMIT + " characters.";
            }

            return error;
        }

        /// <summary>
        /// The 40-character description limit applies to comment lines and inventory lines alike.
        /// </summary>
        private string SetLineDescription(DocumentLineModel documentLineModel)
        {
            string error = "";

            if (documentLineModel.LineDescription.Length <= HISTORY_LINE_DESCRIPTION_LIMIT)
            {
                _pastelHistoryLines[_currentLineIndex].Description = documentLineModel.LineDescription;
            }
            else
            {
                error = "The Pastel Line Description cannot be longer than " + HISTORY_LINE_DESCRIPTION_LIMIT + " characters.";
            }

            return error;
        }

        /// <summary>
        /// The store code has no length check. It must be found in the current company, match
        /// ignoring case and surrounding spaces, and not be blocked.
        /// </summary>
        private string SetLineMultiStore(DocumentLineModel documentLineModel)
        {
            string error = "";

            MultiStore pastelMultiStore = MultiStore.GetStore(CompanyManager.CurrentCompany, documentLineModel.LineMultiStoreCode);

            if (pastelMultiStore != null)
            {
                if (pastelMultiStore.StoreCode.Trim().ToLower() == documentLineModel.LineMultiStoreCode.Trim().ToLower())
                {
                    if (!pastelMultiStore.Blocked)
                    {
                        _pastelHistoryLines[_currentLineIndex].MultiStore = documentLineModel.LineMultiStoreCode;
                    }
                    else
                    {
                        error = "Pastel Multistore with code '" + documentLineModel.LineMultiStoreCode + "' is blocked.";
                    }
                }
                else
                {
                    error = "Pastel Multistore with code '" + documentLineModel.LineMultiStoreCode + "' not found.";
                }
            }
            else
            {
                error = "Pastel Multistore with code '" + documentLineModel.LineMultiStoreCode + "' not found.";
            }

            return error;
        }

        private string SetLineTaxType(DocumentLineModel documentLineModel)
        {
            string error = "";

            // Values 0 to 99 pass this check. A tax type of 0 gives a 0% rate in SetLineAmounts.
            if (documentLineModel.LineTaxType < 0 || documentLineModel.LineTaxType > 99)
            {
                error = "Pastel Tax Type must be between 1 and 99";
            }
            else
            {
                _pastelHistoryLines[_currentLineIndex].TaxType = (short)documentLineModel.LineTaxType;
            }

            return error;
        }

        /// <summary>
        /// Derives all line amounts in a fixed order, because each step reads what the step before
        /// it wrote. The inclusive price is rounded first, then come the unit prices, tax, discount
        /// amount and final rounding.
        /// </summary>
        private void SetLineAmounts(DocumentLineModel documentLineModel)
        {
            double taxPerc = 0;

            if (documentLineModel.LineTaxType > 0)
            {
                // Tax types are 1-based, so type 1 reads TaxPercentage[0].
                taxPerc = _pastelTaxParameters.TaxPercentage[documentLineModel.LineTaxType - 1];
            }

            _pastelHistoryLines[_currentLineIndex].InclusivePrice = Math.Round(documentLineModel.LineInclusivePrice, ROUNDING_DECIMAL_PLACES);
            SetLineUnitPrices(taxPerc);
            SetLineTaxAmounts();
            SetLineDiscountAmounts();
            RoundLineTotals();
        }

        /// <summary>
        /// Strips tax from the inclusive price: UnitPrice = InclusivePrice × 100 / (100 + rate).
        /// For example, 115 at 15% gives 100. The percentage is a double, so the division is not
        /// integer division.
        /// </summary>
        private void SetLineUnitPrices(double lineTaxPerc)
        {
            _pastelHistoryLines[_currentLineIndex].UnitPrice = _pastelHistoryLines[_currentLineIndex].InclusivePrice * (100 / (100 + lineTaxPerc));

            // When ExchangeRate is 1, the foreign-currency prices simply copy the local ones.
            // Otherwise _currencyEntryMethod chooses between multiplying and dividing by the rate.
            if (_pastelHistoryHeader.ExchangeRate != 1)
            {
                if (_currencyEntryMethod == 0)
                {
                    _pastelHistoryLines[_currentLineIndex].FCurrInclPrice = _pastelHistoryLines[_currentLineIndex].InclusivePrice * _pastelHistoryHeader.ExchangeRate;
                    _pastelHistoryLines[_currentLineIndex].FCurrUnitPrice = _pastelHistoryLines[_currentLineIndex].UnitPrice * _pastelHistoryHeader.ExchangeRate;
                }
                else
                {
                    _pastelHistoryLines[_currentLineIndex].FCurrInclPrice = _pastelHistoryLines[_currentLineIndex].InclusivePrice / _pastelHistoryHeader.ExchangeRate;
                    _pastelHistoryLines[_currentLineIndex].FCurrUnitPrice = _pastelHistoryLines[_currentLineIndex].UnitPrice / _pastelHistoryHeader.ExchangeRate;
                }
            }
            else
            {
                _pastelHistoryLines[_currentLineIndex].FCurrInclPrice = _pastelHistoryLines[_currentLineIndex].InclusivePrice;
                _pastelHistoryLines[_currentLineIndex].FCurrUnitPrice = _pastelHistoryLines[_currentLineIndex].UnitPrice;
            }
        }

        /// <summary>
        /// Tax is the inclusive line total minus the exclusive line total, computed from the unit
        /// price before rounding. For example, inclusive 100 at 15% with Qty 3 gives 300 −
        /// 260.869565… = 39.130434…, which is later rounded to 39.1304.
        /// </summary>
        private void SetLineTaxAmounts()
        {
            _pastelHistoryLines[_currentLineIndex].TaxAmt = (_pastelHistoryLines[_currentLineIndex].InclusivePrice * _pastelHistoryLines[_currentLineIndex].Qty) - (_pastelHistoryLines[_currentLineIndex].UnitPrice * _pastelHistoryLines[_currentLineIndex].Qty);
            _pastelHistoryLines[_currentLineIndex].FCurrTaxAmount = (_pastelHistoryLines[_currentLineIndex].FCurrInclPrice * _pastelHistoryLines[_currentLineIndex].Qty) - (_pastelHistoryLines[_currentLineIndex].FCurrUnitPrice * _pastelHistoryLines[_currentLineIndex].Qty);
        }

        /// <summary>
        /// DiscountAmount works out to the exclusive line total, inclusive total minus tax. For
        /// example, inclusive 115 with Qty 2 and tax 30 gives 200. It is rounded here only when
        /// ExchangeRate is 1.
        /// </summary>
        private void SetLineDiscountAmounts()
        {
            if (_pastelHistoryHeader.ExchangeRate == 1)
            {
                _pastelHistoryLines[_currentLineIndex].DiscountAmount = Math.Round((_pastelHistoryLines[_currentLineIndex].InclusivePrice * _pastelHistoryLines[_currentLineIndex].Qty) - _pastelHistoryLines[_currentLineIndex].TaxAmt, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].FCDiscountAmount = Math.Round((_pastelHistoryLines[_currentLineIndex].FCurrInclPrice * _pastelHistoryLines[_currentLineIndex].Qty) - _pastelHistoryLines[_currentLineIndex].FCurrTaxAmount, ROUNDING_DECIMAL_PLACES);
            }
            else
            {
                _pastelHistoryLines[_currentLineIndex].DiscountAmount = (_pastelHistoryLines[_currentLineIndex].InclusivePrice * _pastelHistoryLines[_currentLineIndex].Qty) - _pastelHistoryLines[_currentLineIndex].TaxAmt;
                _pastelHistoryLines[_currentLineIndex].FCDiscountAmount = (_pastelHistoryLines[_currentLineIndex].FCurrInclPrice * _pastelHistoryLines[_currentLineIndex].Qty) - _pastelHistoryLines[_currentLineIndex].FCurrTaxAmount;
            }
        }

        /// <summary>
        /// Rounds prices and tax to four decimals after the discount amounts have been taken from
        /// the unrounded tax. It rounds only when ExchangeRate is 1.
        /// </summary>
        private void RoundLineTotals()
        {
            if (_pastelHistoryHeader.ExchangeRate == 1)
            {
                _pastelHistoryLines[_currentLineIndex].InclusivePrice = Math.Round(_pastelHistoryLines[_currentLineIndex].InclusivePrice, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].FCurrInclPrice = Math.Round(_pastelHistoryLines[_currentLineIndex].FCurrInclPrice, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].UnitPrice = Math.Round(_pastelHistoryLines[_currentLineIndex].UnitPrice, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].FCurrUnitPrice = Math.Round(_pastelHistoryLines[_currentLineIndex].FCurrUnitPrice, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].TaxAmt = Math.Round(_pastelHistoryLines[_currentLineIndex].TaxAmt, ROUNDING_DECIMAL_PLACES);
                _pastelHistoryLines[_currentLineIndex].FCurrTaxAmount = Math.Round(_pastelHistoryLines[_currentLineIndex].FCurrTaxAmount, ROUNDING_DECIMAL_PLACES);
            }
        }

        /// <summary>
        /// Stores the number after the one just used as the user's next number for this type, then
        /// saves the user. For example, using "INV0009" stores "INV0010".
        /// </summary>
        private void UpdateAccountUserDocumentNumber(string documentNumber)
        {
            int documentType = GetPastelDocumentType(_documentHeaderModel.DocumentType);

            _pastelAccountUser.NextNumber[documentType - 1] = IncrementDocumentNumber(documentNumber);
            _pastelAccountUser.Update();
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Lists documents for an account code, filtered by document type and date range. The
        /// detailed flag adds sales-rep and cost-code descriptions, loadLines adds each document's
        /// lines, and tax percentages are added only when both flags are set.
        /// </summary>
        public DocumentHeaderModels GetAllDocumentsForCode(string code, EnumDocumentListTypeFilter documentTypeFilter, DateTime dateStart, DateTime dateEnd, bool loadLines, bool detailed)
        {
            DocumentHeaderModels documentHeaderModels = new DocumentHeaderModels();
            ResponseStatus response = new ResponseStatus();

            TaxParameters taxParameters = null;

            HistoryLineList pastelHistoryLineList;
            DocumentHeaderModel documentHeaderModel;
            DocumentLineModel documentLineModel;
            List<int> documentTypeList;
            SalesManModels salesManModels = null;
            CostCodeModels costCodeModels = null;

            if (this.CompanyConnected)
            {
                try
                {
                    HistoryHeaderList pastelHistoryHeaders = new HistoryHeaderList(CompanyManager.CurrentCompany);
                    documentTypeList = GetPastelDocumentTypeList(documentTypeFilter);

                    // The filter becomes a list of base type codes before the headers are loaded
                    // for this code and date range.
                    pastelHistoryHeaders.LoadAllForCode(code, documentTypeList, dateStart, dateEnd);

                    if (pastelHistoryHeaders.Count > 0)
                    {
                        // Sales reps and cost codes are loaded once for the whole list, and each
                        // header's descriptions are then matched in memory.
                        if (detailed)
                        {
                            PastelSalesManTable pastelSalesManTable = new PastelSalesManTable(this.CompanyDataPath, true);
                            salesManModels = pastelSalesManTable.GetAllSalesMan();

                            PastelCostCodeTable pastelCostCodeTable = new PastelCostCodeTable(this.CompanyDataPath, true);
                            costCodeModels = pastelCostCodeTable.GetAllCostCodes();

                            // Tax percentages are loaded only when both detailed and loadLines are
                            // set.
                            if (loadLines)
                            {
                                taxParameters = new TaxParameters(CompanyManager.CurrentCompany);
                            }
                        }

                        foreach (HistoryHeader pastelHistoryHeader in pastelHistoryHeaders)
                        {
                            documentHeaderModel = GetHeaderInstance(pastelHistoryHeader);

                            if (detailed)
                            {
                                documentHeaderModel.SalesManDesc = GetSalesDescManFromList(salesManModels, documentHeaderModel.SalesManCode);
                                documentHeaderModel.CostCodeDesc = GetCostCodeDescFromList(costCodeModels, documentHeaderModel.CostCode);
                            }

                            if (loadLines)
                            {
                                pastelHistoryLineList = new HistoryLineList(CompanyManager.CurrentCompany);
                                // Lines are loaded for each header by account code and document
                                // number.
                                pastelHistoryLineList.LoadAllForDocument(code, documentHeaderModel.DocumentNumber);

                                if (pastelHistoryLineList.Count > 0)
                                {
                                    foreach (HistoryLine pastelHistoryLine in pastelHistoryLineList)
                                    {
                                        documentLineModel = GetLineInstance(pastelHistoryLine);

                                        // Tax percentage is looked up at index LineTaxType - 1.
                                        // Lines with tax type 0 keep their default percentage.
                                        if (detailed && taxParameters != null && documentLineModel.LineTaxType > 0)
                                        {
                                            documentLineModel.LineTaxPerc = taxParameters.TaxPercentage[documentLineModel.LineTaxType - 1];
                                        }

                                        // Inventory lines are always kept. Comment lines are kept
                                        // only when they have text, so blank comment lines are
                                        // left out of the model.
                                        if (documentLineModel.LineType == EnumDocumentLineType.Inventory || (documentLineModel.LineType == EnumDocumentLineType.Comment && documentLineModel.LineDescription.Length > 0))
                                        {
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
                        // An empty result counts as a failure, with a "No … found" message.
                        response.ResponseError = GetDocumentListMessage(documentTypeFilter, code, false, true);
                    }
                }
                catch (Exception e)
                {
                    // Any exception during loading is reported as a load error followed by the
                    // exception message. Headers already converted stay in the list.
                    response.ResponseError = GetDocumentListMessage(documentTypeFilter, code, true, false) + ": " + e.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            // Success means no error text was set; an empty result therefore reports
            // RequestSuccessful as false.
            response.RequestSuccessful = response.ResponseError.Length == 0;
            documentHeaderModels.Response = response;

            return documentHeaderModels;
        }

        /// <summary>
        /// Loads one document by account code, type and number. It uses the same flags and line
        /// filtering as GetAllDocumentsForCode, but with single lookups for the descriptions.
        /// </summary>
        public DocumentHeaderModel GetDocumentByDocNumber(string code, string documentNumber, EnumDocumentType documentType, bool loadLines, bool detailed)
        {
            DocumentHeaderModel documentHeaderModel = new DocumentHeaderModel();
            ResponseStatus response = new ResponseStatus();

            TaxParameters taxParameters = null;

            if (this.CompanyConnected)
            {
                try
                {
                    DocumentLineModel documentLineModel;

                    // The query uses the base type code, for example 3 for Customer_Invoice.
                    HistoryHeader pastelHistoryHeader = HistoryHeader.GetHistoryHeader(GetPastelDocumentType(documentType), documentNumber, code);

                    if (pastelHistoryHeader != null)
                    {
                        documentHeaderModel = GetHeaderInstance(pastelHistoryHeader);

                        if (detailed)
                        {
                            // Each description is a separate lookup through a new table object,
                            // which suits a single document.
                            documentHeaderModel.SalesManDesc = GetSalesManDesc(documentHeaderModel.SalesManCode);
                            documentHeaderModel.CostCodeDesc = GetCostCodeDesc(documentHeaderModel.CostCode);

                            if (loadLines)
                            {
                                taxParameters = new TaxParameters(CompanyManager.CurrentCompany);
                            }
                        }

                        if (loadLines)
                        {
                            HistoryLineList pastelHistoryLineList = new HistoryLineList(CompanyManager.CurrentCompany);
                            pastelHistoryLineList.LoadAllForDocument(code, documentNumber);

                            if (pastelHistoryLineList.Count > 0)
                            {
                                foreach (HistoryLine pastelHistoryLine in pastelHistoryLineList)
                                {
                                    documentLineModel = GetLineInstance(pastelHistoryLine);

                                    if (detailed && taxParameters != null && documentLineModel.LineTaxType > 0)
                                    {
                                        documentLineModel.LineTaxPerc = taxParameters.TaxPercentage[documentLineModel.LineTaxType - 1];
                                    }

                                    if (documentLineModel.LineType == EnumDocumentLineType.Inventory || (documentLineModel.LineType == EnumDocumentLineType.Comment && documentLineModel.LineDescription.Length > 0))
                                    {
                                        documentHeaderModel.DocumentLines.Add(documentLineModel);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reported when no header comes back, with both the code and the number in
                        // the message.
                        response.ResponseError = "No " + GetDocumentTypeDescription(documentType) + " found for code '" + code + "' and document number '" + documentNumber + "'";
                    }
                }
                catch (Exception e)
                {
                    response.ResponseError = "Error loading " + GetDocumentTypeDescription(documentType) + " for code '" + code + "' and document number '" + documentNumber + "': " + e.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;
            documentHeaderModel.Response = response;

            return documentHeaderModel;
        }

        /// <summary>
        /// Writes a new document from the model on behalf of the account user agentID. On success,
        /// DocumentReference carries the number that was assigned.
        /// </summary>
        public ResponseStatus UpdateDocument(DocumentHeaderModel documentHeaderModel, int agentID)
        {
            ResponseStatus response = new ResponseStatus();

            string error = "";

            if (this.CompanyConnected)
            {
                try
                {
                    // Stored in a field because all the SetHeader and SetLine steps read the model
                    // from there.
                    _documentHeaderModel = documentHeaderModel;

                    // The user must load first, since the header required fields and the numbering
                    // both read it. Each later step runs only if no error has been reported.
                    error = LoadAccountUser(agentID);

                    if (error.Length == 0)
                    {
                        error = SetHeaderValues();
                    }

                    if (error.Length == 0)
                    {
                        error = SetLineValues();
                    }

                    if (error.Length == 0)
                    {
                        // Header totals are rounded once all lines have been added, and before the
                        // header is saved.
                        RoundHeaderTotals();
                        // The number is chosen only after validation succeeds, so a rejected
                        // document does not take a number.
                        string documentNumber = GetNextDocumentNumber();

                        _pastelHistoryHeader.DocumentNumber = documentNumber;
                        // The header is saved first, then each line with the same document number,
                        // in model order.
                        _pastelHistoryHeader.Save();

                        foreach (HistoryLine pastelHistoryLine in _pastelHistoryLines)
                        {
                            pastelHistoryLine.DocumentNumber = documentNumber;
                            pastelHistoryLine.Save();
                        }

                        response.DocumentReference = _pastelHistoryHeader.DocumentNumber;
                    }

                    if (error.Length > 0)
                    {
                        response.ResponseError = error;
                    }
                }
                catch (Exception e)
                {
                    // Any exception while loading, validating or saving is reported with the
                    // document type name and the model's CustomerCode.
                    response.ResponseError = "Error saving " + GetDocumentTypeDescription(documentHeaderModel.DocumentType) + " for code '" + documentHeaderModel.CustomerCode + "': " + e.Message;
                }

                // The user's next number advances only after a successful save. A failure here is
                // written to the console and does not change the response, which still reports
                // success.
                if (response.DocumentReference.Length > 0 && response.ResponseError.Length == 0)
                {
                    try
                    {
                        UpdateAccountUserDocumentNumber(response.DocumentReference);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            // RequestSuccessful is true only when no error text was set by any step.
            response.RequestSuccessful = response.ResponseError.Length == 0;

            return response;
        }

        #endregion
    }
}
