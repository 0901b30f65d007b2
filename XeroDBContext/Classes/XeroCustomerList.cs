/*
 * Pages through the Contacts rows of one Xero tenant and turns them into CustomerModel objects for
 * a customer list. LoadPaged builds one parameterised query ordered by contact code or name,
 * starting at a last-seen or search value, and runs it through the base GetRows. It then builds
 * customers row by row, looking up each full contact for addresses, phones, user fields and group
 * links. Rows equal to the last-seen value or outside the category filters are dropped, reading
 * stops once the page is full, and LastPage reports how the latest call ended.
 */
using ObveTia.Classes;
using CaldeZo.Models;
using System.Collections;
using System.Collections.Generic;
using CaldeZo.Tables;
using System.Data;
using SeldeMex.General;
using System.Linq;
using SeldeMex.Relations;

namespace XeroDBContext.Classes
{
    public class XeroCustomerList : XeroTable
    {
        /// <summary>
        /// Filled by CacheContactGroups inside LoadPaged before any row is filtered;
        /// CategoryFiltersValid reads it, so it only holds groups after a call that returned rows.
        /// </summary>
        ArrayList _xeroContactGroups; //Cached list of Xero contact groups
        /// <summary>
        /// Set by LoadPaged: true after a failed query, an empty result or a page with fewer
        /// customers than requested, and left false after a page that reached the requested size.
        /// </summary>
        bool _lastPage; //'True' when page has returned all contacts

        public XeroCustomerList(XeroSetting xeroSetting) : base(xeroSetting)
        {
            _lastPage = false;
            KeepConnectionOpen = true;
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
            // Re-read from the database on each LoadPaged call that returns rows, so group changes
            // show up on the next page.
            XeroContactGroupsTable contactGroups = new XeroContactGroupsTable(XeroSetting);
            _xeroContactGroups = contactGroups.GetContactGroups();
        }

        /// <summary>
        /// Create a customer model initialized from the information in a data row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private CustomerModel GetCustomerInstanceFromDataRow(DataRow row)
        {
            // Code, name and email come from the paged query row; everything else comes from a
            // second lookup of the same contact by its code.
            CustomerModel customer = new CustomerModel() { Code = TryParseHelper.TryParseString(row["ContactCode"]), Description = TryParseHelper.TryParseString(row["ContactName"]), Email = TryParseHelper.TryParseString(row["EmailAddress"]) };
            // A new contacts table is created and initialized for every row read, including rows
            // the filters later drop, so a page costs one contact lookup per row on top of the
            // paged query.
            ContactsTable contactsTable = new ContactsTable();
            contactsTable.Initialize(GetXeroDBCredentials());
            // The lookup uses the same tenant ID as the paged query, so the code is resolved
            // within that tenant.
            XeroContactModel contact = contactsTable.GetContactByCode(customer.Code, XeroSetting.XeroTenantID, true, true, true);
            // The five user-defined fields are kept in order, field 1 first.
            customer.UserFields = new List<string>() { contact.CustUserDefinedField1, contact.CustUserDefinedField2, contact.CustUserDefinedField3, contact.CustUserDefinedField4, contact.CustUserDefinedField5 };//Contact User fields
            LoadCustomerPostalAddress(contact, customer);
            LoadCustomerDeliveryAddress(contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.PHONE, contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.FAX, contact, customer);
            LoadPhoneNumber(EnumXeroContactPhoneNumberType.MOBILE, contact, customer);
            // Group links must be in place before LoadPaged runs CategoryFiltersValid, which reads
            // customer.XeroContactGroupLinks.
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
            // Address keeps whatever value CustomerModel gives it when the contact has no
            // addresses or no valid POBOX entry.
            if (xeroContact.ContactAddresses != null && xeroContact.ContactAddresses.Count > 0)
            {
                foreach (XeroContactAddressModel address in xeroContact.ContactAddresses)//Find the POBOX address - there should only be one
                {
                    // The loop does not stop at the first match, so if several valid POBOX
                    // addresses exist the last one wins.
                    if (address.AddressType == EnumXeroContactAddressType.POBOX && address.ValidContactAddress())
                    {
                        // Five entries: address lines one to four, then the city.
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
                foreach (XeroContactAddressModel address in xeroContact.ContactAddresses)//Find the STREET address - there should only be one
                {
                    // Same rule as the postal address, for the STREET type: the last valid match
                    // is kept, otherwise DeliveryAddress is left untouched.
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
            // Called once per phone type; each call only sets the field for its own type, and a
            // later valid entry of that type overwrites an earlier one.
            if (xeroContact.ContactPhoneNumbers != null && xeroContact.ContactPhoneNumbers.Count > 0)
            {
                foreach (XeroContactPhoneNumberModel phone in xeroContact.ContactPhoneNumbers)//Find the phone number - there should only one phone number of each type
                {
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
                                // Country code and number are joined with no separator, e.g. "27"
                                // and "821234567" give "27821234567", and the area code is not
                                // used.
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
            // Always a non-null list, even when the contact has no links, so the Contains check in
            // CategoryFiltersValid can run on it.
            customerModel.XeroContactGroupLinks = new List<string>();

            if (xeroContact.ContactGroupLinks != null && xeroContact.ContactGroupLinks.Count > 0)
            {
                foreach (XeroContactGroupLinkModel groupLink in xeroContact.ContactGroupLinks)
                {
                    // Stores Xero group ID strings, which CategoryFiltersValid compares with
                    // XeroContactGroupID of the cached groups.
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
            // Filters are OR-ed: the customer passes as soon as one category maps to a cached
            // group it links to. With filters 4 and 9, where group 4 is not linked but group 9 is,
            // the result is true. An empty filter list gives false, but LoadPaged only calls this
            // with at least one filter.
            bool filtersValid = false;

            foreach (int categoryID in categoryFilters)
            {
                XeroContactGroupModel contactGroup = null;

                // Maps the integer category ID to its group by a linear search of the cached
                // groups; an ID with no cached group is skipped.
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
        /// /// <param name="categoryFilters"></param>
        /// <returns></returns>
        public List<CustomerModel> LoadPaged(int pageSize, string searchValue, int searchType, string lastValue, List<int> categoryFilters = null)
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
            // string means not set. For searchType values other than 0 or 1 no condition and no
            // ORDER BY are added.
            if (lastValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0: //Credit Code Search                        
                        // The >= makes the next page start at the last listed code itself; the
                        // last-record filter in the loop drops that row again.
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
                // A search value is a starting point, not a contains match: rows with code or name
                // >= the value are read, so the list begins at the first entry at or after it in
                // sort order.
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
                // With neither value set, the whole tenant is read from the start, ordered by code
                // or name.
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

            // All matching rows are fetched at once; paging is done by the loop below stopping at
            // pageSize, not in SQL.
            customerTable = GetRows(llbQuery, parameterList, out status);

            if (status.RequestSuccessful)
            {
                if (customerTable.Rows.Count > 0)
                {
                    
                    // Contact groups are loaded only when there are rows, and before the loop,
                    // because the category filter reads them.
                    CacheContactGroups();

                    foreach (DataRow row in customerTable.Rows)
                    {
                        // Checked before building the next customer, so no lookup is spent on a
                        // row that would not fit the page.
                        // When paging by name the page is closed only at a change of name, so
                        // contacts sharing the last name are never split across pages.
                        if (customers.Count >= pageSize && (searchType != 1 || customers.Count == 0 || TryParseHelper.TryParseString(row["ContactName"]).Trim().ToLower() != customers[customers.Count - 1].Description.Trim().ToLower()))
                        {
                            // Example, name search with pageSize 2 and names Ann, Bob, Bob, Cid:
                            // Ann and Bob fill the page, the second Bob is still read because it
                            // matches the last name listed, and Cid ends the loop with three
                            // customers. A code search with the same size stops after two. A
                            // pageSize of 0 or less breaks on the first row.
                            break;
                        }

                        CustomerModel customer = GetCustomerInstanceFromDataRow(row);
                        // Each built row starts out valid; the filters below can only turn that
                        // off.
                        queryValid = true;

                        #region Last record query filter
                        // Drops rows equal to lastValue, compared trimmed and case-insensitively.
                        // In a code search this is the previous page's last row, which the >=
                        // query returns again. In a name search it is every contact with that
                        // name, all of which the previous page listed if lastValue was its last
                        // name.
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

                        #region Category filter
                        // Skipped once a row is already rejected, so the group matching only runs
                        // for rows still valid.
                        if (queryValid && categoryFilters != null && categoryFilters.Count > 0)
                        {
                            queryValid = CategoryFiltersValid(categoryFilters, customer.XeroContactGroupLinks);
                        }
                        #endregion

                        if (queryValid)
                        {
                            customers.Add(customer);
                        }

                        // Reset for each row read, so only the page-size check below can set it
                        // again when rows came back.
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

            // Any page with fewer customers than requested counts as the last, e.g. pageSize 20
            // with 13 customers. Exactly pageSize customers leaves it false, so the next call may
            // return an empty page.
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
