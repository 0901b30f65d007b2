/*
 * Describes one prospect and exposes it through IContactPerson. It carries contact fields, address
 * lines, and optional linked objects for its category, extra details, status values, locations and
 * active lease. GetCategoryInstance and GetDetailsInstance return two of those linked objects
 * under their interface types, so code working on IContactPerson can reach them without the
 * concrete class.
 */
using System.Collections.Generic;
using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    public class ProspectModel : IContactPerson
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public List<string> Address { get; set; }
        public string Cellphone { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public List<string> DeliveryAddress { get; set; }
        public int Category { get; set; }
        public bool Favorite { get; set; }
        public int DefaultPriceListNameID { get; set; }
        public double CurrentBalance { get; set; }
        public ProspectCategoryModel CategoryInstance { get; set; }
        public ProspectDetailsRelations ProspectDetailsInstance { get; set; }
        public ResponseStatus Response { get; set; }
        public List<PersonStatusValueLinkModel> PersonStatusValueLinks { get; set; }
        public List<PersonLocationLinkModel> PersonLocationLinks { get; set; }
        public ActiveLeaseDetails ActiveLease { get; set; }


        public ProspectModel()
        {
            Code = "";
            Description = "";
            FirstName = "";
            Surname = "";
            Address = new List<string>();
            Cellphone = "";
            Telephone = "";
            Fax = "";
            Email = "";
            DeliveryAddress = new List<string>();
            Category = 0;
            // Starts at -1 rather than 0, unlike the other numeric defaults, so a model whose
            // price list was never set reads -1.
            DefaultPriceListNameID = -1;
            CurrentBalance = 0;
            Favorite = false;
            // The linked objects and lists from here on start null, not empty, so callers must
            // check them before use; only Address and DeliveryAddress get empty lists.
            CategoryInstance = null;
            ProspectDetailsInstance = null;
            PersonStatusValueLinks = null;
            PersonLocationLinks = null;
            ActiveLease = null;
            Response = null;
        }

        /// <summary>
        /// Returns the category as assigned, which is null until CategoryInstance is set.
        /// </summary>
        public IContactPersonCategory GetCategoryInstance()
        {
            return CategoryInstance;
        }

        public IContactPersonDetails GetDetailsInstance()
        {
            return ProspectDetailsInstance;
        }
    }
}
