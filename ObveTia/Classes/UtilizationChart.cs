/*
 * Works out vacancy and occupancy from just a total and an occupied count, rounding percentages to
 * two places.
 */
using ObveTia;
namespace ObveTia.Classes
{
    public class UtilizationChart
    {
        //Constructors
        public UtilizationChart()
        {
            TotalUnitCount = 0;
            OccupiedUnitCount = 0;
            Response = null;
        }

        public int CalculateVacantUnitCount()
        {
            int iVacantCount = 0;
            // Clamped at 0 when the occupied count exceeds the total.
            if (TotalUnitCount > OccupiedUnitCount)
            {
                iVacantCount = TotalUnitCount - OccupiedUnitCount;
            }
            return iVacantCount;
        }

        public double CalculateOccupiedPercent()
        {
            double dPercent = 0;
            if (TotalUnitCount > 0 && OccupiedUnitCount > 0)
            {
                // The zero guard on TotalUnitCount prevents division by zero; 45 of 60 gives 75.
                dPercent = System.Math.Round((((double)OccupiedUnitCount / (double)TotalUnitCount) * 100), 2);
            }
            return dPercent;
        }

        public double CalculateVacantPercent()
        {
            double dPercent = 0;
            if (TotalUnitCount > 0)
            {
                int iVacantCount = CalculateVacantUnitCount();
                if (iVacantCount > 0)
                {
                    // Uses the clamped vacancy, so 15 of 60 gives 25, and an over-full count gives
                    // 0 rather than a negative value.
                    dPercent = System.Math.Round((((double)iVacantCount / (double)TotalUnitCount) * 100), 2);
                }
            }
            return dPercent;
        }

        //Attributes
        public int TotalUnitCount { get; set; }
        public int OccupiedUnitCount { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
