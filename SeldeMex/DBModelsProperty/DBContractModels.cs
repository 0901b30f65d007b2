/*
 * Models of a contract, its items, its deposit and each item's periods, nested so that one
 * DBContract carries everything beneath it. Constructors set the strings they touch to empty text,
 * dates to today and lists to empty lists. A freshly built object therefore has no nulls in those
 * members. ContractPeriod has no constructor, so its dates are DateTime.MinValue until set.
 * Looking up and adding periods both work on whole dates and drop the time of day.
 */
using System;
using System.Collections.Generic;

namespace SeldeMex.DBModelsProperty
{
    /// <summary>
    /// A Contracts row with its items and deposit. ContractType holds an EnumContractType value.
    /// </summary>
    public class DBContract
    {
        public DBContract()
        {
            CustomerCode = "";
            OrderNum = "";
            Comments = "";
            AgentCode = "";
            // DateTime.Now.Date is today at midnight, so a new contract starts and ends on the
            // same day until its dates are set.
            DateStart = DateTime.Now.Date;
            DateEnd = DateTime.Now.Date;
            // Created here so callers can add items and set deposit fields without a null check on
            // a new contract.
            ContractItems = new List<DBContractItem>();
            ContractDeposit = new DBContractDeposit();
        }

        public int ID { get; set; }
        public string CustomerCode { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        public bool ReservationsMade { get; set; }
        public bool Cancelled { get; set; }
        public int PaymentDay { get; set; }
        public bool Completed { get; set; }
        public int ContractMonths { get; set; }
        public int ContractType { get; set; }
        public float LastAppliedCommissionPerc { get; set; }
        public string OrderNum { get; set; }
        public bool UseDepBankGuarantee { get; set; }
        public string Comments { get; set; }
        public float TaxPerc { get; set; }
        public string AgentCode { get; set; }
        public List<DBContractItem> ContractItems { get; set; }
        public DBContractDeposit ContractDeposit { get; set; }
    }

    /// <summary>
    /// A ContractItems row, with the periods (and their reservations) the contract covers.
    /// </summary>
    public class DBContractItem
    {
        public DBContractItem()
        {
            ItemCode = "";
            // An empty list, so GetContractPeriod returns null rather than throwing on a new item.
            ContractPeriods = new List<ContractPeriod>();
        }

        public int ContractID { get; set; }
        public string ItemCode { get; set; }
        public float InitialAmount { get; set; }
        public float SubhireInitialAmount { get; set; }
        public float SubhireEscPerc { get; set; }
        public int SubhireEscMonth { get; set; }
        public int EscMonth { get; set; }
        public float EscPerc { get; set; }
        public float MarketRelatedAmount { get; set; }
        public float StandardAmount { get; set; }
        public float Floorspace { get; set; }
        public bool YearlyEsc { get; set; }
        public bool SubhireYearlyEsc { get; set; }
        public float MConEscBase { get; set; }
        public List<ContractPeriod> ContractPeriods { get; set; }

        /// <summary>
        /// Returns null when no period has these dates.
        /// </summary>
        public ContractPeriod GetContractPeriod(DateTime startDate, DateTime endDate)
        {
            // Compares .Date on both sides, so the time of day is ignored: a search made at 14:30
            // on a period's start and end days still matches a period stored at midnight. Find
            // returns the first match.
            return ContractPeriods.Find(p => p.StartDate.Date == startDate.Date && p.EndDate.Date == endDate.Date);
        }

        public void AddContractPeriod(DateTime startDate, DateTime endDate)
        {
            // Truncates to the date, matching the lookup above. Nothing here rejects a period that
            // already exists. If a duplicate is added, GetContractPeriod finds the earlier entry.
            ContractPeriods.Add(new ContractPeriod() { StartDate = startDate.Date, EndDate = endDate.Date });
        }
    }

    /// <summary>
    /// A ContractDeposits row.
    /// </summary>
    public class DBContractDeposit
    {
        public DBContractDeposit()
        {
            // All three dates default to today rather than DateTime.MinValue.
            DateRaised = DateTime.Now.Date;
            DateCompleted = DateTime.Now.Date;
            DateDue = DateTime.Now.Date;
        }

        public int ID { get; set; }
        public int ContractID { get; set; }
        public float Amount { get; set; }
        public float AmountPaid { get; set; }
        public bool Raised { get; set; }
        public DateTime DateRaised { get; set; }
        public bool Applied { get; set; }
        public bool Refunded { get; set; }
        public DateTime DateCompleted { get; set; }
        public DateTime DateDue { get; set; }
        public float ForfeitAmount { get; set; }
        public float ForfeitPerc { get; set; }
        public float OriginalAmt { get; set; }
    }

    /// <summary>
    /// One period of a contract item and the reservation made for it (null until made).
    /// </summary>
    public class ContractPeriod
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DBBooking Reservation { get; set; }
    }
}
