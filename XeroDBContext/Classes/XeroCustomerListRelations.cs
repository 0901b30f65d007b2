/*
 * Pages through the Contacts rows of one Xero tenant into CustomerModel objects, and adds filters
 * drawn from local customer data in the ZalvoviaDataSet. LoadPaged builds one query ordered by
 * contact code or name, then looks up each row's full contact. A row is kept only if it passes, in
 * order, the last-seen check, the active-state filter, the category filter and up to three status
 * filters. Customer details and contact groups are cached once per call before the rows are
 * walked. Status links are reloaded for each row that reaches the status stage.
 */
using SeldeMex.General;
using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using CaldeZo.Helpers;
using CaldeZo.Models;
using CaldeZo.Tables;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace XeroDBContext.Classes
{
    public class XeroCustomerListRelations : XeroTable
    {
        /// <summary>
        /// Filled by CacheCustomerDetails only when the active-state filter is in use;
        /// ActiveStateFilterValid reads it, and LoadPaged fills it before that filter runs.
        /// </summary>
        List<CustomerModel> _customerDetailsList; //Cached list of customer details used for filtering
        /// <summary>
        /// Rebuilt by CacheCustomerStatusLinkList; it stays empty when the status link query fails,
        /// and then every status filter rejects the customer.
        /// </summary>
        List<PersonStatusValueLinkModel> _customerStatusLinkList; //Cached list of customer status links
        /// <summary>
        /// Built from the data set in the constructor and handed to PersonStatusLinkTable whenever
        /// status links are loaded.
        /// </summary>
        ZalvoviaDBManager _dbManager; //Instance of the customer table
        /// <summary>
        /// Passed on to the customer details table and the status link table.
        /// </summary>
        ZalvoviaDataSet _zalvoviaDataSet; //Data connect information for the customer table
        ArrayList _xeroContactGroups; //Cached list of Xero contact groups
        bool _lastPage; //'True' when page has returned all contacts

        public XeroCustomerListRelations(ZalvoviaDataSet zalvoviaDataSet, XeroSetting xeroSetting) : base(xeroSetting)
        {
            _dbManager = new ZalvoviaDBManager(zalvoviaDataSet);
            _zalvoviaDataSet = zalvoviaDataSet;
            _lastPage = false;
        }

        /// <summary>
        /// Get the Xero database credentials
        /// </summary>
        /// <returns></returns>
        private XeroDBCredentials GetXeroDBCredentials()
        {
            // Built from XeroSetting on every call; GetCustomerInstanceFromDataRow calls this once
            // per row read.
            XeroDBCredentials credentials = new XeroDBCredentials()
            {
                DatabaseName = XeroSetting.DatabaseName,
                Password = XeroSetting.ServerPass,
                ServerName = XeroSetting.ServerName,
                UserName = XeroSetting.ServerUser
            };

            return credentials;
        }

        /// <summary>
        /// Get a list of all cached Xero contact groups
        /// </summary>
        private void CacheContactGroups()
        {
            // Re-read on each LoadPaged call that returns rows, before the category filter needs
            // it.
            XeroContactGroupsTable contactGroups = new XeroContactGroupsTable(XeroSetting);
            _xeroContactGroups = contactGroups.GetContactGroups();
        }

        /// <summary>
        /// Get a list of cached customer details
        /// </summary>
        private void CacheCustomerDetails()
        {
            // Opens its own table on the data set and closes it once all customer details are
            // read.
            CustomerTableRelations customerTable = new CustomerTableRelations(_zalvoviaDataSet);
            _customerDetailsList = customerTable.GetAllCustomerDetails();
            customerTable.CloseConnection();
        }

        /// <summary>
        /// Get a list of cached customer status link instances
        /// </summary>
        private void CacheCustomerStatusLinkList()
        {
            PersonStatusLinkTable customerStatusTable = new PersonStatusLinkTable(EnumPersonType.Customer, _zalvoviaDataSet, _dbManager);
            PersonStatusValueLinkModels customerStatusLinkList = customerStatusTable.GetAllPersonStatusLinks(false, "");

            // Starts empty so the status filters always have a list, even when the query fails or
            // returns none.
            _customerStatusLinkList = new List<PersonStatusValueLinkModel>();

            if (customerStatusLinkList.Response.RequestSuccessful && customerStatusLinkList.PersonStatusValueLinkModelList != null)
            {
                _customerStatusLinkList = customerStatusLinkList.PersonStatusValueLinkModelList;
            }
        }

        /// <summary>
        /// Determine if the customer matches the active state filter
        /// </summary>
        /// <param name="custCode"></param>
        /// <param name="activeStateFilter"></param>
        /// <returns></returns>
        private bool ActiveStateFilterValid(string custCode, EnumRelationsActiveStateFilter activeStateFilter)
        {
            // Defaults to true: a customer with no local details, or details without a relations
            // instance, passes whatever the filter.
            bool filterValid = true;

            // Codes are matched trimmed and case-insensitively; if codes repeat, the first match
            // is used.
            CustomerModel customerDetails = _customerDetailsList.Where(c => c.Code.Trim().ToLower() == custCode.Trim().ToLower()).FirstOrDefault();

            if (customerDetails != null && customerDetails.CustomerDetailsRelationsInstance != null)
            {
                // ActiveOnly keeps customers not marked inactive; any other enum value keeps only
                // inactive ones. LoadPaged never calls this when its filter value is 2.
                if (activeStateFilter == EnumRelationsActiveStateFilter.ActiveOnly)
                {
                    filterValid = !customerDetails.CustomerDetailsRelationsInstance.IsInactive;
                }
                else
                {
                    filterValid = customerDetails.CustomerDetailsRelationsInstance.IsInactive;
                }
            }

            return filterValid;
        }

        /// <summary>
        /// Determine if the customer matches the status 1 filter
        /// </summary>
        /// <param name="custCode"></param>
        /// <param name="statusOneFilter"></param>
        /// <returns></returns>
        private bool StatusOneFilterValid(string custCode, int statusOneFilter)
        {
            // True only if this customer has a link under status description 1 whose value ID
            // equals the filter, e.g. filter 5 needs a link with PersonStatusDescID 1 and
            // PersonStatusValueID 5 for this code.
            return _customerStatusLinkList.Any(c => c.PersonStatusDescID == 1 && c.PersonCode.Trim().ToLower() == custCode.Trim().ToLower() && c.PersonStatusValueID == statusOneFilter);
        }

        /// <summary>
        /// Determine if the customer matches the status 2 filter
        /// </summary>
        /// <param name="custCode"></param>
        /// <param name="statusTwoFilter"></param>
        /// <returns></returns>
        private bool StatusTwoFilterValid(string custCode, int statusTwoFilter)
        {
            // Same check as status 1, against status description 2.
            return _customerStatusLinkList.Any(c => c.PersonStatusDescID == 2 && c.PersonCode.Trim().ToLower() == custCode.Trim().ToLower() && c.PersonStatusValueID == statusTwoFilter);
        }

        /// <summary>
        /// Determine if the customer matches the status 3 filter
        /// </summary>
        /// <param name="custCode"></param>
        /// <param name="statusThreeFilter"></param>
        /// <returns></returns>
        private bool StatusThreeFilterValid(string custCode, int statusThreeFilter)
        {
            // Same check as status 1, against status description 3.
            return _customerStatusLinkList.Any(c => c.PersonStatusDescID == 3 && c.PersonCode.Trim().ToLower() == custCode.Trim().ToLower() && c.PersonStatusValueID == statusThreeFilter);
        }

        /// <summary>
        /// Create a customer model initialized from the information in a data row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private CustomerModel GetCustomerInstanceFromDataRow(DataRow row)
        {
            // Code, name and email come from the paged query row; the rest comes from a second
            // lookup of the same contact by code.
            CustomerModel customer = new CustomerModel() { Code = TryParseHelper.TryParseString(row["ContactCode"]), Description = TryParseHelper.TryParseString(row["ContactName"]), Email = TryParseHelper.TryParseString(row["EmailAddress"]) };
            // A new contacts table is created and initialized for every row read, including rows
            // later dropped by the filters.
            ContactsTable contactsTable = new ContactsTable();
            contactsTable.Initialize(GetXeroDBCredentials());
            // The lookup uses the same tenant ID as the paged query.
            XeroContactModel contact = contactsTable.GetContactByCode(customer.Code, XeroSetting.XeroTenantID, true, true, true);
            customer.UserFields = new List<string>() { contact.CustUserDefinedField1, contact.CustUserDefinedField2, contact.CustUserDefinedField3, contact.CustUserDefinedField4, contact.CustUserDefinedField5 };//Contact User fields
            LoadCustomerPostalAddress(contact, customer);
            LoadCustomerDeliveryAddress(contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.PHONE, contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.FAX, contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.MOBILE, contact, customer);
            // Group links must be set before LoadPaged runs CategoryFiltersValid on them.
            LoadXeroContactGroupLinks(contact, customer);

            return customer;
        }

        /// <summary>
        /// Load the customer code postal address from a Xero contact instance
        /// </summary>
        /// <param name="xeroContact"></param>
        /// <param name="customerModel"></param>
        private void LoadCustomerPostalAddress(XeroContactModel xeroContact, CustomerModel customerModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel address in xeroContact.ContactAddresses)//Find the POBOX address - there should only one POBOX address
                {
                    // No early exit, so if several valid POBOX addresses exist the last one wins;
                    // with none, Address is left untouched.
                    if (address.AddressType == EnumXeroContactAddressType.POBOX && address.ValidContactAddress())
                    {
                        customerModel.Address = new List<string>() { address.AddressLine1, address.AddressLine2, address.AddressLine3, address.AddressLine4, address.City };
                    }
                }
            }
        }

        /// <summary>
        /// Load the customer code delivery address from a Xero contact instance
        /// </summary>
        /// <param name="xeroContact"></param>
        /// <param name="customerModel"></param>
        private void LoadCustomerDeliveryAddress(XeroContactModel xeroContact, CustomerModel customerModel)
        {
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel address in xeroContact.ContactAddresses)//Find the STREET address - there should only one STREET address
                {
                    // Same rule for STREET: the last valid match is kept, otherwise
                    // DeliveryAddress is left untouched.
                    if (address.AddressType == EnumXeroContactAddressType.STREET && address.ValidContactAddress())
                    {
                        customerModel.DeliveryAddress = new List<string>() { address.AddressLine1, address.AddressLine2, address.AddressLine3, address.AddressLine4, address.City };
                    }
                }
            }
        }

        /// <summary>
        /// Load the customer phone number from a Xero contact instance
        /// </summary>
        /// <param name="phoneNumberType"></param>
        /// <param name="xeroContact"></param>
        /// <param name="customerModel"></param>
        private void LoadPhoneNumber(EnumXeroContactPhoneNumberType phoneNumberType, XeroContactModel xeroContact, CustomerModel customerModel)
        {
            if (xeroContact.ContactPhoneNumbers != null && xeroContact.ContactPhoneNumbers.Count > 0)
            {
                foreach (XeroContactPhoneNumberModel phone in xeroContact.ContactPhoneNumbers)//Find the phone number - there should only one phone number of each type
                {
                    // Each call only sets the field for its own type; a later valid entry of that
                    // type overwrites an earlier one.
                    if (phone.PhoneNumberType == phoneNumberType && phone.ValidContactPhone())//Check phone number type
                    {
                        switch (phoneNumberType)
                        {
                            case EnumXeroContactPhoneNumberType.PHONE:
                                // With area code "021" and number "555 1234" this gives "(021) 555
                                // 1234"; an empty area code leaves just the number.
                                if (phone.AreaCode.Length > 0)
                                {
                                    customerModel.Telephone = "(" + phone.AreaCode + ") " + phone.PhoneNumber;
                                }
                                else
                                {
                                    customerModel.Telephone = phone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.FAX:
                                if (phone.AreaCode.Length > 0)
                                {
                                    customerModel.Fax = "(" + phone.AreaCode + ") " + phone.PhoneNumber;
                                }
                                else
                                {
                                    customerModel.Fax = phone.PhoneNumber;
                                }
                                break;
                            case EnumXeroContactPhoneNumberType.MOBILE:
                                // Country code and number are joined with no separator, and the
                                // area code is not used.
                                customerModel.Cellphone = phone.CountryCode + phone.PhoneNumber;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load list of Xero contact group links
        /// </summary>
        /// <param name="xeroContact"></param>
        /// <param name="customerModel"></param>
        private void LoadXeroContactGroupLinks(XeroContactModel xeroContact, CustomerModel customerModel)
        {
            // Always non-null, even with no links, so CategoryFiltersValid can call Contains on
            // it.
            customerModel.XeroContactGroupLinks = new List<string>();

            if (xeroContact.ContactGroupLinks != null && xeroContact.ContactGroupLinks.Count > 0)
            {
                foreach (XeroContactGroupLinkModel groupLink in xeroContact.ContactGroupLinks)
                {
                    customerModel.XeroContactGroupLinks.Add(groupLink.XeroContactGroupID);
                }
            }
        }

        /// <summary>
        /// Determine if the customer matches the category filters
        /// </summary>
        /// <param name="categoryFilters"></param>
        /// <param name="customerGroupLinks"></param>
        /// <returns></returns>
        private bool CategoryFiltersValid(List<int> categoryFilters, List<string> customerGroupLinks)
        {
            // Filters are OR-ed: one category that maps to a cached group the customer links to is
            // enough. An empty list gives false, but LoadPaged only calls this with at least one
            // filter.
            bool filtersValid = false;

            foreach (int categoryID in categoryFilters)
            {
                XeroContactGroupModel contactGroup = null;

                // Linear search from category ID to cached group; an ID with no cached group is
                // skipped.
                foreach (XeroContactGroupModel group in _xeroContactGroups)
                {
                    if (group.ContactGroupID == categoryID)
                    {
                        contactGroup = group;
                        break;
                    }
                }

                if (contactGroup != null && customerGroupLinks.Contains(contactGroup.XeroContactGroupID))
                {
                    //This is a valid filter
                    filtersValid = true;
                    break;
                }
            }

            return filtersValid;
        }

        /// <summary>
        /// Get a list of customers matching the paging criteria
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="searchValue"></param>
        /// <param name="searchType"></param>
        /// <param name="lastValue"></param>
        /// <param name="activeStateFilter"></param>
        /// <param name="categoryFilters"></param>
        /// <param name="statusOneFilter"></param>
        /// <param name="statusTwoFilter"></param>
        /// <param name="statusThreeFilter"></param>
        /// <returns></returns>
        public List<CustomerModel> LoadPaged(int pageSize, string searchValue, int searchType, string lastValue, int activeStateFilter, List<int> categoryFilters = null, int statusOneFilter = -1, int statusTwoFilter = -1, int statusThreeFilter = -1)
        {
            List<CustomerModel> customers = new List<CustomerModel>();
            ResponseStatus status;
            DataTable customerTable;
            Parameter paramSearchValue;

            bool queryValid = false;

            // Every query is limited to the configured tenant; the clause added below depends on
            // whether lastValue or searchValue is set.
            string llbQuery = "SELECT * FROM Contacts WHERE TenantID = @tenantID";

            //We will keeping adding to the parameter list
            List<Parameter> parameterList = new List<Parameter>();
            paramSearchValue = new Parameter("tenantID", XeroSetting.XeroTenantID, SqlDbType.VarChar);//Tenant ID
            parameterList.Add(paramSearchValue);

            #region last record query parameters
            // lastValue takes precedence over searchValue; both must be non-null, and an empty
            // string means not set. searchType values other than 0 or 1 add no condition and no
            // ORDER BY.
            if (lastValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0: //Credit Code Search                        
                        // The >= makes the next page start at the last listed code itself; the
                        // last-record filter in the loop drops it again.
                        llbQuery += " AND [ContactCode] >= @custCode ORDER BY [ContactCode]";
                        paramSearchValue = new Parameter("custCode", lastValue, SqlDbType.VarChar);
                        parameterList.Add(paramSearchValue);
                        break;
                    case 1: //Credit Description Search
                        llbQuery += " AND ContactName >= @custDesc ORDER BY ContactName";
                        paramSearchValue = new Parameter("custDesc", lastValue, SqlDbType.VarChar);
                        parameterList.Add(paramSearchValue);
                        break;
                }
            }
            #endregion
            #region search query  parameters
            else if (searchValue.Length > 0)
            {
                // A search value is a starting point, not a contains match: the list begins at the
                // first code or name at or after it in sort order.
                switch (searchType)
                {
                    case 0: //Credit Code Search                        
                        llbQuery += " AND [ContactCode] >= @custCode ORDER BY [ContactCode]";
                        paramSearchValue = new Parameter("custCode", searchValue, SqlDbType.VarChar);
                        parameterList.Add(paramSearchValue);
                        break;

                    case 1: //Credit Code Description Search
                        llbQuery += " AND ContactName >= @custDesc ORDER BY ContactName";
                        paramSearchValue = new Parameter("custDesc", searchValue, SqlDbType.VarChar);
                        parameterList.Add(paramSearchValue);
                        break;
                }
            }
            #endregion
            else
            {
                #region first record query
                // With neither value set, the whole tenant is read from the start.
                switch (searchType)
                {
                    case 0: //Credit Code Search
                        llbQuery += " ORDER BY [ContactCode]";
                        break;

                    case 1: //Credit Description Search
                        llbQuery += " ORDER BY ContactName";
                        break;
                }
                #endregion
            }

            // All matching rows are fetched at once; paging happens in the loop below, not in SQL.
            customerTable = GetRows(llbQuery, parameterList, out status);

            if (status.RequestSuccessful)
            {
                if (customerTable.Rows.Count > 0)
                {
                    // A value of 2 turns the active-state filter off, so customer details are not
                    // loaded; any other value loads them once for the page.
                    if (activeStateFilter != 2)
                    {
                        CacheCustomerDetails();
                    }

                    // Loaded before the loop because the category filter reads the cached groups.
                    CacheContactGroups();

                    foreach (DataRow row in customerTable.Rows)
                    {
                        // Checked before building a customer, so no lookup is spent on a row
                        // beyond the page. A name search keeps reading rows that share the last
                        // listed name, so that name is never split across two pages.
                        if (customers.Count >= pageSize && (searchType != 1 || customers.Count == 0 || TryParseHelper.TryParseString(row["ContactName"]).Trim().ToLower() != customers[customers.Count - 1].Description.Trim().ToLower()))
                        {
                            // Example, name search with pageSize 2 and names Ann, Bob, Bob, Cid:
                            // the second Bob is still read because it matches the last name
                            // listed, and Cid ends the loop with three customers. A code search of
                            // the same size stops after two, and a pageSize of 0 or less breaks on
                            // the first row.
                            break;
                        }

                        CustomerModel customer = GetCustomerInstanceFromDataRow(row);
                        // Each built row starts out valid; the filters below can only turn that
                        // off, and each runs only while the row is still valid.
                        queryValid = true;

                        #region Last record query filter
                        // Drops rows equal to lastValue, trimmed and case-insensitive: in a code
                        // search the last row of the previous page, and in a name search every
                        // contact with that name, all of which the previous page listed if
                        // lastValue was its last name.
                        if (lastValue.Length > 0)
                        {
                            switch (searchType)
                            {
                                case 0: //Credit Code Search                        
                                    if (customer.Code.Trim().ToLower() != lastValue.Trim().ToLower())
                                    {
                                        queryValid = true;
                                    }
                                    else
                                    {
                                        queryValid = false;
                                    }
                                    break;
                                case 1: //Credit Description Search
                                    if (customer.Description.Trim().ToLower() != lastValue.Trim().ToLower())
                                    {
                                        queryValid = true;
                                    }
                                    else
                                    {
                                        queryValid = false;
                                    }
                                    break;
                            }
                        }
                        #endregion

                        #region ActiveState filter
                        if (queryValid && activeStateFilter != 2)
                        {
                            // The int is cast straight to the enum, and the code is trimmed before
                            // the lookup.
                            queryValid = ActiveStateFilterValid(customer.Code.Trim(), (EnumRelationsActiveStateFilter)activeStateFilter);
                        }
                        #endregion

                        #region Category filter
                        // Customer group links are always a list here, because
                        // GetCustomerInstanceFromDataRow sets them for every row.
                        if (queryValid && categoryFilters != null && categoryFilters.Count > 0)
                        {
                            queryValid = CategoryFiltersValid(categoryFilters, customer.XeroContactGroupLinks);
                        }
                        #endregion

                        #region Status filters 1, 2, and 3
                        // -1 means a status filter is off; the block runs only if at least one
                        // status filter is set.
                        if (queryValid && (statusOneFilter != -1 || statusTwoFilter != -1 || statusThreeFilter != -1))
                        {
                            // Reloads the full status link list for every row that reaches this
                            // point.
                            CacheCustomerStatusLinkList();

                            if (statusOneFilter != -1)
                            {
                                queryValid = StatusOneFilterValid(customer.Code.Trim(), statusOneFilter);
                            }

                            // Status filters are AND-ed: each later check runs only while the row
                            // is still valid, so a customer must match every status filter given.
                            if (queryValid && statusTwoFilter != -1)
                            {
                                queryValid = StatusTwoFilterValid(customer.Code.Trim(), statusTwoFilter);
                            }

                            if (queryValid && statusThreeFilter != -1)
                            {
                                queryValid = StatusThreeFilterValid(customer.Code.Trim(), statusThreeFilter);
                            }
                        }
                        #endregion

                        if (queryValid)
                        {
                            customers.Add(customer);
                        }

                        // Reset for each row read; only the page-size check below can set it again
                        // when rows came back.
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
                //The database request failed
                _lastPage = true;
            }

            // Fewer customers than pageSize marks the last page, e.g. 13 of 20. Exactly pageSize
            // leaves it false, so the next call may come back empty.
            if (customers.Count < pageSize)
            {
                _lastPage = true;
            }

            // Reached on every path, including a failed query, before the list is returned.
            CloseConnection();
            return customers;
        }

        /// <summary>
        /// Reflects the most recent LoadPaged call; false before any call.
        /// </summary>
        public bool LastPage
        {
            get { return _lastPage; }
        }
    }
}
