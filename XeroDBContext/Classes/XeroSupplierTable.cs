/*
 * Serves paged supplier lists and enriches them for the calling client. Both public methods
 * normalise the paging inputs and hand row selection to a list class (XeroSupplierList or
 * XeroSupplierListRelations). They copy the page into a SupplierModels result, then add supplier
 * details and categories or linked objects depending on the client type. Property clients get
 * categories from SupplierCategoryTable, matched through supplier category services; other clients
 * get categories built from Xero contact groups. Exceptions inside the work are caught and
 * reported through the returned Response, and an empty page is reported as an error too.
 */
using SeldeMex.General;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using CaldeZo.Models;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace XeroDBContext.Classes
{
    public class XeroSupplierTable : XeroTable
    {
        #region -- Private Properties -- 

        /// <summary>
        /// Passed to the list classes that select the rows.
        /// </summary>
        private XeroSetting _xeroSetting;

        #endregion

        #region -- Constructors --

        public XeroSupplierTable(XeroSetting xeroSetting) : base(xeroSetting)
        {
            // Queries run through this instance leave the connection open until the caller calls
            // CloseConnection.
            KeepConnectionOpen = true;
            _xeroSetting = xeroSetting;
        }

        #endregion

        #region -- Private Methods --
        private void LoadSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            // Details are merged only when the company uses Zalvovia, and only for the Property and
            // Relations clients. Other clients get none.
            if (zalvoviaDataSet.UsesZalvovia)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Property)
                {
                    SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                    // Each helper table is closed right after it has loaded the details.
                    supplierTableProperty.LoadAllSupplierDetails(supplierModels);
                    supplierTableProperty.CloseConnection();
                }
                else if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations)
                {
                    SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                    supplierTableRelations.LoadAllSupplierDetails(supplierModels);
                    supplierTableRelations.CloseConnection();
                }
            }
        }

        private void LoadLinkedObjects(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            // None clients match categories to Xero group links. Relations clients load status
            // descriptions, status values and linked object instances. Any other client, Property
            // included, gets nothing here.
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case EnumZalvoviaClient.None:
                    SetSupplierCategoryInstances(supplierModels);
                    break;
                case EnumZalvoviaClient.Relations:
                    SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                    supplierTableRelations.LoadPersonStatusDescriptions(supplierModels);
                    supplierTableRelations.LoadPersonStatusValues(supplierModels);
                    supplierTableRelations.LoadLinkedObjectInstances(supplierModels);
                    supplierTableRelations.CloseConnection();
                    break;
            }
        }

        private void LoadSupplierCategories(SupplierModels supplierModels)
        {
            // Replaced on every call, so the result holds an empty list when there are no contact
            // groups.
            supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();
            XeroContactGroupsTable xeroContactGroupsTable = new XeroContactGroupsTable(XeroSetting);
            ArrayList contactGroups = xeroContactGroupsTable.GetContactGroups();

            if (contactGroups != null && contactGroups.Count > 0)
            {
                foreach (XeroContactGroupModel xeroContactGroup in contactGroups)
                {
                    SupplierCategoryModel xeroSupplierCategory = new SupplierCategoryModel()
                    {
                        Code = xeroContactGroup.ContactGroupID.ToString(),
                        Description = xeroContactGroup.GroupName,
                        XeroContactGroupID = xeroContactGroup.XeroContactGroupID
                    };

                    supplierModels.SupplierCategoryModelList.Add(xeroSupplierCategory);
                }
            }
        }

        private void LoadZalvoviaSupplierCategories(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            // The Property category list replaces any existing list rather than adding to it.
            SupplierCategoryModels zalvoviaSupplierCategories = new SupplierCategoryTable(zalvoviaDataSet).GetAllZalvoviaSupplierCategories();
            supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();

            foreach (SupplierCategoryModel zalvoviaSupplierCategory in zalvoviaSupplierCategories.SupplierCategoryModelList)
            {
                supplierModels.SupplierCategoryModelList.Add(zalvoviaSupplierCategory);
            }
        }

        private void SetSupplierCategoryInstances(SupplierModels supplierModels)
        {
            // Each supplier needs a non-null XeroContactGroupLinks list. It gets every category
            // whose Xero group ID is among its links, or an empty list.
            if (supplierModels.SupplierCategoryModelList != null
                && supplierModels.SupplierCategoryModelList.Count > 0
                && supplierModels.SupplierModelList != null)
            {
                foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                {
                    supplierModel.XeroSupplierCategoryInstances = new List<SupplierCategoryModel>();
                    foreach (SupplierCategoryModel supplierCategoryModel in supplierModels.SupplierCategoryModelList)
                    {
                        if (supplierModel.XeroContactGroupLinks.Contains(supplierCategoryModel.XeroContactGroupID))
                        {
                            supplierModel.XeroSupplierCategoryInstances.Add(supplierCategoryModel);
                        }
                    }
                }
            }
        }

        private void SetZalvoviaSupplierCategoryInstances(SupplierModels supplierModels, List<SupplierCategoryService> supplierCategoryServices)
        {
            if (supplierModels.SupplierCategoryModelList != null 
                && supplierModels.SupplierCategoryModelList.Count > 0 
                && supplierModels.SupplierModelList != null)
            {
                foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                {
                    // When a supplier has no category service, the code '0' is looked up instead.
                    string categoryCode = "0";

                    List<SupplierCategoryService> supplierServices = supplierCategoryServices
                        .Where(c => c.SuppCode.Trim().ToLower() == supplierModel.Code.Trim().ToLower())
                        .ToList();

                    if (supplierServices.Count > 0)
                    {
                        // With several services the last one wins: codes 3 then 7 give the
                        // category with code 7.
                        foreach (SupplierCategoryService supplierService in supplierServices)
                        {
                            categoryCode = supplierService.CategoryCode;
                        }
                    }

                    // Null when no category has that code, compared trimmed and ignoring case.
                    supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList
                        .Find(c => c.Code.Trim().ToLower() == categoryCode.Trim().ToLower());
                }
            }
        }

        #endregion

        #region -- Public Methods --

        /* Supplier Ledger Suppliers */
        public SupplierModels GetSuppliersPaged(ZalvoviaDataSet zalvoviaDataSet, 
            bool loadDetails,
            bool loadLinkedObjects,
            int pageSize = 0, 
            string searchValue = "", 
            int searchType = -1, 
            string lastValue = "",
            List<string> categoryFilters = null)
        {
            // Stays null unless the client is Property; only the Property branches below read it.
            List<SupplierCategoryService> supplierCategoryServices = null;
            SupplierModels supplierModels = new SupplierModels();
            ResponseStatus response = new ResponseStatus();

            try
            {
                // (Only for Zalvovia Property clients) Load supplier category services before executing the main query so
                // the big query datareader connection isn't interrupted.
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Property)
                {
                    SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                    supplierCategoryServices = supplierTableProperty.GetSupplierCategoriesServices("");
                    supplierTableProperty.CloseConnection();
                }

                // 'none' or a negative search type clears the search. A missing page size also
                // clears lastValue, so paging restarts from the first row. Kept values are
                // upper-cased and trimmed.
                if (searchValue == "none" || searchType < 0)
                {
                    searchValue = "";
                }
                else
                {
                    searchValue = searchValue.ToUpper().Trim();
                }

                if (lastValue == "none" || pageSize <= 0)
                {
                    lastValue = "";
                }
                else
                {
                    lastValue = lastValue.ToUpper().Trim();
                }

                // Example: pageSize 0 becomes 20, and the lastValue check above has already
                // dropped the last value.
                if (pageSize <= 0)
                {
                    pageSize = 20;
                }

                // Load details to enable filtering by Category.
                XeroSupplierList xeroSupplierList = new XeroSupplierList(_xeroSetting);
                // The category filters here are strings; they are passed with the Property
                // category services to the list class.
                List<SupplierModel> suppliers = xeroSupplierList.LoadPaged(
                    pageSize,
                    searchValue,
                    searchType,
                    lastValue,
                    categoryFilters,
                    supplierCategoryServices);

                if (suppliers.Count > 0)
                {
                    foreach (SupplierModel supplierModel in suppliers)
                    {
                        supplierModels.SupplierModelList.Add(supplierModel);
                    }

                    // Details are merged only when asked for, and only when the page is not empty.
                    if (loadDetails)
                    {
                        LoadSupplierDetails(zalvoviaDataSet, supplierModels);
                    }

                    supplierModels.ServerPageSize = pageSize;
                    // LastPage comes from the list class, and ServerPageSize echoes the page size
                    // actually used.
                    supplierModels.LastPage = xeroSupplierList.LastPage;
                }
                else
                {
                    // An empty page turns into a failed request once RequestSuccessful is computed
                    // below.
                    response.ResponseError = "No suppliers found.";
                    supplierModels.LastPage = true;
                }

                // Runs even for an empty page, so the category list is still returned.
                if (loadLinkedObjects)
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Property)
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

                xeroSupplierList.CloseConnection();
            }
            catch (System.Exception ex)
            {
                // Whatever was gathered before the exception stays in the result.
                response.ResponseError = "Error loading suppliers: " + ex.Message;
            }

            // Success means no error text was set, either by an exception or by an empty page.
            response.RequestSuccessful = response.ResponseError.Length == 0;
            supplierModels.Response = response;

            return supplierModels;
        }

        /// <summary>
        /// Follows the same normalisation and response rules as GetSuppliersPaged, but always loads
        /// details, categories and linked objects. Its filters are numeric: category IDs, active
        /// state, and three status values where -1 switches a filter off.
        /// </summary>
        public SupplierModels GetRelationsSuppliersPaged(
            ZalvoviaDataSet zalvoviaDataSet,
            int pageSize = 0,
            string searchValue = "",
            int searchType = -1,
            string lastValue = "",
            List<int> categoryFilters = null,
            int activeStateFilter = 0,
            int statusOneFilter = -1,
            int statusTwoFilter = -1,
            int statusThreeFilter = -1)
        {
            SupplierModels supplierModels = new SupplierModels();
            ResponseStatus response = new ResponseStatus();

            try
            {
                if (searchValue == "none" || searchType < 0)
                {
                    searchValue = "";
                }
                else
                {
                    searchValue = searchValue.ToUpper().Trim();
                }

                if (lastValue == "none" || pageSize <= 0)
                {
                    lastValue = "";
                }
                else
                {
                    lastValue = lastValue.ToUpper().Trim();
                }

                if (pageSize <= 0)
                {
                    pageSize = 20;
                }

                XeroSupplierListRelations xeroSupplierListRelations = new XeroSupplierListRelations(zalvoviaDataSet, _xeroSetting);
                List<SupplierModel> suppliers = xeroSupplierListRelations.LoadPaged(
                    pageSize,
                    searchValue,
                    searchType,
                    lastValue,
                    activeStateFilter,
                    categoryFilters,
                    statusOneFilter,
                    statusTwoFilter,
                    statusThreeFilter);

                if (suppliers.Count > 0)
                {
                    foreach (SupplierModel supplierModel in suppliers)
                    {
                        supplierModels.SupplierModelList.Add(supplierModel);
                    }

                    // Always called here; LoadSupplierDetails still skips clients that don't use
                    // Zalvovia or are neither Property nor Relations.
                    LoadSupplierDetails(zalvoviaDataSet, supplierModels);
                    supplierModels.ServerPageSize = pageSize;
                    supplierModels.LastPage = xeroSupplierListRelations.LastPage;
                }
                else
                {
                    response.ResponseError = "No suppliers found.";
                    supplierModels.LastPage = true;
                }

                // Runs even for an empty page, whatever the client type.
                LoadSupplierCategories(supplierModels);
                LoadLinkedObjects(zalvoviaDataSet, supplierModels);
                xeroSupplierListRelations.CloseConnection();
            }
            catch (System.Exception ex)
            {
                response.ResponseError = "Error loading suppliers: " + ex.Message;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;
            supplierModels.Response = response;

            return supplierModels;
        }

        #endregion
    }
}
