/*
 * Wraps one page of suppliers with optional lookup lists for categories and person statuses, plus
 * paging fields. The supplier list starts empty, the lookup lists start null, ServerPageSize
 * starts at 0, LastPage at false and Response at null.
 */
using System.Collections.Generic;
using ObveTia;
namespace ObveTia.Classes
{
    public class SupplierModels
    {
        //Constructors
        public SupplierModels()
        {
            SupplierModelList = new List<SupplierModel>();
            SupplierCategoryModelList = null; //Return if applicable
            PersonStatusDescModelList = null; //Return if applicable
            PersonStatusValueModelList = null; //Return if applicable
            ServerPageSize = 0;
            LastPage = false;
            Response = null;
        }
        //Attributes
        public List<SupplierModel> SupplierModelList { get; set; }
        public List<SupplierCategoryModel> SupplierCategoryModelList { get; set; }
        public List<PersonStatusDescModel> PersonStatusDescModelList { get; set; }
        public List<PersonStatusValueModel> PersonStatusValueModelList { get; set; }
        public int ServerPageSize { get; set; }
        public bool LastPage { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
