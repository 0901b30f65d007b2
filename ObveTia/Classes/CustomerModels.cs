/*
 * Carries a list of customers alongside category and person-status lists, plus ServerPageSize and
 * LastPage values. Only CustomerModelList starts empty; the three other lists and Response start
 * null.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CustomerModels
    {
        public CustomerModels()
        {
            this.CustomerModelList = new List<CustomerModel>();
            this.CustomerCategoryModelList = null;
            this.PersonStatusDescModelList = null;
            this.PersonStatusValueModelList = null;
            this.ServerPageSize = 0;
            this.LastPage = false;
            this.Response = null;
        }

        public List<CustomerModel> CustomerModelList { get; set; }
        public List<CustomerCategoryModel> CustomerCategoryModelList { get; set; }
        public List<PersonStatusDescModel> PersonStatusDescModelList { get; set; }
        public List<PersonStatusValueModel> PersonStatusValueModelList { get; set; }
        /// <summary>
        /// ServerPageSize starts at 0 and LastPage at false; nothing here sets or checks them.
        /// </summary>
        public Int32 ServerPageSize { get; set; }
        public Boolean LastPage { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
