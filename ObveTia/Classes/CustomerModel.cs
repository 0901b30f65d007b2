/*
 * Holds one customer and links the details, accounting, category, status, location, contact group
 * and lease objects. Only the Address, UserFields and DeliveryAddress lists start empty; every
 * linked object and link list starts null, so callers must check for null. Both methods expose
 * linked objects through the contact-person interfaces, and GetDetailsInstance chooses between two
 * details types.
 */
using System;
using System.Collections.Generic;
using ObveTia.Classes;

namespace ObveTia.Classes
{
    public class CustomerModel : Interfaces.IContactPerson
    {
        public CustomerModel()
        {
            this.Code = "";
            this.Description = "";
            this.Address = new List<String>();
            this.UserFields = new List<String>();
            this.Cellphone = "";
            this.Telephone = "";
            this.Fax = "";
            this.Email = "";
            this.DeliveryAddress = new List<String>();
            this.Category = 0;
            this.TaxRefNo = "";
            this.CurrentBalance = 0;
            this.CorporateCustomer = false;
            this.UseMonthlyBilling = false;
            // DefaultPriceListNameID starts at -1 instead of 0, so an unset price list is distinct
            // from an ID of 0.
            this.DefaultPriceListNameID = -1;
            this.CustomerDetailsPropertyInstance = null;
            this.CustomerDetailsRelationsInstance = null;
            this.AccountingInfo = null;
            this.CategoryInstance = null;
            this.PersonStatusValueLinks = null;
            this.PersonLocationLinks = null;
            this.XeroContactGroupLinks = null;
            this.XeroCustomerCategoryInstances = null;
            this.ActiveLease = null;
            this.Response = null;
        }

        /// <summary>
        /// Returns CategoryInstance as an IContactPersonCategory; it is null until a category is
        /// assigned.
        /// </summary>
        public Interfaces.IContactPersonCategory GetCategoryInstance()
        {
            return this.CategoryInstance;
        }

        /// <summary>
        /// Returns the property details when they are set and otherwise the relations details. If
        /// both are set, the relations instance is never returned; if neither is set, the result is
        /// null.
        /// </summary>
        public Interfaces.IContactPersonDetails GetDetailsInstance()
        {
            if (this.CustomerDetailsPropertyInstance != null)
            {
                return this.CustomerDetailsPropertyInstance;
            }

            return this.CustomerDetailsRelationsInstance;
        }

        public String Code { get; set; }
        public String Description { get; set; }
        public List<String> Address { get; set; }
        public List<String> UserFields { get; set; }
        public String Cellphone { get; set; }
        public String Telephone { get; set; }
        public String Fax { get; set; }
        public String Email { get; set; }
        public List<String> DeliveryAddress { get; set; }
        public Int32 Category { get; set; }
        public String TaxRefNo { get; set; }
        public Boolean CorporateCustomer { get; set; }
        public Boolean UseMonthlyBilling { get; set; }
        /// <summary>
        /// Favorite is left out of the constructor, so it starts at the bool default, false.
        /// </summary>
        public Boolean Favorite { get; set; }
        public Int32 DefaultPriceListNameID { get; set; }
        public Double CurrentBalance { get; set; }
        public CustomerDetailsProperty CustomerDetailsPropertyInstance { get; set; }
        public CustomerDetailsRelations CustomerDetailsRelationsInstance { get; set; }
        public CustomerAccountingInfo AccountingInfo { get; set; }
        public CustomerCategoryModel CategoryInstance { get; set; }
        public List<PersonStatusValueLinkModel> PersonStatusValueLinks { get; set; }
        public List<PersonLocationLinkModel> PersonLocationLinks { get; set; }
        public List<String> XeroContactGroupLinks { get; set; }
        public List<CustomerCategoryModel> XeroCustomerCategoryInstances { get; set; }
        public ActiveLeaseDetails ActiveLease { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
