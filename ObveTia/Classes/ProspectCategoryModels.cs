/*
 * Wraps a list of prospect categories with a response status; the list starts empty rather than
 * null, while Response starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ProspectCategoryModels
    {
        public ProspectCategoryModels()
        {
            ProspectCategoryModelList = new List<ProspectCategoryModel>();
            Response = null;
        }

        public List<ProspectCategoryModel> ProspectCategoryModelList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
