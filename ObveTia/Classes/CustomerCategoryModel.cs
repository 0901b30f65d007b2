/*
 * Holds one customer category; this is the object CustomerModel.GetCategoryInstance hands out
 * through IContactPersonCategory.
 */
using System;

namespace ObveTia.Classes
{
    public class CustomerCategoryModel : Interfaces.IContactPersonCategory
    {
        public CustomerCategoryModel()
        {
            // Code starts as the string "0", not empty, so a new category already carries a code
            // value.
            this.Code = "0";
            this.Description = "";
            this.XeroContactGroupID = "";
            this.Response = null;
        }

        public String Code { get; set; }
        public String Description { get; set; }
        public String XeroContactGroupID { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
