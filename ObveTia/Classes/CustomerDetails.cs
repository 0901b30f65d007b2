/*
 * Holds a customer's status flags, default person, payment reference and contract month start day.
 * CustomerDetailsProperty has the same members, but unlike it this class does not implement
 * IContactPersonDetails.
 */
using System;

namespace ObveTia.Classes
{
    public class CustomerDetails
    {
        public CustomerDetails()
        {
            this.CustCode = "";
            this.IsInactive = false;
            this.DefaultPersonID = 0;
            this.AccessSuspended = false;
            this.PaymentReferenceNumber = "";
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
