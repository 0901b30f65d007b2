/*
 * Holds rented, total and communal area and derives vacant area and rented and vacant percentages,
 * each rounded to two decimals. CalculateVacantAreaPercent reuses CalculateVacantArea, so both
 * agree on when vacancy is zero. CommunalArea plays no part in these calculations.
 */
using System;

namespace ObveTia.Classes
{
    public class LeasesSizeChart
    {
        public LeasesSizeChart()
        {
            RentedArea = 0;
            TotalArea = 0;
            CommunalArea = 0;
            Response = null;
        }

        public double CalculateVacantArea()
        {
            double dblVacant = 0;

            // Vacancy is positive only when total exceeds rented, so an over-rented record gives 0
            // instead of a negative value. For example, total 1000 and rented 1250 gives 0.
            if(TotalArea > RentedArea)
            {
                dblVacant = Math.Round(TotalArea - RentedArea, 2);
            }

            return dblVacant;
        }

        public double CalculateRentedAreaPercent()
        {
            double dblRentedPerc = 0;
            // The check on TotalArea avoids dividing by zero. For example, rented 250 of total
            // 1000 gives 25.
            if((TotalArea > 0) && (RentedArea > 0))
            {
                dblRentedPerc = Math.Round((RentedArea / TotalArea) * 100, 2);
            }
            return dblRentedPerc;
        }

        public double CalculateVacantAreaPercent()
        {
            double dblVacantPerc = 0;
            if(TotalArea > 0)
            {
                double dblVacant = CalculateVacantArea();
                // For example, total 1000 and rented 750 leave 250 vacant, which gives 25; a zero
                // vacancy returns 0.
                if(dblVacant > 0)
                {
                    dblVacantPerc = Math.Round((dblVacant / TotalArea) * 100, 2);
                }
            }

            return dblVacantPerc;
        }

        public double RentedArea { get; set; }
        public double TotalArea { get; set; }
        public double CommunalArea { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
