/*
 * Reads customer categories through the NovPasSDK and maps each one to a CustomerCategoryModel
 * whose Code is the numeric category code as text. A pseudo category with code "0" and description
 * "No category" stands for having no category. It heads the full list and is what an ID of 0
 * returns without any SDK call. Both methods need CompanyConnected and return errors in the
 * model's ResponseStatus instead of throwing them.
 */
using ObveTia.Classes;
using System;
using Zalvovia.NovPasSDK;
using PastelDBContext.Classes;

namespace PastelDBContext.Classes
{
    public class PastelCustomerCategoryTable : PastelTable
    {
        public PastelCustomerCategoryTable(
            string companyDataPath,
            bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }        
        private CustomerCategoryModel GetInstance(CustomerCategory pastelCustomerCategory)
        {
            return new CustomerCategoryModel
            {
                Code = pastelCustomerCategory.CustCategoryCode.ToString(),
                Description = pastelCustomerCategory.CustCategoryDesc
            };
        }
        /// <summary>
        /// Built fresh on each call; it never comes from the SDK.
        /// </summary>
        private CustomerCategoryModel GetDefaultNoCategory()
        {
            return new CustomerCategoryModel
            {
                Code = "0",
                Description = "No category"
            };
        }
        public CustomerCategoryModels GetAllCustomerCategories()
        {
            CustomerCategoryModels customerCategoryModelCollection = new CustomerCategoryModels();
            ResponseStatus responseStatus = new ResponseStatus();

            if (CompanyConnected)
            {
                // Added before loading, so it is present even when the SDK returns no categories
                // or throws; unlike cost codes, an empty SDK list is not an error here.
                customerCategoryModelCollection.CustomerCategoryModelList.Add(GetDefaultNoCategory());

                try
                {
                    CustomerCategoryList pastelCustomerCategories = new CustomerCategoryList(CompanyManager.CurrentCompany);
                    pastelCustomerCategories.LoadAll();

                    if (pastelCustomerCategories.Count > 0)
                    {
                        foreach (var pastelCustomerCategory in pastelCustomerCategories)
                        {
                            CustomerCategoryModel customerCategoryModel = GetInstance(pastelCustomerCategory);
                            customerCategoryModelCollection.CustomerCategoryModelList.Add(customerCategoryModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading customer categories: " + ex.Message;
                }

            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerCategoryModelCollection.Response = responseStatus;

            return customerCategoryModelCollection;
        }
        /// <summary>
        /// On failure the returned model is a fresh instance that carries only the error in
        /// Response.
        /// </summary>
        public CustomerCategoryModel GetCustomerCategoryByID(int categoryID)
        {
            CustomerCategoryModel customerCategoryModel = new CustomerCategoryModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    // ID 0 is the pseudo category and skips the SDK entirely.
                    if (categoryID != 0)
                    {
                        // categoryID is narrowed to short for both the lookup and the match below,
                        // so only values within the short range map one-to-one to a category code.
                        CustomerCategory pastelCustomerCategory = CustomerCategory.GetCustomerCategoryByCode((short)categoryID);
                        if (pastelCustomerCategory != null)
                        {
                            // A returned record whose code differs from the requested one is
                            // treated as not found.
                            if (pastelCustomerCategory.CustCategoryCode == (short)categoryID)
                            {
                                customerCategoryModel = GetInstance(pastelCustomerCategory);
                            }
                            else
                            {
                                responseStatus.ResponseError = "Customer category with id '" + categoryID.ToString() + "' not found.";
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = "Customer category with id '" + categoryID.ToString() + "' not found.";
                        }
                    }
                    else
                    {
                        customerCategoryModel = GetDefaultNoCategory();
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading customer category: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerCategoryModel.Response = responseStatus;

            return customerCategoryModel;
        }
    }
}
