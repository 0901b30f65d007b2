/*
 * Counts expiring leases and their area for one month; ExpireMonth stays DateTime.MinValue until
 * assigned.
 */
using System;

namespace ObveTia.Classes
{
    public class ExpiringLeaseMonthItem
    {
        public ExpiringLeaseMonthItem()
        {
            ExpireCount = 0;
            ExpireArea = 0;
        }

        public DateTime ExpireMonth { get; set; }
        public int ExpireCount { get; set; }
        public double ExpireArea { get; set; }
    }
}
