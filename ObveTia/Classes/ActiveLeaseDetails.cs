/*
 * Holds one lease contract's item, customer and current-month booking as plain settable
 * properties. The constructor gives each string a blank value, so a fresh instance has no null
 * strings.
 */
using System;

namespace ObveTia.Classes
{
    public class ActiveLeaseDetails
    {
        public ActiveLeaseDetails()
        {
            this.ContractID = 0;
            // DateTime.Now.Date drops the time of day, so both contract dates start at today's
            // midnight and a new lease spans zero days until the dates are set.
            this.ContractStart = DateTime.Now.Date;
            this.ContractEnd = DateTime.Now.Date;
            this.ItemCode = "";
            this.ItemDesc = "";
            this.CustomerCode = "";
            this.CustomerDesc = "";
            this.CurrentMonthBookingNumber = 0;
            this.CurrentMonthBookingStatus = "C";
        }

        public Int32 ContractID { get; set; }
        public DateTime ContractStart { get; set; }
        public DateTime ContractEnd { get; set; }
        public String ItemCode { get; set; }
        public String ItemDesc { get; set; }
        public String CustomerCode { get; set; }
        public String CustomerDesc { get; set; }
        public Int32 CurrentMonthBookingNumber { get; set; }
        public String CurrentMonthBookingStatus { get; set; }
    }
}
