/*
 * Turns a property's unit counts into chart figures: a total, a vacant count, four percentages
 * rounded to two places, and the rent lost to vacancy. Every percentage divides by the sum of
 * rentable, shared-accommodation and shared-service units. Vacancy compares only rentable units
 * against occupied ones. Each method reads the properties when called, so set the counts and
 * AverageRent first.
 */
namespace ObveTia.Classes
{
    public class UnitRepresentationChart
    {
        //Constructors
        public UnitRepresentationChart()
        {
            RentableUnitCount = 0;
            SharedAccomUnitCount = 0;
            SharedServiceUnitCount = 0;
            AverageRent = 0;
            Response = null;
        }

        public int CalculateTotalUnitCount()
        {
            // OccupiedUnitCount is not part of this sum; for example, 10 rentable, 2
            // shared-accommodation and 1 shared-service give 13.
            return (RentableUnitCount + SharedAccomUnitCount + SharedServiceUnitCount);
        }

        public int CalculateVacantUnitCount()
        {
            int iVacantCount = 0;
            // Clamped at 0, so more occupied than rentable units gives 0 rather than a negative
            // count; 10 rentable with 7 occupied gives 3.
            if (RentableUnitCount > OccupiedUnitCount)
            {
                iVacantCount = RentableUnitCount - OccupiedUnitCount;
            }
            return iVacantCount;
        }

        public double CalculateRentedPercent()
        {
            int iTotalCount = CalculateTotalUnitCount();
            double dPercent = 0;
            // The guard checks RentableUnitCount, and a positive rentable count makes the total
            // positive, so no division by zero occurs; 7 occupied of 13 total gives 53.85.
            if (RentableUnitCount > 0 && OccupiedUnitCount > 0)
            {
                dPercent = System.Math.Round((((double)OccupiedUnitCount / (double)iTotalCount) * 100), 2);
            }
            return dPercent;
        }

        public double CalculateVacantPercent()
        {
            int iTotalCount = CalculateTotalUnitCount();
            double dPercent = 0;
            // Vacant units divide by the whole total, so 3 vacant of 13 gives 23.08 rather than
            // 30; rented and vacant percentages alone need not add to 100.
            if (RentableUnitCount > 0)
            {
                int iVacantCount = CalculateVacantUnitCount();
                if (iVacantCount > 0)
                {
                    dPercent = System.Math.Round((((double)iVacantCount / (double)iTotalCount) * 100), 2);
                }
            }
            return dPercent;
        }

        public double CalculateSharedAccomPercent()
        {
            int iTotalCount = CalculateTotalUnitCount();
            double dPercent = 0;
            // The guard on the total keeps an all-zero chart at 0 instead of dividing by zero; 2
            // of 13 gives 15.38.
            if (iTotalCount > 0 && SharedAccomUnitCount > 0)
            {
                dPercent = System.Math.Round((((double)SharedAccomUnitCount / (double)iTotalCount) * 100), 2);
            }
            return dPercent;
        }

        public double CalculateSharedServicesPercent()
        {
            int iTotalCount = CalculateTotalUnitCount();
            double dPercent = 0;
            if (iTotalCount > 0 && SharedServiceUnitCount > 0)
            {
                // Uses the same calculation for shared-service units, so 1 of 13 gives 7.69.
                dPercent = System.Math.Round((((double)SharedServiceUnitCount / (double)iTotalCount) * 100), 2);
            }
            return dPercent;
        }

        public double CalculateTotalLoss()
        {
            int iVacantCount = CalculateVacantUnitCount();
            double dTotalLoss = 0;
            // Only rentable vacancy counts toward the loss; 3 vacant units at an AverageRent of
            // 1250.50 give 3751.50.
            if (iVacantCount > 0)
            {
                dTotalLoss = System.Math.Round((iVacantCount * AverageRent), 2);
            }
            return dTotalLoss;
        }

        //Attributes
        public int RentableUnitCount { get; set; }
        /// <summary>
        /// The constructor does not set this, so it starts at 0 and the rented percentage stays 0
        /// until it is assigned.
        /// </summary>
        public int OccupiedUnitCount { get; set; }
        public int SharedAccomUnitCount { get; set; }
        public int SharedServiceUnitCount { get; set; }
        public double AverageRent { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
