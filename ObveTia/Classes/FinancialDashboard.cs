/*
 * Bundles the rent roll, rent roll cost and unit representation charts, each created in the
 * constructor so none is null on a new instance.
 */
namespace ObveTia.Classes
{
    public class FinancialDashboard
    {

        public FinancialDashboard()
        {
            RentRollChartData = new RentRollChart();
            RentRollCostChartData = new RentRollCostChart();
            UnitRepresentationChartData = new UnitRepresentationChart();
        }



        public RentRollChart RentRollChartData { get; set; }

        public RentRollCostChart RentRollCostChartData { get; set; }

        public UnitRepresentationChart UnitRepresentationChartData { get; set; }
    }
}
