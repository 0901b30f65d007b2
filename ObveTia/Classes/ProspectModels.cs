/*
 * Holds one page of prospects along with optional lookup lists for categories, status descriptions
 * and status values, plus paging fields. Only ProspectModelList starts as an empty list; the three
 * lookup lists and Response start null, ServerPageSize starts at zero and LastPage starts false.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ProspectModels
    {
        public ProspectModels()
        {
            ProspectModelList = new List<ProspectModel>();
            ProspectCategoryModelList = null;
            PersonStatusDescModelList = null;
            PersonStatusValueModelList = null;
            ServerPageSize = 0;
            LastPage = false;
            Response = null;
        }

        public List<ProspectModel> ProspectModelList { get; set; }
        public List<ProspectCategoryModel> ProspectCategoryModelList { get; set; }
        public List<PersonStatusDescModel> PersonStatusDescModelList { get; set; }
        public List<PersonStatusValueModel> PersonStatusValueModelList { get; set; }
        public int ServerPageSize { get; set; }
        public bool LastPage { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
