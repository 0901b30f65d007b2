/*
 * Wraps report group totals for a cost chart; the totals start with no groups, so
 * SetupReportGroupTotals must run before any amount is added.
 */
namespace ObveTia.Classes
{
    public class RentRollCostChart
    {
        public RateReportGroupTotals ReportGroupData { get; set; }
        public ResponseStatus Response { get; set; }

        public RentRollCostChart()
        {
            ReportGroupData = new RateReportGroupTotals();
            Response = null;
        }


    }
}
