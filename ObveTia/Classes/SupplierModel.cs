/*
 * Carries one supplier as an IContactPerson. It holds contact fields, address lists, a balance,
 * and optional detail, category, accounting, status, location, Xero and lease objects. The
 * constructor sets strings to empty and the address and user-field lists to empty lists. It leaves
 * each optional object null until a caller fills it. Code written against IContactPerson reaches
 * the detail and category objects through GetDetailsInstance and GetCategoryInstance without
 * knowing the concrete supplier type. Favorite is not set, so it keeps bool's default of false.
 */
using System.Collections.Generic;
using ObveTia.Interfaces;
namespace ObveTia.Classes
{
    public class SupplierModel : IContactPerson
    {
        //Constructors
        public SupplierModel()
        {
            Code = "";
            Description = "";
            Address = new List<string>();
            UserFields = new List<string>();
            Cellphone = "";
            Telephone = "";
            Fax = "";
            Email = "";
            DeliveryAddress = new List<string>();
            Category = 0;
            // Starts at -1 rather than 0, so a new supplier does not carry price list ID 0.
            DefaultPriceListNameID = -1;
            //Favorite - Leave as is
            CurrentBalance = 0;
            // Both detail slots start null, so GetDetailsInstance returns null until one of them
            // is assigned.
            SupplierDetailsPropertyInstance = null;
            SupplierDetailsRelationsInstance = null;
            SupplierCategoryServiceList = null; //Return if applicable
            AccountingInfo = null; //Return if applicable
            CategoryInstance = null; //Return if applicable
            PersonStatusValueLinks = null; //Return if applicable
            PersonLocationLinks = null; //Return if applicable
            XeroContactGroupLinks = null;// Return if applicable
            XeroSupplierCategoryInstances = null;// Return if applicable
            ActiveLease = null;// Return if applicable
            Response = null;
        }
        //This method is for getting the category instance in other functions
        public IContactPersonCategory GetCategoryInstance()
        {
            // The SupplierCategoryModel is handed out as an IContactPersonCategory; the result is
            // null when CategoryInstance was never set.
            return CategoryInstance;
        }

        public IContactPersonDetails GetDetailsInstance()
        {
            // The property shape wins: when both detail objects are set, the relations object is
            // never returned, and when neither is set, the else branch returns null.
            if (SupplierDetailsPropertyInstance != null)
            {
                return SupplierDetailsPropertyInstance;
            }
            else
            {
                return SupplierDetailsRelationsInstance;
            }
        }

        //Attributes
        public string Code { get; set; }
        public string Description { get; set; }
        public List<string> Address { get; set; }
        public List<string> UserFields { get; set; }
        public string Cellphone { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public List<string> DeliveryAddress { get; set; }
        public int Category { get; set; }
        public bool Favorite { get; set; }
        public int DefaultPriceListNameID { get; set; }
        public double CurrentBalance { get; set; }
        public SupplierDetailsProperty SupplierDetailsPropertyInstance { get; set; }
        public SupplierDetailsRelations SupplierDetailsRelationsInstance { get; set; }
        public List<SupplierCategoryService> SupplierCategoryServiceList { get; set; }
        public SupplierAccountingInfo AccountingInfo { get; set; }
        public SupplierCategoryModel CategoryInstance { get; set; }
        public List<PersonStatusValueLinkModel> PersonStatusValueLinks { get; set; }
        public List<PersonLocationLinkModel> PersonLocationLinks { get; set; }
        public List<string> XeroContactGroupLinks { get; set; }
        public List<SupplierCategoryModel> XeroSupplierCategoryInstances { get; set; }
        public ActiveLeaseDetails ActiveLease { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
