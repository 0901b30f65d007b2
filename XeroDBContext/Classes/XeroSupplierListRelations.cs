/*
 * Builds one page of Relations suppliers from the tenant's Contacts rows. The rows are ordered by
 * code or by name, and the page starts from a search value or from the last value of the previous
 * page. LoadPaged runs the query through the base GetRows. For each row it then loads the full
 * Xero contact (user fields, addresses, phones, group links) and applies, in order, the last-value
 * exclusion, the active-state filter, the category filter and the three status filters. Supplier
 * details, contact groups and status links are cached in fields before or during the row loop, and
 * the filter helpers read those fields, so the helpers only work inside LoadPaged. LastPage
 * reports what the most recent LoadPaged call found.
 */
using ObveTia.Classes;
using SeldeMex.General;
using SeldeMex.Relations;
using ObroFenSettings.Classes;
using CaldeZo.Models;
using CaldeZo.Tables;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace XeroDBContext.Classes
{
    public class XeroSupplierListRelations : XeroTable
    {
        #region -- Private Properties -- 

        /// <summary>
        /// Filled only when the active-state filter is not All, which is also the only case in
        /// which ActiveStateFilterValid reads it; otherwise it stays unset.
        /// </summary>
        private List<SupplierModel> _supplierDetailsList;
        /// <summary>
        /// Replaced by CacheSupplierStatusLinkList; it holds an empty list rather than null when
        /// the status lookup fails.
        /// </summary>
        private List<PersonStatusValueLinkModel> _supplierStatusLinkList;
        /// <summary>
        /// Built from the data set in the constructor and handed to PersonStatusLinkTable when
        /// status links are read.
        /// </summary>
        private ZalvoviaDBManager _dbManager;
        private ZalvoviaDataSet _zalvoviaDataSet;
        /// <summary>
        /// Contact groups searched by CategoryFiltersValid; reloaded on every LoadPaged call that
        /// gets rows.
        /// </summary>
        private ArrayList _xeroContactGroups;
        /// <summary>
        /// Outcome of the most recent LoadPaged call, exposed through LastPage; false until the
        /// first call.
        /// </summary>
        private bool _lastPage;

        #endregion

        #region -- Constructors --

        public XeroSupplierListRelations(ZalvoviaDataSet zalvoviaDataSet, XeroSetting xeroSetting) : base(xeroSetting)
        {
            _dbManager = new ZalvoviaDBManager(zalvoviaDataSet);
            _zalvoviaDataSet = zalvoviaDataSet;
            _lastPage = false;
        }

        #endregion

        #region -- Private Methods --

        private XeroDBCredentials GetXeroDBCredentials()
        {
            // A new credentials object is built from the current settings on each call, one per
            // row looked at in LoadPaged.
            return new XeroDBCredentials()
            {
                DatabaseName = XeroSetting.DatabaseName,
                Password = XeroSetting.ServerPass,
                ServerName = XeroSetting.ServerName,
                UserName = XeroSetting.ServerUser
            };
        }

        private void CacheContactGroups()
        {
            XeroContactGroupsTable xeroContactGroupsTable = new XeroContactGroupsTable(XeroSetting);
            _xeroContactGroups = xeroContactGroupsTable.GetContactGroups();
        }

        private void CacheSupplierDetails()
        {
            SupplierTableRelations supplierTableRelations = new SupplierTableRelations(_zalvoviaDataSet);
            _supplierDetailsList = supplierTableRelations.GetAllSupplierDetails();
            // Its connection is closed as soon as the list is read, before the row loop starts.
            supplierTableRelations.CloseConnection();
        }

        private void CacheSupplierStatusLinkList()
        {
            PersonStatusValueLinkModels personStatusValueLinkModels = new PersonStatusLinkTable(EnumPersonType.Supplier, _zalvoviaDataSet, _dbManager)
                .GetAllPersonStatusLinks(false, "");
            // Starts empty so that, when the request fails or returns no list, every status filter
            // finds no link and rejects the supplier.
            _supplierStatusLinkList = new List<PersonStatusValueLinkModel>();
            if (personStatusValueLinkModels.Response.RequestSuccessful && personStatusValueLinkModels.PersonStatusValueLinkModelList != null)
            {
                _supplierStatusLinkList = personStatusValueLinkModels.PersonStatusValueLinkModelList;
            }
        }

        private bool ActiveStateFilterValid(String suppCode, EnumRelationsActiveStateFilter activeStateFilter)
        {
            // A supplier with no detail record, or with no relations instance, passes whatever the
            // filter value is.
            bool isValid = true;

            // Codes are compared trimmed and ignoring case, and the first match is used.
            SupplierModel supplierModel = _supplierDetailsList
                .FirstOrDefault(c => c.Code.Trim().ToLower() == suppCode.Trim().ToLower());

            if (supplierModel != null && supplierModel.SupplierDetailsRelationsInstance != null)
            {
                if (activeStateFilter == EnumRelationsActiveStateFilter.ActiveOnly)
                {
                    // Example: IsInactive false passes ActiveOnly, while any other non-All filter
                    // value keeps only suppliers whose IsInactive is true.
                    isValid = !supplierModel.SupplierDetailsRelationsInstance.IsInactive;
                }
                else
                {
                    isValid = supplierModel.SupplierDetailsRelationsInstance.IsInactive;
                }
            }

            return isValid;
        }

        private bool StatusOneFilterValid(String suppCode, int statusOneFilter)
        {
            // True only if some link has status description 1, the same code (trimmed, ignoring
            // case) and a value equal to the filter; a supplier with no such link fails.
            return _supplierStatusLinkList.Any(c => c.PersonStatusDescID == 1 &&
                                                    c.PersonCode.Trim().ToLower() == suppCode.Trim().ToLower() &&
                                                    c.PersonStatusValueID == statusOneFilter);
        }

        private bool StatusTwoFilterValid(String suppCode, int statusTwoFilter)
        {
            // Same test as StatusOneFilterValid, for status description 2.
            return _supplierStatusLinkList.Any(c => c.PersonStatusDescID == 2 &&
                                                    c.PersonCode.Trim().ToLower() == suppCode.Trim().ToLower() &&
                                                    c.PersonStatusValueID == statusTwoFilter);
        }

        private bool StatusThreeFilterValid(String suppCode, int statusThreeFilter)
        {
            // Same test as StatusOneFilterValid, for status description 3.
            return _supplierStatusLinkList.Any(c => c.PersonStatusDescID == 3 &&
                                                    c.PersonCode.Trim().ToLower() == suppCode.Trim().ToLower() &&
                                                    c.PersonStatusValueID == statusThreeFilter);
        }

        private SupplierModel GetSupplierInstanceFromDataRow(DataRow row)
        {
            // Code, name and email come from the Contacts row; every other field comes from a
            // second lookup of the same code.
            SupplierModel supplierModel = new SupplierModel
            {
                Code = TryParseHelper.TryParseString(row["ContactCode"]),
                Description = TryParseHelper.TryParseString(row["ContactName"]),
                Email = TryParseHelper.TryParseString(row["EmailAddress"])
            };

            // Load full details for ContactUserDefinedField properties.
            ContactsTable contactsTable = new ContactsTable();
            // A new ContactsTable is created and initialised for every row, so each supplier
            // looked at costs one more contact lookup.
            contactsTable.Initialize(GetXeroDBCredentials(), false);

            XeroContactModel xeroContact = contactsTable.GetContactByCode(
                supplierModel.Code,
                XeroSetting.XeroTenantID,
                true,
                true,
                true);

            // Always five entries in field order, whatever their values.
            supplierModel.UserFields = new List<string>
            {
                xeroContact.SuppUserDefinedField1,
                xeroContact.SuppUserDefinedField2,
                xeroContact.SuppUserDefinedField3,
                xeroContact.SuppUserDefinedField4,
                xeroContact.SuppUserDefinedField5
            };

            // The address and phone loaders change a field only when matching data exists; group
            // links are always reset.
            LoadSupplierPostalAddress(xeroContact, supplierModel);
            LoadSupplierDeliveryAddress(xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Phone, xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Fax, xeroContact, supplierModel);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.Mobile, xeroContact, supplierModel);
            LoadXeroContactGroupLinks(xeroContact, supplierModel);

            return supplierModel;
        }

        private void LoadSupplierPostalAddress(XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                // Each valid postal address overwrites the one before, so the last one in the list
                // wins; with none, Address keeps whatever the model set.
                foreach (XeroContactAddressModel xeroContactAddress in xeroContact.ContactAddresses)
                {
                    if (xeroContactAddress.AddressType == EnumXeroContactAddressType.Postal && xeroContactAddress.ValidContactAddress())
                    {
                        supplierModel.Address = new List<string>
                        {
                            xeroContactAddress.AddressLine1,
                            xeroContactAddress.AddressLine2,
                            xeroContactAddress.AddressLine3,
                            xeroContactAddress.AddressLine4,
                            xeroContactAddress.City
                        };
                    }
                }
            }
        }

        private void LoadSupplierDeliveryAddress(XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel xeroContactAddress in xeroContact.ContactAddresses)
                {
                    // Street addresses become the delivery address; as with the postal address,
                    // the last valid one wins.
                    if (xeroContactAddress.AddressType == EnumXeroContactAddressType.Street && xeroContactAddress.ValidContactAddress())
                    {
                        supplierModel.DeliveryAddress = new List<string>
                        {
                            xeroContactAddress.AddressLine1,
                            xeroContactAddress.AddressLine2,
                            xeroContactAddress.AddressLine3,
                            xeroContactAddress.AddressLine4,
                            xeroContactAddress.City
                        };
                    }
                }
            }
        }

        private void LoadPhoneNumber(EnumXeroContactPhoneNumberType phoneNumberType, XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            if (xeroContact.ContactPhoneNumbers != null && xeroContact.ContactPhoneNumbers.Count > 0)
            {
                // Called once per type; the last valid number of the requested type wins.
                foreach (XeroContactPhoneNumberModel xeroContactPhone in xeroContact.ContactPhoneNumbers)
                {
                    if (xeroContactPhone.PhoneNumberType == phoneNumberType && xeroContactPhone.ValidContactPhone())
                    {
                        switch (phoneNumberType)
                        {
                            case EnumXeroContactPhoneNumberType.Phone:
                                // Example: area code 021 with number 5551234 gives (021) 5551234;
                                // an empty area code leaves just the number. Fax numbers follow
                                // the same rule.
                                if (xeroContactPhone.AreaCode.Length > 0)
                                {
                                    supplierModel.Telephone = "(" + xeroContactPhone.AreaCode + ") " + xeroContactPhone.PhoneNumber;
                                }
                                else
                                {
                                    supplierModel.Telephone = xeroContactPhone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.Fax:
                                if (xeroContactPhone.AreaCode.Length > 0)
                                {
                                    supplierModel.Fax = "(" + xeroContactPhone.AreaCode + ") " + xeroContactPhone.PhoneNumber;
                                }
                                else
                                {
                                    supplierModel.Fax = xeroContactPhone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.Mobile:
                                // Mobile numbers join country code and number with no separator
                                // and no area code: 27 and 821234567 give 27821234567.
                                supplierModel.Cellphone = xeroContactPhone.CountryCode + xeroContactPhone.PhoneNumber;
                                break;
                        }
                    }
                }
            }
        }

        private void LoadXeroContactGroupLinks(XeroContactModel xeroContact, SupplierModel supplierModel)
        {
            // Reset first, so a contact without groups still gets an empty list that
            // CategoryFiltersValid can search.
            supplierModel.XeroContactGroupLinks = new List<string>();
            if (xeroContact.ContactGroupLinks != null && xeroContact.ContactGroupLinks.Count > 0)
            {
                foreach (XeroContactGroupLinkModel xeroContactGroupLink in xeroContact.ContactGroupLinks)
                {
                    // These Xero group IDs, not the numeric ContactGroupID, are what the category
                    // filter compares against.
                    supplierModel.XeroContactGroupLinks.Add(xeroContactGroupLink.XeroContactGroupID);
                }
            }
        }

        private bool CategoryFiltersValid(List<int> categoryFilters, List<string> supplierGroupLinks)
        {
            // Filters are OR-ed: the supplier passes as soon as one filter ID maps to a cached
            // group that is among its links. Filter IDs with no cached group are skipped. Example:
            // with filters 4 and 9, where group 4 is not linked and group 9 is, the supplier
            // passes at 9; if neither matches it fails.
            bool isValid = false;

            foreach (int categoryFilter in categoryFilters)
            {
                XeroContactGroupModel filterGroup = null;

                // Find the correct contact group object given the passed category filter value.
                foreach (XeroContactGroupModel ca in _xeroContactGroups)
                {
                    if (ca.ContactGroupID == categoryFilter)
                    {
                        filterGroup = ca;
                        break;
                    }
                }

                // If the filter group is found and it is present in the supplier group links list, the
                // filter is valid.
                if (filterGroup != null && supplierGroupLinks.Contains(filterGroup.XeroContactGroupID))
                {
                    isValid = true;
                    break;
                }
            }

            return isValid;
        }

        #endregion

        #region -- Public Methods --

        /* Supplier Ledger Suppliers */
        public List<SupplierModel> LoadPaged(
            int pageSize, 
            string searchValue, 
            int searchType, 
            string lastValue, 
            int activeStateFilter, 
            List<int> categoryFilters = null,
            int statusOneFilter = -1,
            int statusTwoFilter = -1,
            int statusThreeFilter = -1)
        {
            List<SupplierModel> supplierModelList = new List<SupplierModel>();
            ResponseStatus response;

            // Every query is limited to the configured tenant, and the clauses below are appended
            // to this string.
            string query = "SELECT * FROM Contacts WHERE TenantID = @tenantID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("tenantID", XeroSetting.XeroTenantID, SqlDbType.VarChar);
            parameters.Add(p);

            // A last value takes precedence over a search value. Both use >=, so the starting row
            // is read and then dropped or kept by the loop. Search type 0 orders by code and 1 by
            // name; any other type adds no condition and no ORDER BY.
            if (lastValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0:
                        query += " AND [ContactCode] >= @suppCode ORDER BY [ContactCode]";
                        p = new Parameter("suppCode", lastValue, SqlDbType.VarChar);
                        parameters.Add(p);
                        break;
                    case 1:
                        query += " AND ContactName >= @suppDesc ORDER BY ContactName";
                        p = new Parameter("suppDesc", lastValue, SqlDbType.VarChar);
                        parameters.Add(p);
                        break;
                }
            }
            else if (searchValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0:
                        query += " AND [ContactCode] >= @suppCode ORDER BY [ContactCode]";
                        p = new Parameter("suppCode", searchValue, SqlDbType.VarChar);
                        parameters.Add(p);
                        break;
                    case 1:
                        query += " AND ContactName >= @suppDesc ORDER BY ContactName";
                        p = new Parameter("suppDesc", searchValue, SqlDbType.VarChar);
                        parameters.Add(p);
                        break;
                }
            }
            else
            {
                switch (searchType)
                {
                    case 0:
                        query += " ORDER BY [ContactCode]";
                        break;
                    case 1:
                        query += " ORDER BY ContactName";
                        break;
                }
            }

            DataTable dt = GetRows(query, parameters, out response);
            // GetRows sets success only when rows come back, so an empty result also goes to the
            // final else and marks the last page.
            if (response.RequestSuccessful)
            {
                if (dt.Rows.Count > 0)
                {
                    // Load supplier detail records used to determine the supplier active state.
                    if (activeStateFilter != (int)EnumRelationsActiveStateFilter.All)
                    {
                        CacheSupplierDetails();
                    }
                    
                    // Loaded on every call that gets rows, even when no category filter is given.
                    CacheContactGroups();

                    foreach (DataRow row in dt.Rows)
                    {
                        // Stops at a full page rather than at the end of the rows, so the detail
                        // lookup below runs only for rows that can still make it onto this page.
                        // A name search keeps reading rows that share the last listed name, so
                        // that name is never split across two pages.
                        if (supplierModelList.Count >= pageSize && (searchType != 1 || supplierModelList.Count == 0 || TryParseHelper.TryParseString(row["ContactName"]).Trim().ToLower() != supplierModelList[supplierModelList.Count - 1].Description.Trim().ToLower()))
                        {
                            break;
                        }
                        else
                        {
                            // The contact lookup runs before any filter, so rows that are rejected
                            // still cost a lookup.
                            SupplierModel supplierModel = GetSupplierInstanceFromDataRow(row);

                            // Apply filters...
                            bool filterValid = true;
                            // Rows equal to the last value were listed on the previous page, so
                            // they are dropped here. For a name search, that page kept every row
                            // sharing its last name, so dropping all rows with that name loses
                            // none. The comparison is trimmed and ignores case, which matters
                            // because the caller upper-cases lastValue.
                            if (lastValue.Length > 0)
                            {
                                switch (searchType)
                                {
                                    case 0:
                                        filterValid = supplierModel.Code.Trim().ToLower() != lastValue.Trim().ToLower();
                                        break;
                                    case 1:
                                        filterValid = supplierModel.Description.Trim().ToLower() != lastValue.Trim().ToLower();
                                        break;
                                }
                            }

                            if (filterValid && activeStateFilter != (int) EnumRelationsActiveStateFilter.All)
                            {
                                // Only codes found in the cached details are judged; see
                                // ActiveStateFilterValid.
                                filterValid = ActiveStateFilterValid(supplierModel.Code.Trim(), (EnumRelationsActiveStateFilter) activeStateFilter);
                            }

                            if (filterValid && categoryFilters != null && categoryFilters.Count > 0)
                            {
                                filterValid = CategoryFiltersValid(categoryFilters, supplierModel.XeroContactGroupLinks);
                            }

                            // Apply person status value filter...
                            if (filterValid)
                            {
                                // A value of -1 switches a status filter off. The set filters are
                                // AND-ed, so a supplier must match every one that is set. The
                                // status links are re-read for each row that reaches this point.
                                if (statusOneFilter != -1 || statusTwoFilter != -1 || statusThreeFilter != -1)
                                {
                                    CacheSupplierStatusLinkList();
                                    if (statusOneFilter != -1)
                                    {
                                        filterValid = StatusOneFilterValid(supplierModel.Code.Trim(), statusOneFilter);
                                    }

                                    if (filterValid && statusTwoFilter != -1)
                                    {
                                        filterValid = StatusTwoFilterValid(supplierModel.Code.Trim(), statusTwoFilter);
                                    }

                                    if (filterValid && statusThreeFilter != -1)
                                    {
                                        filterValid = StatusThreeFilterValid(supplierModel.Code.Trim(), statusThreeFilter);
                                    }
                                }
                            }
                            
                            if (filterValid)
                            {
                                supplierModelList.Add(supplierModel);
                            }
                            // Each row looked at clears the flag; the page-size check after the
                            // loop decides the final value.
                            _lastPage = false;
                        }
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

            // A short page ends paging, including one made short by the filters. A page that fills
            // exactly leaves LastPage false even when no further rows exist; the next call then
            // finds only the excluded last row, returns no suppliers and sets LastPage true.
            if (supplierModelList.Count < pageSize)
            {
                _lastPage = true;
            }

            // Closes the base connection that GetRows used, whichever branch was taken.
            CloseConnection();
            return supplierModelList;
        }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// Meaningful only after LoadPaged; a new instance reports false.
        /// </summary>
        public bool LastPage => _lastPage;

        #endregion
    }
}
