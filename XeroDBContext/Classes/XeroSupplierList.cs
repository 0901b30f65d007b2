/*
 * Reads a tenant's Xero contacts as suppliers, one page per call, searching or continuing by
 * contact code or contact name. LoadPaged builds a SQL query and reads every matching row through
 * the base class. It then turns rows into SupplierModels until the page is full, dropping rows
 * that repeat the continuation value or fail the category filter. Each model is filled from the
 * row and from a full contact lookup that supplies user fields, addresses, phone numbers and
 * contact-group links. The LastPage property reports whether the last call reached the end.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SeldeMex.General;
using ObveTia.Classes;
using CaldeZo.Models;
using CaldeZo.Tables;

namespace XeroDBContext.Classes
{
    public class XeroSupplierList : XeroTable
    {
        /// <summary>
        /// Updated by every LoadPaged call and read through LastPage, so it describes only the most
        /// recent call.
        /// </summary>
        private bool _lastPage;

        public XeroSupplierList(XeroSetting xeroSetting) : base(xeroSetting)
        {
            _lastPage = false;
            KeepConnectionOpen = true;
        }

        #region Private Methods

        private XeroDBCredentials GetXeroDBCredentials()
        {
            XeroDBCredentials xeroDBCredentials = new XeroDBCredentials
            {
                DatabaseName = XeroSetting.DatabaseName, Password = XeroSetting.ServerPass, ServerName = XeroSetting.ServerName, UserName = XeroSetting.ServerUser
            };
            return xeroDBCredentials;
        }

        /// <summary>
        /// Code, name and email come from the row; everything else comes from a separate contact
        /// lookup by code for the current tenant. A new ContactsTable is created and initialised
        /// for every row, so a page of n suppliers makes n lookups.
        /// </summary>
        private SupplierModel GetSupplierInstanceFromDataRow(DataRow row)
        {
            SupplierModel supplierModel = new SupplierModel();

            supplierModel.Code = TryParseHelper.TryParseString(row["ContactCode"]);
            supplierModel.Description = TryParseHelper.TryParseString(row["ContactName"]);
            supplierModel.Email = TryParseHelper.TryParseString(row["EmailAddress"]);

            ContactsTable xeroContactsTable = new ContactsTable();
            xeroContactsTable.Initialize(GetXeroDBCredentials(), false);
            XeroContactModel xeroContact = xeroContactsTable.GetContactByCode(supplierModel.Code, XeroSetting.XeroTenantID, true, true, true);
            // Always five entries, in the order of the contact's supplier user-defined fields 1 to
            // 5.
            supplierModel.UserFields = new List<string>{xeroContact.SuppUserDefinedField1, xeroContact.SuppUserDefinedField2, xeroContact.SuppUserDefinedField3, xeroContact.SuppUserDefinedField4, xeroContact.SuppUserDefinedField5};
            LoadSupplierPostalAddress(xeroContact, supplierModel);
            LoadSupplierDeliveryAddress(xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Telephone, xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Fax, xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Cellphone, xeroContact, supplierModel);
            supplierModel.XeroContactGroupLinks = xeroContact.ContactGroupLinks.Select(l => l.XeroContactGroupID).ToList();

            return supplierModel;
        }

        /// <summary>
        /// The loop does not stop at the first match, so when several valid PO box addresses exist,
        /// the last one in the list sets the postal address.
        /// </summary>
        private void LoadSupplierPostalAddress(XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel contactAddress in xeroContact.ContactAddresses)
                {
                    if (contactAddress.AddressType == EnumXeroContactAddressType.POBOX && contactAddress.ValidContactAddress())
                    {
                        supplierModel.Address = new List<string>(){contactAddress.AddressLine1, contactAddress.AddressLine2, contactAddress.AddressLine3, contactAddress.AddressLine4, contactAddress.City};
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the postal address, but for STREET addresses: the last valid one sets the
        /// delivery address.
        /// </summary>
        private void LoadSupplierDeliveryAddress(XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel contactAddress in xeroContact.ContactAddresses)
                {
                    if (contactAddress.AddressType == EnumXeroContactAddressType.STREET && contactAddress.ValidContactAddress())
                    {
                        supplierModel.DeliveryAddress = new List<string>(){contactAddress.AddressLine1, contactAddress.AddressLine2, contactAddress.AddressLine3, contactAddress.AddressLine4, contactAddress.City};
                    }
                }
            }
        }

        /// <summary>
        /// Each call handles one phone type, and the last valid number of that type wins. Telephone
        /// and fax put a non-empty area code in brackets, and the cellphone joins country code and
        /// number without a separator.
        /// </summary>
        private void LoadPhoneNumber(EnumXeroContactPhoneNumberType phoneNumberType, XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactPhoneNumbers != null && xeroContact.ContactPhoneNumbers.Count > 0)
            {
                foreach (XeroContactPhoneNumberModel phone in xeroContact.ContactPhoneNumbers)
                {
                    if (phone.PhoneNumberType == phoneNumberType && phone.ValidContactPhone())
                    {
                        switch (phoneNumberType)
                        {
                            case EnumXeroContactPhoneNumberType.Telephone:
                                // For example, area code "021" and number "5551234" give "(021)
                                // 5551234"; an empty area code gives just "5551234".
                                if (phone.AreaCode.Length > 0)
                                {
                                    supplierModel.Telephone = "(" + phone.AreaCode + ") " + phone.PhoneNumber;
                                }
                                else
                                {
                                    supplierModel.Telephone = phone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.Fax:
                                if (phone.AreaCode.Length > 0)
                                {
                                    supplierModel.Fax = "(" + phone.AreaCode + ") " + phone.PhoneNumber;
                                }
                                else
                                {
                                    supplierModel.Fax = phone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.Cellphone:                            
                                // For example, country code "27" and number "821234567" give
                                // "27821234567".
                                supplierModel.Cellphone = phone.CountryCode + phone.PhoneNumber;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a supplier passes the category filter. supplierCode must already be
        /// trimmed and lower-case, since only the service codes are normalised here. A supplier
        /// with category rows passes if any of its category codes matches a filter, ignoring case
        /// and spaces. A supplier with no rows, or a call with no service list, passes only if the
        /// filters contain "0". For example, filters ["A", "0"] accept a supplier with no
        /// categories, but reject one whose only category is "b". categoryFilters must not be null.
        /// </summary>
        private bool ValidZalvoviaSupplierCategory(string supplierCode, List<string> categoryFilters = null, List<SupplierCategoryService> supplierCategoryServices = null)
        {
            bool result = false;
            if (supplierCategoryServices != null)
            {
                List<SupplierCategoryService> currentSuppCategoryServiceList = supplierCategoryServices.Where(c => c.SuppCode.Trim().ToLower() == supplierCode).ToList();
                if (currentSuppCategoryServiceList.Count > 0)
                {
                    foreach (SupplierCategoryService currentSuppCategoryService in currentSuppCategoryServiceList)
                    {
                        if (categoryFilters.Where(c => c.Trim().ToLower() == currentSuppCategoryService.CategoryCode.Trim().ToLower()).Count() > 0)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else //Supplier doesn't have a category - check if categoryFilter value is 0
                {
                    if (categoryFilters.Contains("0"))
                    {
                        result = true;
                    }
                }
            }
            else //SupplierCategoryService list doesn't have one or more suppliers
            {
                if (categoryFilters.Contains("0"))
                {
                    result = true;
                }
            }

            return result;
        }
        #endregion

        #region Load Methods

        /// <summary>
        /// The query returns every matching contact from the starting point onward, and the page is
        /// cut in memory by the loop below. Search type 0 orders by ContactCode and type 1 by
        /// ContactName. Any other value adds neither a filter nor an ORDER BY, so rows come back in
        /// no guaranteed order.
        /// </summary>
        public List<SupplierModel> LoadPaged(int pageSize, string searchValue, int searchType, string lastValue, List<string> categoryFilters = null, List<SupplierCategoryService> supplierCategoryServices = null)
        {
            List<SupplierModel> supplierModels = new List<SupplierModel>();
            
            ResponseStatus response;
            string select = "SELECT * FROM Contacts WHERE TenantID = @tenantID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter;
            parameter = new Parameter("tenantID", XeroSetting.XeroTenantID, SqlDbType.VarChar);
            parameters.Add(parameter);

            // A continuation value takes priority over a search value. The >= comparison returns
            // the last row of the previous page again, and the validity check below drops it. For
            // example, after a page that ended at code "C100", the next query starts at "C100" and
            // skips it.
            if (lastValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0:
                        select += " AND [ContactCode] >= @suppCode ORDER BY [ContactCode]";
                        parameter = new Parameter("suppCode", lastValue, SqlDbType.VarChar);
                        parameters.Add(parameter);
                        break;
                    case 1:
                        select += " AND ContactName >= @suppDesc ORDER BY ContactName";
                        parameter = new Parameter("suppDesc", lastValue, SqlDbType.VarChar);
                        parameters.Add(parameter);
                        break;
                }
            }
            else
            {
                if (searchValue.Length > 0)
                {
                    switch (searchType)
                    {
                        case 0:
                            select += " AND [ContactCode] >= @suppCode ORDER BY [ContactCode]";
                            parameter = new Parameter("suppCode", searchValue, SqlDbType.VarChar);
                            parameters.Add(parameter);
                            break;
                        case 1:
                            select += " AND ContactName >= @suppDesc ORDER BY ContactName";
                            parameter = new Parameter("suppDesc", searchValue, SqlDbType.VarChar);
                            parameters.Add(parameter);
                            break;
                    }
                }
                else
                {
                    // With no search and no continuation, every contact for the tenant is
                    // returned, sorted by the chosen column.
                    switch (searchType)
                    {
                        case 0:
                            select += " ORDER BY [ContactCode]";
                            break;
                        case 1:
                            select += " ORDER BY ContactName";
                            break;
                    }
                }
            }


            // A failed read is not reported to the caller; it gives an empty list with LastPage
            // true.
            DataTable dataTable = GetRows(select, parameters, out response);

            if (response.RequestSuccessful)
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Stops once the page is full; rows removed by the continuation or
                        // category filters do not count toward the page. A name search keeps
                        // reading rows that share the last listed name, so that name is never
                        // split across two pages.
                        if (supplierModels.Count >= pageSize && (searchType != 1 || supplierModels.Count == 0 || TryParseHelper.TryParseString(row["ContactName"]).Trim().ToLower() != supplierModels[supplierModels.Count - 1].Description.Trim().ToLower()))
                        {
                            break;
                        }

                        SupplierModel currentSupplier = GetSupplierInstanceFromDataRow(row);

                        bool validSupplier = true;
                        // A row is dropped when its code or name equals the continuation value,
                        // ignoring case and spaces. For a name search this drops every contact
                        // sharing that name, which pairs with the page-break rule above that keeps
                        // such contacts on one page.
                        if (lastValue.Length > 0)
                        {
                            switch (searchType)
                            {
                                case 0:
                                    validSupplier = currentSupplier.Code.Trim().ToLower() != lastValue.Trim().ToLower();
                                    break;
                                case 1:
                                    validSupplier = currentSupplier.Description.Trim().ToLower() != lastValue.Trim().ToLower();
                                    break;
                            }
                        }

                        if (validSupplier && categoryFilters != null && categoryFilters.Count > 0)
                        {
                            validSupplier = ValidZalvoviaSupplierCategory(currentSupplier.Code.Trim().ToLower(), categoryFilters, supplierCategoryServices);
                        }

                        if (validSupplier)
                        {
                            supplierModels.Add(currentSupplier);
                        }

                        // Reset for each row read. When the loop stops early because the page is
                        // full, the flag stays false unless the check below finds fewer than
                        // pageSize suppliers.
                        _lastPage = false;

                    }
                }
                else
                {
                    _lastPage = true;
                }
            }
            else
            {
                _lastPage = true;
            }

            // A short page always marks the end. A page filled exactly to pageSize keeps LastPage
            // false even if no rows remain, so the next call may return an empty page.
            if (supplierModels.Count < pageSize)
            {
                _lastPage = true;
            }
            // Closes the base class's connection before returning, although KeepConnectionOpen is
            // set in the constructor.
            CloseConnection();

            return supplierModels;
        }
        #endregion

        #region Public Properties

        public bool LastPage { get { return _lastPage; } }

        #endregion
    }
}
