/*
 * Finds the category for a supplier. It takes the service links whose supplier code matches, goes
 * through them in list order and skips any with an empty category code. It returns the first
 * category model whose code equals a link's category code. It returns null when either list is
 * null or empty or when no link leads to a known model.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using ObroFenSettings.QueriesAndUpdatesForJournaling;
using System.Collections.Generic;

namespace SeldeMex.Property
{
    public static class SupplierCategoryHelper
    {
        public static SupplierCategoryModel GetSupplierCategory(List<SupplierCategoryModel> supplierCategoryModelList, List<SupplierCategoryService> supplierCategoryServiceList, string supplierCode)
        {
            SupplierCategoryModel supplierCategoryModel = null;

            if (supplierCategoryModelList != null && supplierCategoryServiceList != null && supplierCategoryModelList.Count > 0 && supplierCategoryServiceList.Count > 0)
            {
                var supplierCategoryServiceMatchList = supplierCategoryServiceList.FindAll(c => c.SuppCode == supplierCode);

                if (supplierCategoryServiceMatchList != null && supplierCategoryServiceMatchList.Count > 0)
                {
                    foreach (SupplierCategoryService supplierCategoryService in supplierCategoryServiceMatchList)
                    {
                        string categoryCode = supplierCategoryService.CategoryCode.TryParseString();

                        if (categoryCode.Length > 0)
                        {
                            // A link whose code matches no model leaves the result null, and the
                            // loop moves on to the next link.
                            supplierCategoryModel = supplierCategoryModelList.Find(c => c.Code == categoryCode);

                            if (supplierCategoryModel != null)
                            {
                                // The first match wins, so when a supplier is linked to several
                                // categories, the order of the service list decides which one is
                                // returned.
                                break;
                            }                            
                        }
                    }
                }
            }

            return supplierCategoryModel;
        }
    }
}
