/*
 * Links a supplier code, a category code and a service code, all held as strings that start empty.
 */
namespace ObveTia.Classes
{
    public class SupplierCategoryService
    {
        public string SuppCode { get; set; }
        public string CategoryCode { get; set; }
        public string ServiceCode { get; set; }

        public SupplierCategoryService()
        {
            SuppCode = "";
            CategoryCode = "";
            ServiceCode = "";
        }


    }
}
