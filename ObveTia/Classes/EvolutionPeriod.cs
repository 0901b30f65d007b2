/*
 * Describes one accounting period; the empty constructor leaves every property at its type
 * default, so the dates start as DateTime.MinValue.
 */
using System;

namespace ObveTia.Classes
{
    public class EvolutionPeriod
    {
        public int PeriodID { get; set; }
        public int PeriodNumber { get; set; }
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
        public bool GlobalBlocked { get; set; }
        public int PeriodFinancialYear { get; set; }

        public EvolutionPeriod()
        { 
        }

    }
}
