/*
 * Describes one supplier category and exposes it through IContactPersonCategory. Code is a string
 * that starts as 0 rather than empty, while the other strings start empty and Response starts
 * null.
 */
using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    public class SupplierCategoryModel : IContactPersonCategory
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string XeroContactGroupID { get; set; }
        public ResponseStatus Response { get; set; }

        public SupplierCategoryModel()
        {
            Code = "0";
            Description = "";
            XeroContactGroupID = "";
            Response = null;
        }
    }
}
