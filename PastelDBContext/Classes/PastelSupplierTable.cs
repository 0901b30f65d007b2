/*
 * Loads suppliers from the company selected in CompanyManager through the SDK's supplier list
 * types and maps each Supplier to a SupplierModel with trimmed text fields. Then, depending on the
 * client ID in the ZalvoviaDataSet, it adds detail records, categories and linked objects from
 * helper tables. The public loads build the whole model list first and then run the detail loaders
 * over the finished list. After that they load a category list into SupplierModels, and only then
 * resolve each supplier's CategoryInstance against it. Helper tables are opened for one step and
 * closed with CloseConnection straight after. The company category tables are built with
 * companyConnected true, so they reuse the current company instead of selecting it again.
 */
using SeldeMex.General;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using Zalvovia.NovPasSDK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PastelDBContext.Classes
{
    public class PastelSupplierTable : PastelTable
    {
        public PastelSupplierTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }

        #region reads
        /// <summary>
        /// Creates the empty model that GetInstance fills. With loadDetails set, it also adds the
        /// client's detail object and a fresh AccountingInfo. GetInstance passes its own
        /// loadDetails here and later writes credit and print settings into that AccountingInfo,
        /// which exists only on this path.
        /// </summary>
        private SupplierModel NewSupplierModel(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            SupplierModel supplierModel = new SupplierModel();

            if (loadDetails)
            {
                SetDetailsInstance(zalvoviaDataSet, supplierModel);

                supplierModel.AccountingInfo = new SupplierAccountingInfo();
            }

            return supplierModel;
        }

        /// <summary>
        /// Only the ObtaLor and Links clients get a details object, and an existing one is kept.
        /// Every other client is left without one, so code that reads these instances must handle
        /// that.
        /// </summary>
        private void SetDetailsInstance(ZalvoviaDataSet zalvoviaDataSet, SupplierModel supplierModel)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.ID02_ObtaLor:
                        if (supplierModel.SupplierDetailsPropertyInstance == null)
                        {
                            supplierModel.SupplierDetailsPropertyInstance = new SupplierDetailsProperty();
                        }
                        break;
                    case EnumZalvoviaClient.ID44_Links:
                        if (supplierModel.SupplierDetailsRelationsInstance == null)
                        {
                            supplierModel.SupplierDetailsRelationsInstance = new SupplierDetailsRelations();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps one SDK supplier onto a new model. Text fields are trimmed, so a padded code such
        /// as "ACME  " comes back as "ACME". The numeric Category and the two print-or-email
        /// settings are cast to int.
        /// </summary>
        private SupplierModel GetInstance(Supplier pastelSupplier, ZalvoviaDataSet zalvoviaDataSet, bool loadDetails)
        {
            SupplierModel supplierModel = NewSupplierModel(zalvoviaDataSet, loadDetails);

            supplierModel.Code = pastelSupplier.Code.Trim();

            supplierModel.Description = pastelSupplier.Description.Trim();

            supplierModel.Category = (int)pastelSupplier.Category;

            LoadPostalAddress(pastelSupplier, supplierModel);

            LoadUDFValues(pastelSupplier, supplierModel);

            LoadDeliveryAddress(pastelSupplier, supplierModel);

            supplierModel.Cellphone = pastelSupplier.Cellphone.Trim();

            supplierModel.Telephone = pastelSupplier.Telephone.Trim();

            supplierModel.Email = pastelSupplier.Email.Trim();

            supplierModel.Fax = pastelSupplier.Fax.Trim();

            // These are set only when loadDetails is true, because only then did NewSupplierModel
            // create an AccountingInfo to write into.
            if (loadDetails)
            {
                //AccountingInfo
                supplierModel.AccountingInfo.CreditLimit = pastelSupplier.CreditLimit;
                supplierModel.AccountingInfo.StatPrintOrEmail = (int)pastelSupplier.StatPrintOrEmail;
                supplierModel.AccountingInfo.DocPrintOrEmail = (int)pastelSupplier.DocPrintOrEmail;

            }

            return supplierModel;
        }

        /// <summary>
        /// The five postal lines are always stored in order, with blank ones kept as empty strings,
        /// so list position i holds address line i + 1.
        /// </summary>
        private void LoadPostalAddress(Supplier pastelSupplier, SupplierModel supplierModel)
        {
            supplierModel.Address = new List<string>
            {
                pastelSupplier.PostalAddress1.Trim(),
                pastelSupplier.PostalAddress2.Trim(),
                pastelSupplier.PostalAddress3.Trim(),
                pastelSupplier.PostalAddress4.Trim(),
                pastelSupplier.PostalAddress5.Trim()
            };
        }

        /// <summary>
        /// Uses the same fixed five-line layout as the postal address, stored separately in
        /// DeliveryAddress.
        /// </summary>
        private void LoadDeliveryAddress(Supplier pastelSupplier, SupplierModel supplierModel)
        {

            supplierModel.DeliveryAddress = new List<string>
            {
                pastelSupplier.DeliveryAddress1.Trim(),
                pastelSupplier.DeliveryAddress2.Trim(),
                pastelSupplier.DeliveryAddress3.Trim(),
                pastelSupplier.DeliveryAddress4.Trim(),
                pastelSupplier.DeliveryAddress5.Trim()
            };
        }

        /// <summary>
        /// UserDefined01 to UserDefined05 are placed at positions 0 to 4 of UserFields, trimmed.
        /// Empty values are kept so that each field stays at a fixed position.
        /// </summary>
        private void LoadUDFValues(Supplier pastelSupplier, SupplierModel supplierModel)
        {
            supplierModel.UserFields = new List<string>
            {
                pastelSupplier.UserDefined01.Trim(),
                pastelSupplier.UserDefined02.Trim(),
                pastelSupplier.UserDefined03.Trim(),
                pastelSupplier.UserDefined04.Trim(),
                pastelSupplier.UserDefined05.Trim()
            };
        }
        #endregion reads

        #region loads
        /// <summary>
        /// Reads the company's supplier categories through PastelSupplierCategoryTable, passing
        /// true so it reuses the company already selected. On a failed response an empty list is
        /// stored instead of null, which makes SetSupplierCategoryInstances skip matching.
        /// </summary>
        private void LoadSupplierCategories(SupplierModels supplierModels)
        {
            PastelSupplierCategoryTable pastelSupplierCategoryTable = new PastelSupplierCategoryTable(this.CompanyDataPath, true);
            SupplierCategoryModels supplierCategoryModels = pastelSupplierCategoryTable.GetAllSupplierCategories();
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
        /// Reads categories from the Zalvovia side. The response status is not checked; whatever
        /// list comes back is copied item by item into a new list, which replaces any list already
        /// on supplierModels.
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
        /// Resolves the category for one supplier from its numeric Category. On success, the nested
        /// Response is cleared before the category is attached. On failure, CategoryInstance is
        /// left unchanged.
        /// </summary>
        private void LoadSingleSupplierCategory(SupplierModel supplierModel)
        {
            PastelSupplierCategoryTable pastelSupplierCategoryTable = new PastelSupplierCategoryTable(this.CompanyDataPath, true);
            SupplierCategoryModel supplierCategoryModel = pastelSupplierCategoryTable.GetSupplierCategoryByID(supplierModel.Category);
            if (supplierCategoryModel.Response.RequestSuccessful)
            {
                supplierCategoryModel.Response = null;
                supplierModel.CategoryInstance = supplierCategoryModel;
            }
        }

        /// <summary>
        /// Connections are closed after each bulk load. Clients other than ObtaLor and Links get
        /// no extra details.
        /// </summary>
        private void LoadSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.ID02_ObtaLor:
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);

                        supplierTableProperty.LoadAllSupplierDetails(supplierModels);

                        supplierTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.ID44_Links:
                        SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);

                        supplierTableRelations.LoadAllSupplierDetails(supplierModels);

                        supplierTableRelations.CloseConnection();
                        break;
                }
            }
        }

        private void LoadSingleSupplierDetails(ZalvoviaDataSet zalvoviaDataSet, SupplierModel supplierModel)
        {
            if (zalvoviaDataSet.UsesZalvovia)
            {
                switch (zalvoviaDataSet.ZalvoviaClientID)
                {
                    case EnumZalvoviaClient.ID02_ObtaLor:
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);

                        supplierTableProperty.LoadSingleSupplierDetails(supplierModel);

                        supplierTableProperty.CloseConnection();
                        break;
                    case EnumZalvoviaClient.ID44_Links:
                        SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);

                        supplierTableRelations.LoadSingleSupplierDetails(supplierModel);

                        supplierTableRelations.CloseConnection();
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike the detail loaders, this does not check UsesZalvovia. Essential Links relies on
        /// SupplierCategoryModelList, so the categories must be loaded before this runs.
        /// </summary>
        private void LoadLinkedObjects(ZalvoviaDataSet zalvoviaDataSet, SupplierModels supplierModels)
        {
            // Any other client ID, including ObtaLor, matches no case, so nothing is loaded here.
            switch (zalvoviaDataSet.ZalvoviaClientID)
            {
                case EnumZalvoviaClient.ID14_Essential_Links:
                    SetSupplierCategoryInstances(supplierModels);
                    break;
                case EnumZalvoviaClient.ID44_Links:
                    // For Links, status descriptions, status values and linked object instances
                    // are loaded in that order on one helper table, whose connection is closed at
                    // the end.
                    SupplierTableRelations supplierTableRelations = new SupplierTableRelations(zalvoviaDataSet);
                    supplierTableRelations.LoadPersonStatusDescriptions(supplierModels);
                    supplierTableRelations.LoadPersonStatusValues(supplierModels);
                    supplierTableRelations.LoadLinkedObjectInstances(supplierModels);
                    supplierTableRelations.CloseConnection();
                    break;
            }
        }

        /// <summary>
        /// Gives each supplier the first category whose Code, passed through TryParseInt, equals
        /// the supplier's Category. List.Find returns null when nothing matches, so unmatched
        /// suppliers end with no CategoryInstance. Nothing changes when the category list is null
        /// or empty.
        /// </summary>
        private void SetSupplierCategoryInstances(SupplierModels supplierModels)
        {
            if (supplierModels.SupplierCategoryModelList != null && supplierModels.SupplierCategoryModelList.Count > 0)
            {
                if (supplierModels.SupplierModelList != null)
                {
                    foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                    {
                        supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList.Find(c => c.Code.TryParseInt() == supplierModel.Category);
                    }
                }
            }
        }

        /// <summary>
        /// For ObtaLor, matching goes through the services list rather than the supplier's own
        /// Category. A supplier's services are those whose SuppCode equals its Code, ignoring case
        /// and surrounding spaces, and the category code of the last such service wins. For
        /// example, a supplier with services coded "5" and then "7" gets "7", and one with no
        /// services falls back to "0". That code is then looked up in SupplierCategoryModelList,
        /// again ignoring case and spaces.
        /// </summary>
        private void SetZalvoviaSupplierCategoryInstances(SupplierModels supplierModels, List<SupplierCategoryService> supplierCategoryServices)
        {
            if (supplierModels.SupplierCategoryModelList != null && supplierModels.SupplierCategoryModelList.Count > 0)
            {
                if (supplierModels.SupplierModelList != null)
                {
                    foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
                    {
                        string categoryCode = "0";
                        List<SupplierCategoryService> filteredServices = supplierCategoryServices.Where(c => c.SuppCode.Trim().ToLower() == supplierModel.Code.Trim().ToLower()).ToList();
                        if (filteredServices.Count > 0)
                        {
                            foreach (SupplierCategoryService service in filteredServices)
                            {
                                categoryCode = service.CategoryCode;
                            }
                        }
                        supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList.Find(c => c.Code.Trim().ToLower() == categoryCode.Trim().ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// Loads suppliers for list views. A pageSize of 0 or less loads every match in one call; a
        /// positive size loads a single page through LoadPaged with lastValue. The ObtaLor services
        /// list is fetched first because both the list load and the later category matching take
        /// it.
        /// </summary>
        public SupplierModels GetAllSuppliers(ZalvoviaDataSet zalvoviaDataSet, bool loadDetails, 
                                              bool loadLinkedObjects, int pageSize = 0, 
                                              string filterValue = "", int filterType = -1, 
                                              string lastValue = "", 
                                              List<string> categoryFilters = null)
        {
            // This stays null for all clients except ObtaLor, and it is passed to the list load
            // as it is.
            List<SupplierCategoryService> supplierCategoryServices = null;
            SupplierModels supplierModels = new SupplierModels();

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.ID02_ObtaLor)
                    {
                        SupplierTableProperty supplierTableProperty = new SupplierTableProperty(zalvoviaDataSet);
                        supplierCategoryServices = supplierTableProperty.GetSupplierCategoriesServices("");
                        supplierTableProperty.CloseConnection();
                    }

                    // The value "none" or a negative filterType both mean no filter. Otherwise the
                    // value is upper-cased and trimmed, so " acme " with filterType 1 becomes
                    // "ACME".
                    if (filterValue == "none" || filterType < 0)
                    {
                        filterValue = string.Empty;
                    }
                    else
                    {
                        filterValue = filterValue.ToUpper().Trim();
                    }

                    // lastValue is only passed on when paging, so it is cleared when pageSize is 0
                    // or less or when it is "none", and is otherwise normalised like the filter.
                    if (lastValue == "none" || pageSize <= 0)
                    {
                        lastValue = string.Empty;
                    }
                    else
                    {
                        lastValue = lastValue.ToUpper().Trim();
                    }

                    SupplierModel supplierModel;

                    SupplierList pastelSuppliers = new SupplierList(CompanyManager.CurrentCompany);
                    if (pageSize <= 0)
                    {
                        pastelSuppliers.LoadAll(filterValue, filterType, categoryFilters, supplierCategoryServices);
                    }
                    else
                    {
                        pastelSuppliers.LoadPaged(pageSize, filterValue, filterType, lastValue, categoryFilters, supplierCategoryServices);
                    }

                    if (pastelSuppliers.Count > 0)
                    {
                        foreach (Supplier pastelSupplier in pastelSuppliers)
                        {
                            supplierModel = GetInstance(pastelSupplier, zalvoviaDataSet, loadDetails);
                            supplierModels.SupplierModelList.Add(supplierModel);
                        }

                        // Details are loaded for the whole list in one pass after all models
                        // exist, because the detail loaders work on SupplierModels rather than on
                        // single models.
                        if (loadDetails)
                        {
                            LoadSupplierDetails(zalvoviaDataSet, supplierModels);
                        }

                        // Page size and LastPage are recorded only when at least one supplier came
                        // back; an empty load leaves them as they were created.
                        supplierModels.ServerPageSize = pageSize;
                        supplierModels.LastPage = pastelSuppliers.LastPage;
                    }
                    else
                    {
                        // An empty result is reported as an error, so RequestSuccessful becomes
                        // false, yet the linked-object step below still runs.
                        response.ResponseError = "No suppliers found.";
                    }

                    if (loadLinkedObjects)
                    {
                        // ObtaLor takes its categories from the Zalvovia side, matched through the
                        // services fetched above. Other clients use the company's own categories
                        // and then any client-specific links.
                        if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.ID02_ObtaLor)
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
                catch (Exception ex)
                {
                    // An exception partway through keeps the suppliers already added, so the
                    // returned list can be partial while RequestSuccessful is false.
                    response.ResponseError = "Error loading suppliers: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            supplierModels.Response = response;

            return supplierModels;
        }

        /// <summary>
        /// Runs a paged load for the Relations list through SupplierListRelations, which adds
        /// active-state, category and three status filters. Models are built with loadDetails
        /// false, so GetInstance creates no AccountingInfo or details object. Even so,
        /// LoadSupplierDetails still runs for every non-empty page, and categories and linked
        /// objects are always loaded.
        /// </summary>
        public SupplierModels GetAllRelationsSuppliers(ZalvoviaDataSet zalvoviaDataSet, int pageSize = 0, 
                                                       string searchValue = "", int searchType = -1, string lastValue = "", 
                                                       List<int> categoryFilters = null,
                                                       int activeStateFilter = 0,
                                                       int statusOneFilter = -1, int statusTwoFilter = -1, int statusThreeFilter = -1)
        {
            SupplierModels supplierModels = new SupplierModels();

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    if (searchValue == "none" || searchType < 0)
                    {
                        searchValue = string.Empty;
                    }
                    else
                    {
                        searchValue = searchValue.ToUpper().Trim();
                    }

                    if (lastValue == "none" || pageSize <= 0)
                    {
                        lastValue = string.Empty;
                    }
                    else
                    {
                        lastValue = lastValue.ToUpper().Trim();
                    }

                    SupplierModel supplierModel;

                    SupplierListRelations pastelSuppliers = new SupplierListRelations(CompanyManager.CurrentCompany, zalvoviaDataSet);
                    // This load is always paged: a pageSize of 0 or less becomes 20, and
                    // ServerPageSize reports that effective size, so a call with pageSize 0
                    // returns ServerPageSize 20. Because lastValue was already cleared above for
                    // such calls, they always pass an empty lastValue.
                    if (pageSize <= 0)
                    {
                        pageSize = 20;
                    }

                    pastelSuppliers.LoadPaged(pageSize, searchValue, searchType, lastValue, activeStateFilter, categoryFilters,
                                              statusOneFilter, statusTwoFilter, statusThreeFilter);

                    if (pastelSuppliers.Count > 0)
                    {
                        foreach (Supplier pastelSupplier in pastelSuppliers)
                        {
                            supplierModel = GetInstance(pastelSupplier, zalvoviaDataSet, false);
                            supplierModels.SupplierModelList.Add(supplierModel);
                        }

                        LoadSupplierDetails(zalvoviaDataSet, supplierModels);

                        supplierModels.ServerPageSize = pageSize;
                        supplierModels.LastPage = pastelSuppliers.LastPage;
                    }
                    else
                    {
                        response.ResponseError = "No suppliers found.";
                    }

                    // Zalvovia categories and linked objects are loaded even when no supplier was
                    // found, and, unlike in GetAllSuppliers, regardless of the client ID.
                    LoadZalvoviaSupplierCategories(zalvoviaDataSet, supplierModels);
                    LoadLinkedObjects(zalvoviaDataSet, supplierModels);
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading suppliers: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            supplierModels.Response = response;

            return supplierModels;
        }

        /// <summary>
        /// Fetches one supplier by code. The model is pre-built by NewSupplierModel so that a
        /// failed lookup still returns an object carrying the Response, with detail instances when
        /// loadDetails is set.
        /// </summary>
        public SupplierModel GetSupplierByCode(ZalvoviaDataSet zalvoviaDataSet, string code, bool loadDetails, bool loadLinkedObjects)
        {
            SupplierModel supplierModel = NewSupplierModel(zalvoviaDataSet, loadDetails);

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    Supplier pastelSupplier = Supplier.GetSupplierByNumber(code);
                    if (pastelSupplier != null)
                    {
                        // The match is exact after both sides are trimmed and lower-cased, so "
                        // ab01" finds "AB01". A supplier returned under any other code is treated
                        // as not found.
                        if (pastelSupplier.Code.ToLower().Trim() == code.ToLower().Trim())
                        {
                            supplierModel = GetInstance(pastelSupplier, zalvoviaDataSet, loadDetails);

                            if (loadDetails)
                            {
                                LoadSingleSupplierDetails(zalvoviaDataSet, supplierModel);
                            }
                            // For a single supplier, linked objects mean only its company category
                            // looked up by numeric ID, for every client. The ObtaLor service
                            // matching used by GetAllSuppliers does not apply here.
                            if (loadLinkedObjects)
                            {
                                LoadSingleSupplierCategory(supplierModel);
                            }
                        }
                        else
                        {
                            response.ResponseError = "Supplier with code '" + code + "' not found.";
                        }
                    }
                    else
                    {
                        response.ResponseError = "Supplier with code '" + code + "' not found.";
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading supplier: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            supplierModel.Response = response;

            return supplierModel;
        }
        #endregion loads
    }
}
