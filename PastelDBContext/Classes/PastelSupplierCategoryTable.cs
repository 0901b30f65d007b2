/*
 * Reads supplier categories for the current company and maps them to SupplierCategoryModel, whose
 * string Code holds the SDK's numeric category code. A "No category" entry with code 0 stands for
 * an unset category. The list method puts that entry first, and the by-ID lookup returns it for ID
 * 0 without asking the SDK. Each public method records the first error text and derives
 * RequestSuccessful from whether that text is empty.
 */
using Zalvovia.EvvaTixSDK;
using ObveTia.Classes;
using System;

namespace PastelDBContext.Classes
{
    public class PastelSupplierCategoryTable : PastelTable
    {
        public PastelSupplierCategoryTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected) { }

        /// <summary>
        /// SuppCategoryCode is converted with ToString, so category 3 gives Code "3".
        /// </summary>
        private SupplierCategoryModel GetInstance(SupplierCategory pastelSupplierCategory)
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel
            {
                Code = pastelSupplierCategory.SuppCategoryCode.ToString(),
                Description = pastelSupplierCategory.SuppCategoryDesc
            };
            return supplierCategoryModel;
        }

        /// <summary>
        /// This entry is built here rather than read from the SDK, and both public methods use it
        /// for code 0.
        /// </summary>
        private SupplierCategoryModel GetDefaultNoCategory()
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel
            {
                Code = "0",
                Description = "No category"
            };
            return supplierCategoryModel;
        }

        public SupplierCategoryModels GetAllSupplierCategories()
        {
            SupplierCategoryModels supplierCategoryModels = new SupplierCategoryModels();
            ResponseStatus responseStatus = new ResponseStatus();
            if (CompanyConnected)
            {
                // The entry is added before the try, so it is present even when loading then
                // throws, though the response is then marked unsuccessful. With no stored
                // categories, the list holds just this entry and succeeds.
                supplierCategoryModels.SupplierCategoryModelList.Add(GetDefaultNoCategory());
                try
                {
                    SupplierCategoryModel supplierCategoryModel;
                    SupplierCategoryList pastelSupplierCategories = new SupplierCategoryList(CompanyManager.CurrentCompany);
                    pastelSupplierCategories.LoadAll();
                    if (pastelSupplierCategories.Count > 0)
                    {
                        foreach (SupplierCategory pastelSupplierCategory in pastelSupplierCategories)
                        {
                            supplierCategoryModel = GetInstance(pastelSupplierCategory);
                            supplierCategoryModels.SupplierCategoryModelList.Add(supplierCategoryModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading supplier categories: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            supplierCategoryModels.Response = responseStatus;
            return supplierCategoryModels;
        }

        public SupplierCategoryModel GetSupplierCategoryByID(int categoryID)
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel();
            ResponseStatus responseStatus = new ResponseStatus();
            if (CompanyConnected)
            {
                try
                {
                    // ID 0 returns the default entry with a successful response and makes no SDK
                    // call.
                    if (categoryID != 0)
                    {
                        // The ID is narrowed to Int16 for the SDK call. Under the default
                        // unchecked conversion, values outside that range wrap, so 65537 becomes 1
                        // and both the lookup and the comparison below use category 1.
                        SupplierCategory pastelSupplierCategory = SupplierCategory.GetSupplierCategoryByCode((Int16)categoryID);
                        if (pastelSupplierCategory != null)
                        {
                            // The returned record must carry the requested code; otherwise the ID
                            // is reported as not found.
                            if (pastelSupplierCategory.SuppCategoryCode == (Int16)categoryID)
                            {
                                supplierCategoryModel = GetInstance(pastelSupplierCategory);
                            }
                            else
                            {
                                responseStatus.ResponseError = $"Supplier category with id '{categoryID}' not found.";
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = $"Supplier category with id '{categoryID}' not found.";
                        }
                    }
                    else
                    {
                        supplierCategoryModel = GetDefaultNoCategory();
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading supplier category: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            supplierCategoryModel.Response = responseStatus;
            return supplierCategoryModel;
        }
    }
}
