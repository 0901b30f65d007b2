/*
 * Wraps a list of supplier categories that starts empty, along with a response status that starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SupplierCategoryModels
    {
        public List<SupplierCategoryModel> SupplierCategoryModelList { get; set; }
        public ResponseStatus Response { get; set; }

        public SupplierCategoryModels()
        {
            SupplierCategoryModelList = new List<SupplierCategoryModel>();
            Response = null;
        }
    }
}
