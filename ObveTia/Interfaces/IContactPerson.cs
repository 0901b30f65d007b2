/*
 * Sets the contract for a contact record, which SupplierModel implements. It gives shared contact,
 * address, balance, status, location and lease members, plus accessors for the category and detail
 * objects. Callers can handle such records without knowing their concrete class.
 */
using ObveTia.Classes;
using System.Collections.Generic;
namespace ObveTia.Interfaces
{
    public interface IContactPerson
    {
        IContactPersonCategory GetCategoryInstance();
        IContactPersonDetails GetDetailsInstance();
        //Attributes
        string Code { get; set; }
        string Description { get; set; }
        List<string> Address { get; set; }
        List<string> DeliveryAddress { get; set; }
        string Cellphone { get; set; }
        string Telephone { get; set; }
        string Email { get; set; }
        bool Favorite { get; set; }
        int DefaultPriceListNameID { get; set; }
        double CurrentBalance { get; set; }
        List<PersonStatusValueLinkModel> PersonStatusValueLinks { get; set; }
        List<PersonLocationLinkModel> PersonLocationLinks { get; set; }
        ActiveLeaseDetails ActiveLease { get; set; }
    }
}
