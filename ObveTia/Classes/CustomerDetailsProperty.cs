/*
 * Has the same members and defaults as CustomerDetails but implements IContactPersonDetails.
 * CustomerModel.GetDetailsInstance can therefore return it, and does so in preference to the
 * relations details.
 */
using System;

namespace ObveTia.Classes
{
    public class CustomerDetailsProperty : Interfaces.IContactPersonDetails
    {
        public CustomerDetailsProperty()
        {
            this.CustCode = "";
            this.IsInactive = false;
            this.DefaultPersonID = 0;
            this.AccessSuspended = false;
            this.PaymentReferenceNumber = "";
            // ContractMonthStartDay starts at 1, the first day of the month, rather than 0.
            this.ContractMonthStartDay = 1;
        }

        public String CustCode { get; set; }
        public Boolean IsInactive { get; set; }
        public Int32 DefaultPersonID { get; set; }
        public Boolean AccessSuspended { get; set; }
        public String PaymentReferenceNumber { get; set; }
        public Int32 ContractMonthStartDay { get; set; }
    }
}
