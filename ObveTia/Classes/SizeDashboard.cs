/*
 * Groups three size charts, for current, future and expiring leases. The constructor creates all
 * three, so none of them starts null, and the first two share the LeasesSizeChart type.
 */
namespace ObveTia.Classes
{
    public class SizeDashboard
    {
        public LeasesSizeChart CurrentLeasesSizeChartData { get; set; }
        public LeasesSizeChart FutureLeasesSizeChartData { get; set; }
        public ExpiringLeasesSizeChart ExpiringLeasesSizeChartData { get; set; }

        public SizeDashboard()
        {
            CurrentLeasesSizeChartData = new LeasesSizeChart();
            FutureLeasesSizeChartData = new LeasesSizeChart();
            ExpiringLeasesSizeChartData = new ExpiringLeasesSizeChart();
        }

    }
}
