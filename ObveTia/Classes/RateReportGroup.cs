/*
 * Accumulates tax-inclusive amounts into report groups and splits each amount into excl and tax
 * parts. RateReportGroupTotals holds one RateReportGroupTotal per RateReportGroup.
 * SetupReportGroupTotals must run first to build that list. AutoAddToReportGroupTotal then routes
 * each amount to a group by ZalvoviaID, or to a fallback group with ID -1, and the GetGrandTotal
 * methods sum the groups. ResetReportGroupTotals clears the running sums but keeps the groups.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// Plain group definition; ZalvoviaID is the key that amounts are matched on, and a group with
    /// ID -1 acts as the fallback in RateReportGroupTotals.
    /// </summary>
    public class RateReportGroup
    {
        public int ID { get; set; }
        public int ZalvoviaID { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Running sums for one group. The backing fields keep full precision and only the getters
    /// round to two decimals, so the stored sums are not rounded again after each add.
    /// </summary>
    public class RateReportGroupTotal
    {
        public RateReportGroup ReportGroup { get; set; }

        private double _totalExcl;
        public double TotalExcl { 
            get{ return Math.Round(_totalExcl, 2); } 
            set{ this._totalExcl = value; } 
        }

        private double _totalTax;
        public double TotalTax { 
            get { return Math.Round(_totalTax, 2); } 
            set { this._totalTax = value; } }


        private double _totalIncl;
        public double TotalIncl { 
            get { return Math.Round(_totalIncl, 2); } 
            set { this._totalIncl = value; } 
        }


        public void ResetTotals()
        {
            _totalExcl = 0;
            _totalTax = 0;
            _totalIncl = 0;
        }

        /// <summary>
        /// Splits an inclusive amount and adds its parts to the sums. Tax is backed out only when
        /// both flags are true and taxPerc is positive; otherwise the whole amount counts as excl.
        /// Example: inclAmount 115 and taxPerc 15 give excl 115 * 100/115 = 100.00 and tax 15.00.
        /// </summary>
        public void AddToReportGroupTotal(bool companyAllowsTax, bool rateAllowsTax, double inclAmount, double taxPerc)
        {
            double amountExcl;
            if (companyAllowsTax && rateAllowsTax && (taxPerc > 0))
            {
                // The sum 100 + taxPerc is a double, so the division runs in floating point; the
                // excl part is rounded to cents before tax is derived from it.
                amountExcl = Math.Round(inclAmount * (100 / (100 + taxPerc)), 2);
            }
            else
            {
                amountExcl = Math.Round(inclAmount, 2);
            }
            // Tax is the remainder after the rounded excl part rather than inclAmount times the
            // rate, so the two parts add back to inclAmount to within rounding; in the untaxed
            // branch this remainder is only what rounding left over.
            double amountTax = Math.Round(inclAmount - amountExcl, 2);

            _totalExcl = _totalExcl + amountExcl;
            _totalTax = _totalTax + amountTax;
            // The inclusive sum receives the raw amount, not a rounded one; the TotalIncl getter
            // rounds it on read.
            _totalIncl = _totalIncl + inclAmount;
        }
    }


    public class RateReportGroupTotals
    {
        public List<RateReportGroupTotal> ReportGroupTotals { get; set; }

        public RateReportGroupTotals()
        {
            ReportGroupTotals = new List<RateReportGroupTotal>();
        }

        /// <summary>
        /// Zeroes every group's sums in place; the group objects and their ReportGroup links are
        /// kept, so setup does not need to run again.
        /// </summary>
        public void ResetReportGroupTotals()
        {
            if (ReportGroupTotals.Count > 0)
            {
                foreach (var rgTotal in ReportGroupTotals)
                {
                    rgTotal.ResetTotals();
                }
            }
        }

        /// <summary>
        /// Replaces the list with a fresh zeroed total per group, in input order, discarding any
        /// totals gathered before. A null reportGroups throws on Count, and duplicate groups
        /// produce duplicate totals.
        /// </summary>
        public void SetupReportGroupTotals(List<RateReportGroup> reportGroups)
        {
            ReportGroupTotals = new List<RateReportGroupTotal>();
            if (reportGroups.Count > 0)
            {
                foreach (var rg in reportGroups)
                {
                    RateReportGroupTotal rgTotal = new RateReportGroupTotal();
                    rgTotal.ReportGroup = rg;
                    ReportGroupTotals.Add(rgTotal);
                }
            }
        }

        /// <summary>
        /// Adds an amount to the group whose ZalvoviaID matches. If no group matches, it goes to the
        /// group with ID -1 if there is one, and is otherwise dropped.
        /// </summary>
        public void AutoAddToReportGroupTotal(bool companyAllowsTax, bool rateAllowsTax, double inclAmount, double taxPerc, int rateReportGroupZalvoviaID)
        {
            bool amountAdded = false;
            // Amounts of zero or below are ignored entirely, and so is every amount while no
            // groups are set up, so a negative amount never reduces a total.
            if ((ReportGroupTotals.Count > 0) && (inclAmount > 0))
            { 
                // An ZalvoviaID below zero skips the lookup and goes straight to the group with ID
                // -1.
                if (rateReportGroupZalvoviaID > -1)
                {
                    foreach (var rgTotal in ReportGroupTotals)
                    {
                        // The first group with a matching ZalvoviaID receives the amount; later
                        // groups sharing that ID never do.
                        if (rgTotal.ReportGroup.ZalvoviaID == rateReportGroupZalvoviaID)
                        {
                            rgTotal.AddToReportGroupTotal(companyAllowsTax, rateAllowsTax, inclAmount, taxPerc);
                            amountAdded = true;
                            break;
                        }
                    }
                }

                if (amountAdded == false)
                {
                    // If several groups have ID -1, only the first one found is used.
                    RateReportGroupTotal rateReportGroupTotalFound = ReportGroupTotals.Find(c => c.ReportGroup.ID == -1);
                    if (rateReportGroupTotalFound != null)
                    {
                        rateReportGroupTotalFound.AddToReportGroupTotal(companyAllowsTax, rateAllowsTax, inclAmount, taxPerc);
                    }
                }
            }
        }

        /// <summary>
        /// Sums the already rounded per-group TotalExcl values and rounds again, so the result is a
        /// sum of two-decimal figures, not of the raw sums. Example: two groups holding 10.004 each
        /// read 10.00 apiece and give 20.00, where the raw sum 20.008 would round to 20.01.
        /// </summary>
        public double GetGrandTotalExcl()
        {
            double totalExcl = 0;

            if (ReportGroupTotals.Count > 0)
            {
                foreach (var rgTotal in ReportGroupTotals)
                {
                    totalExcl = totalExcl + rgTotal.TotalExcl;
                }
            }

            return Math.Round(totalExcl, 2);
        }

        /// <summary>
        /// Same pattern as GetGrandTotalExcl, applied to each group's rounded TotalTax.
        /// </summary>
        public double GetGrandTotalTax()
        {
            double totalTax = 0;

            if (ReportGroupTotals.Count > 0)
            {
                foreach (var rgTotal in ReportGroupTotals)
                {
                    totalTax = totalTax + rgTotal.TotalTax;
                }
            }

            return Math.Round(totalTax,2);
        }

        /// <summary>
        /// Built from each group's rounded TotalIncl, so it need not equal GetGrandTotalExcl plus
        /// GetGrandTotalTax to the cent.
        /// </summary>
        public double GetGrandTotalIncl()
        {
            double totalIncl = 0;

            if (ReportGroupTotals.Count > 0)
            {
                foreach (var rgTotal in ReportGroupTotals)
                {
                    totalIncl = totalIncl + rgTotal.TotalIncl;
                }
            }

            return Math.Round(totalIncl, 2);
        }


    }
}
