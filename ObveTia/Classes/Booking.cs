/*
 * Holds one booking's item, client, stay dates, invoice data and tax data, plus the customer's
 * current balance. The constructor fills defaults, and Status starts as "C", the letter
 * BookingStatusHelper maps to Cancelled.
 */
using System;

namespace ObveTia.Classes
{
    public class Booking
    {
        public Booking()
        {
            this.BookingNumber = 0;
            this.ItemCode = "";
            this.Status = "C";
            this.ClientCode = "";
            this.ClientDescription = "";
            this.ArrivalDate = DateTime.Now;
            // Copying ArrivalDate instead of calling DateTime.Now again makes both dates the same
            // instant, so a new booking never starts with a departure a few ticks after its
            // arrival.
            this.DepartureDate = ArrivalDate;
            this.Invoiced = false;
            this.InvoiceNum = "";
            this.TaxPerc = 0;
            this.OldTaxSystem = false;
            this.TaxCode = 0;
            this.CustCurrentBalance = 0;
            this.Response = null;
        }

        public Int32 BookingNumber { get; set; }
        public String ItemCode { get; set; }
        public String Status { get; set; }
        public String ClientCode { get; set; }
        public String ClientDescription { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime DepartureDate { get; set; }
        public Boolean Invoiced { get; set; }
        public String InvoiceNum { get; set; }

        public Double TaxPerc { get; set; }
        public Boolean OldTaxSystem { get; set; }
        public Int32 TaxCode { get; set; }
        public Double CustCurrentBalance { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
