/*
 * Serves pages of Xero customers to callers and attaches extra data to them in stages. Each paging
 * method first normalises its search and continuation inputs, then reads one page through a list
 * class. It may then enrich the page with client-specific details, the tenant's contact groups as
 * customer categories, and per-customer linked data. The category list must be built before the
 * linked-object step runs, because the Novplan and SupportDesk paths match customers against that
 * list. Each public method reports its outcome through a ResponseStatus on the returned
 * CustomerModels instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using CaldeZo.Models;
using CaldeZo.Tables;

namespace XeroDBContext.Classes
{
    public class XeroCustomerTable : XeroTable
    {
        private XeroSetting _xeroSetting;

        /// <summary>
        /// Sets the base class's KeepConnectionOpen flag and keeps its own copy of the settings.
        /// The paging methods use this copy, while LoadCustomerCategories uses the base's
        /// XeroSetting property; both come from the same constructor argument.
        /// </summary>
        public XeroCustomerTable(XeroSetting xeroSetting) : base(xeroSetting)
        {
            KeepConnectionOpen = true;
            _xeroSetting = xeroSetting;
        }
        
        #region Load Methods

        /// <summary>
        /// Details are only loaded when the data set uses Zalvovia; each client type has its own
        /// table class, and its connection is closed right after loading.
        /// </summary>
        private void LoadCustomerDetails(ZalvoviaDataSet zalvoviaDataSet, CustomerModels customerModels)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.Novplan:
                        SeldeMex.Property.CustomerTableProperty customerTableProperty = new SeldeMex.Property.CustomerTableProperty(zalvoviaDataSet);
                        customerTableProperty.LoadAllCustomerDetails(customerModels);
                        customerTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.Relations:
                        SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                        customerTableRelations.LoadAllCustomerDetails(customerModels);
                        customerTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike LoadCustomerDetails, this does not check UsesZalvovia; it branches on the client
        /// ID alone. Relations loads status descriptions, status values and linked object instances
        /// on its own connection and then closes it. Novplan and SupportDesk instead use the
        /// already loaded categories, so LoadCustomerCategories must run first. Any other client ID
        /// changes nothing.
        /// </summary>
        private void LoadLinkedObjects(ZalvoviaDataSet zalvoviaDataSet, CustomerModels customerModels)
        {
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case EnumZalvoviaClient.Relations:
                    SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                    customerTableRelations.LoadPersonStatusDescriptions(customerModels);
                    customerTableRelations.LoadPersonStatusValues(customerModels);
                    customerTableRelations.LoadLinkedObjectInstances(customerModels);
                    customerTableRelations.CloseConnection();
                    break;
                case EnumZalvoviaClient.Novplan:
                case EnumZalvoviaClient.SupportDesk:
                    SetCustomerCategoryInstances(customerModels);
                    break;
            }
        }

        /// <summary>
        /// Replaces any existing category list with a new empty one, even when the contact-group
        /// query returns null or an empty list. Each entry's Code is the group's ContactGroupID as
        /// text, and it keeps the XeroContactGroupID that is later used for matching.
        /// </summary>
        private void LoadCustomerCategories(CustomerModels customerModels)
        {
            customerModels.CustomerCategoryModelList = new List<CustomerCategoryModel>();

            XeroContactGroupsTable xeroContactGroupsTable = new XeroContactGroupsTable(XeroSetting);
            System.Collections.ArrayList xeroContactGroups = xeroContactGroupsTable.GetContactGroups();
            if (xeroContactGroups != null && xeroContactGroups.Count > 0)
            {
                foreach (XeroContactGroupModel xeroContactGroup in xeroContactGroups)
                {
                    CustomerCategoryModel customerCategory = new CustomerCategoryModel{Code = xeroContactGroup.ContactGroupID.ToString(), Description = xeroContactGroup.GroupName, XeroContactGroupID = xeroContactGroup.XeroContactGroupID};
                    customerModels.CustomerCategoryModelList.Add(customerCategory);
                }
            }
        }

        /// <summary>
        /// Gives each customer its own new list of the categories whose XeroContactGroupID appears
        /// in that customer's XeroContactGroupLinks. For example, links [5, 7] against categories
        /// with group IDs 5, 6 and 7 give instances for 5 and 7. If there are no categories,
        /// customers' existing instance lists are left untouched rather than cleared.
        /// </summary>
        private void SetCustomerCategoryInstances(CustomerModels customerModels)
        {
            if (customerModels.CustomerCategoryModelList != null && customerModels.CustomerCategoryModelList.Count > 0 && customerModels.CustomerModelList != null)
            {
                foreach (CustomerModel customerModel in customerModels.CustomerModelList)
                {
                    customerModel.XeroCustomerCategoryInstances = new List<CustomerCategoryModel>();
                    foreach (CustomerCategoryModel customerCategoryModel in customerModels.CustomerCategoryModelList)
                    {
                        if (customerModel.XeroContactGroupLinks.Contains(customerCategoryModel.XeroContactGroupID))
                        {
                            customerModel.XeroCustomerCategoryInstances.Add(customerCategoryModel);
                        }
                    }
                }
            }
        }
        #endregion

        #region Get By Criteria Methods

        /// <summary>
        /// Collects one page of customers and, depending on the flags, adds details and linked
        /// objects. An empty page is reported as an error ("No customers found.") with LastPage set
        /// to true. Any exception is turned into an error message, and RequestSuccessful is true
        /// only when no error text was set.
        /// </summary>
        public CustomerModels GetCustomersPaged(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, bool loadLinkedObjects, int pageSize = 0, string searchValue = "", int searchType = -1, string lastValue = "", List<int> categoryFilters = null)
        {
            CustomerModels customerModels = new CustomerModels();
            ResponseStatus responseStatus = new ResponseStatus();
            try
            {
                // The literal "none" and a negative search type both mean no search. A
                // continuation value is dropped when the page size is not positive, so the default
                // size always starts at the first page. For example, pageSize 0 with lastValue
                // "abc" becomes pageSize 20 with lastValue "".
                if (searchValue == "none" || searchType < 0) searchValue = "";
                else searchValue = searchValue.ToUpper().Trim();
                if (lastValue == "none" || pageSize <= 0) lastValue = "";
                else lastValue = lastValue.ToUpper().Trim();
                if (pageSize <= 0) pageSize = 20;

                XeroCustomerList xeroCustomerList = new XeroCustomerList(_xeroSetting);
                List<CustomerModel> xeroCustomers = xeroCustomerList.LoadPaged(pageSize, searchValue, searchType, lastValue, categoryFilters);
                if (xeroCustomers.Count > 0)
                {
                    foreach (CustomerModel model in xeroCustomers)
                    {
                        customerModels.CustomerModelList.Add(model);
                    }

                    // Details are attached only when at least one customer was found.
                    // ServerPageSize reports the effective size after the default of 20 has been
                    // applied.
                    if (loadDetails)
                    {
                        LoadCustomerDetails(zalvoviaDataSet, customerModels);
                    }
                    customerModels.ServerPageSize = pageSize;
                    customerModels.LastPage = xeroCustomerList.LastPage;
                }
                else
                {
                    responseStatus.ResponseError = "No customers found.";
                    customerModels.LastPage = true;
                }

                // This runs even when no customers were found, so the category list is still
                // filled for an empty page.
                if (loadLinkedObjects)
                {
                    LoadCustomerCategories(customerModels);
                    LoadLinkedObjects(zalvoviaDataSet, customerModels);
                }

                xeroCustomerList.CloseConnection();
            }
            catch (Exception ex)
            {
                responseStatus.ResponseError = "Error loading customers: " + ex.Message;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerModels.Response = responseStatus;
            return customerModels;
        }

        /// <summary>
        /// This variant for Relations clients reads the page through XeroCustomerListRelations,
        /// which also filters on active state and three status values. It always loads details,
        /// categories and Relations linked data, with no flags and no check of the client ID. The
        /// input normalisation and error reporting are the same as in GetCustomersPaged.
        /// </summary>
        public CustomerModels GetRelationsCustomersPaged(ZalvoviaDataSet zalvoviaDataSet, int pageSize = 0,
            string searchValue = "", int searchType = -1, string lastValue = "", List<int> categoryFilters = null,
            int activeStateFilter = 0, int statusOneFilter = -1, int statusTwoFilter = -1, int statusThreeFilter = -1)
        {
            CustomerModels customerModels = new CustomerModels();
            ResponseStatus responseStatus = new ResponseStatus();
            try
            {
                if (searchValue == "none" || searchType < 0) searchValue = "";
                else searchValue = searchValue.ToUpper().Trim();
                if (lastValue == "none" || pageSize <= 0) lastValue = "";
                else lastValue = lastValue.ToUpper().Trim();
                if (pageSize <= 0) pageSize = 20;

                XeroCustomerListRelations xeroCustomerList = new XeroCustomerListRelations(zalvoviaDataSet, _xeroSetting);
                List<CustomerModel> xeroCustomers = xeroCustomerList.LoadPaged(pageSize, searchValue, searchType, lastValue, activeStateFilter, categoryFilters, statusOneFilter, statusTwoFilter, statusThreeFilter);
                if (xeroCustomers.Count > 0)
                {
                    foreach (CustomerModel model in xeroCustomers)
                    {
                        customerModels.CustomerModelList.Add(model);
                    }

                    LoadCustomerDetails(zalvoviaDataSet, customerModels);
                    customerModels.ServerPageSize = pageSize;
                    customerModels.LastPage = xeroCustomerList.LastPage;
                }
                else
                {
                    responseStatus.ResponseError = "No customers found.";
                    customerModels.LastPage = true;
                }

                // Categories and the Relations status and linked-object data are loaded even for
                // an empty page, each Relations step on its own connection that is closed right
                // after.
                LoadCustomerCategories(customerModels);

                SeldeMex.Relations.CustomerTableRelations customerTableRelations = new SeldeMex.Relations.CustomerTableRelations(zalvoviaDataSet);
                customerTableRelations.LoadPersonStatusDescriptions(customerModels);
                customerTableRelations.LoadPersonStatusValues(customerModels);
                customerTableRelations.LoadLinkedObjectInstances(customerModels);
                customerTableRelations.CloseConnection();

                xeroCustomerList.CloseConnection();
            }
            catch (Exception ex)
            {
                responseStatus.ResponseError = "Error loading customers: " + ex.Message;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerModels.Response = responseStatus;
            return customerModels;
        }

        #endregion
    }
}
