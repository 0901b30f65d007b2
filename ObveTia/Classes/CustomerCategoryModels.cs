/*
 * Wraps a list of customer categories with a status; the list starts empty, never null, and
 * Response starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CustomerCategoryModels
    {
        public CustomerCategoryModels()
        {
            this.CustomerCategoryModelList = new List<CustomerCategoryModel>();
            this.Response = null;
        }

        public List<CustomerCategoryModel> CustomerCategoryModelList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
