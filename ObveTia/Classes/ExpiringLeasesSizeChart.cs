/*
 * Groups ExpiringLeaseMonthItem entries in a month list created empty, with a ResponseStatus that
 * starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ExpiringLeasesSizeChart
    {
        public ExpiringLeasesSizeChart()
        {
            Months = new List<ExpiringLeaseMonthItem>();
            Response = null;
        }

        public List<ExpiringLeaseMonthItem> Months { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
