/*
 * Bundles the utilization, booking status and movement charts, each created in the constructor, so
 * a new dashboard has no null chart.
 */
namespace ObveTia.Classes
{
    public class PortfolioDashboard
    {
        public PortfolioDashboard()
        {
            UtilizationChartData = new UtilizationChart();
            BookingStatusChartData = new BookingStatusChart();
            MovementChartData = new MovementChart();
        }

        public UtilizationChart UtilizationChartData { get; set; }
        public BookingStatusChart BookingStatusChartData { get; set; }
        public MovementChart MovementChartData { get; set; }
    }
}
