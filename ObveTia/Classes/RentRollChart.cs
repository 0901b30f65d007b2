/*
 * Holds rent and additional-cost totals and derives their grand total, rounded to two decimals,
 * and each one's share of it as a percentage.
 */
using System;

namespace ObveTia.Classes
{
    public class RentRollChart
    {
        public double TotalRent { get; set; }
        public double TotalAddCosts { get; set; }
        public ResponseStatus Response { get; set; }


        public RentRollChart()
        {
            TotalRent = 0;
            TotalAddCosts = 0;
            Response = null;
        }

        public double CalculateGrandTotal()
        {
            return Math.Round(TotalRent + TotalAddCosts, 2);
        }

        /// <summary>
        /// Returns 0 unless both the grand total and the rent are positive, which also avoids
        /// dividing by zero. Example: rent 750 and costs 250 give a total of 1000 and 75 percent.
        /// </summary>
        public double CalculateRentPercent()
        {
            double totalDue = CalculateGrandTotal();
            double percent = 0;
            if ((totalDue > 0) && (TotalRent > 0))
            {
                percent = Math.Round(((TotalRent/totalDue)*100), 2);
            }
            return percent;
        }

        /// <summary>
        /// Same rule applied to the additional costs; with the numbers above it gives 25 percent.
        /// </summary>
        public double CalculateAddCostPercent()
        {
            double totalDue = CalculateGrandTotal();
            double percent = 0;
            if ((totalDue > 0) && (TotalAddCosts > 0))
            {
                percent = Math.Round(((TotalAddCosts / totalDue) * 100), 2);
            }
            return percent;
        }

    }
}
