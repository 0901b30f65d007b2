/*
 * Holds one booking record as a flat set of public, unvalidated properties and gives every field a
 * usable default when an instance is constructed. Strings start empty rather than null, and
 * numbers and flags start at zero or false. Dates are read from the clock at construction time. A
 * new instance can therefore be filled field by field and read back without null checks. The class
 * only carries values and does no reading or writing of its own.
 */
using System;
using SeldeMex.Classes;

namespace SeldeMex.DBModelsProperty
{
    public class DBBooking
    {
        /// <summary>
        /// Each DateTime.Now call below reads the clock separately. CreationTimeStamp,
        /// LastModified, the licence expiry dates and the charge dates of one instance can
        /// therefore differ by a few ticks and need not be exactly equal.
        /// </summary>
        public DBBooking()
        {
            this.BookingNumber = 0;
            this.ItemCode = "";
            this.ItemPrice = 0;
            this.RequestedCategory = "";
            // Status is stored as the string that GetStatusValue returns for Provisional, not as
            // the enum. Code that compares Status has to compare against values produced by the
            // same helper.
            this.Status = BookingStatusHelper.GetStatusValue(EnumBookingStatus.Provisional);
            this.OrderNum = "";
            // AddMonths keeps the day of month where it can and otherwise clamps to the month's
            // last day. A booking created on the 31st, six months before a 30-day month, expires
            // on that month's 30th. The time of day from DateTime.Now is kept here, unlike
            // ArrivalDate.
            this.ExpiryDate = DateTime.Now.AddMonths(6);
            this.StaffCode = "";
            this.ClientCode = "";
            this.ClientDescription = "";
            // .Date truncates to midnight, so arrival and departure both default to today with no
            // time part. The default stay therefore spans zero days, even though DurationCharged
            // starts at 1.
            this.ArrivalDate = DateTime.Now.Date;
            // The time-of-day fields use 1899-12-30, day zero of the OLE Automation date scheme,
            // as their date part. That date part carries no day of its own, and the value stands
            // for 08:00.
            this.ArrivalTime = new DateTime(1899, 12, 30, 8, 0, 0);
            this.DepartureDate = DateTime.Now.Date;
            this.DepartureTime = new DateTime(1899, 12, 30, 8, 0, 0);
            this.ArrivalMode = "";
            this.ArrivalNotes = "";
            this.GeneralNotes = "";
            this.CreationTimeStamp = DateTime.Now;
            this.GroupNumber = 0;
            this.RateCode = "";
            this.QtyMain = 1;
            this.ActualMain = "";
            this.DPercentage = 0;
            this.DAmount = 0;
            this.DDateRaised = "";
            this.DDateApplied = "";
            this.DDatePaid = "";
            this.DCCCNumber = "";
            this.DPaymentType = "";
            this.DCCType = "";
            this.DCCExpDate = "";
            this.CVVNum = "";
            this.Invoiced = false;
            this.InvoiceNum = "";
            this.DurationCharged = 1;
            this.KMOut = 0;
            this.KMIn = 0;
            this.KMFree = 0;
            this.Remarks = "";
            this.DeliveryAddress1 = "";
            this.DeliveryAddress2 = "";
            this.DeliveryAddress3 = "";
            this.DeliveryAddress4 = "";
            this.DeliveryAddress5 = "";
            this.AgentCode = "";
            this.Excess = 0;
            this.ARStandardPremium = 0;
            this.ARStandardAmount = 0;
            this.ARSuperPremium = 0;
            this.ARSuperAmount = 0;
            this.Driver1Desc = "";
            this.Driver2Desc = "";
            this.Driver3Desc = "";
            this.Driver1IDNum = "";
            this.Driver2IDNum = "";
            this.Driver3IDNum = "";
            this.Driver1Passport = "";
            this.Driver2Passport = "";
            this.Driver3Passport = "";
            this.UseQtyPrice = false;
            this.SubhireNum = 0;
            this.UserDefined1 = "";
            this.UserDefined2 = "";
            this.Category = "";
            this.ARRental = 0;
            this.ARInsurance = 0;
            this.ARContract = 0;
            this.Driver1License = "";
            this.Driver2License = "";
            this.Driver3License = "";
            this.ReplacedBy = 0;
            this.ContractID = 0;
            this.RANumber = 0;
            // ETA defaults to midnight of the same 1899-12-30 zero date used by the time fields,
            // not to today.
            this.ETA = new DateTime(1899, 12, 30);
            this.FuelUsed = 0;
            this.Discount = 0;
            this.DiscountPerc = 0;
            this.LastModified = DateTime.Now;
            this.SHItemDescription = "";
            this.CreditNoteNum = "";
            this.MunicipalCostsTotal = 0;
            this.MunicipalInvNum = "";
            this.StartBranchID = 0;
            this.EndBranchID = 0;
            // Licence expiry dates default to the full current timestamp, not .Date. Unlike
            // ArrivalDate, they therefore carry the time of day of construction.
            this.Driver1LicenseExpDate = DateTime.Now;
            this.Driver2LicenseExpDate = DateTime.Now;
            this.Driver3LicenseExpDate = DateTime.Now;
            this.Driver1Address1 = "";
            this.Driver1Address2 = "";
            this.Driver2Address1 = "";
            this.Driver2Address2 = "";
            this.Driver3Address1 = "";
            this.Driver3Address2 = "";
            this.AgentNotes = "";
            this.AgentFinancialNotes = "";
            this.AgentCommission = 0;
            this.ReserveAmount = 0;
            this.NoticePeriodPaid = false;
            this.FixedCommAmount = 0;
            this.CommissionType = 0;
            this.NumberOfAdults = 0;
            this.NumberOfChildren = 0;
            this.FixedCommPerc = 0;
            this.RefundableChargesUpdated = false;
            this.RefundableChargesInvNum = "";
            // PriceCalculation is set to 2, while every other int property in this constructor
            // starts at 0 or 1.
            this.PriceCalculation = 2;
            this.JobId = 0;
            // DateChargeFrom and DateChargeTo both start at the construction moment, give or take
            // a few ticks. A fresh booking therefore has an empty charge range until both are set.
            this.DateChargeFrom = System.DateTime.Now;
            this.DateChargeTo = System.DateTime.Now;
            this.DownDays = 0;
            this.UseDepBankGuarantee = false;
            this.TaxPerc = 0;
            this.OldTaxSystem = false;
            this.TaxCode = 0;
        }
        
        /// <summary>
        /// Every property is an auto-property with no validation. Values assigned after
        /// construction, including null strings, replace the defaults unchecked.
        /// </summary>
        public int BookingNumber { get; set; }
        public string ItemCode { get; set; }
        /// <summary>
        /// Prices and amounts here are float, which holds about seven significant digits. For
        /// example, 1234567.89 is kept as 1234567.875.
        /// </summary>
        public float ItemPrice { get; set; }
        public string RequestedCategory { get; set; }
        /// <summary>
        /// Status accepts any text; nothing checks it against the booking status values once the
        /// constructor's default is replaced.
        /// </summary>
        public string Status { get; set; }
        public string OrderNum { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string StaffCode { get; set; }
        public string ClientCode { get; set; }
        public string ClientDescription { get; set; }
        public DateTime ArrivalDate { get; set; }
        public DateTime ArrivalTime { get; set; }
        public DateTime DepartureDate { get; set; }
        public DateTime DepartureTime { get; set; }
        public string ArrivalMode { get; set; }
        public string ArrivalNotes { get; set; }
        public string GeneralNotes { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public int GroupNumber { get; set; }
        public string RateCode { get; set; }
        public float QtyMain { get; set; }
        public string ActualMain { get; set; }
        public int DPercentage { get; set; }
        public float DAmount { get; set; }
        public string DDateRaised { get; set; }
        public string DDateApplied { get; set; }
        public string DDatePaid { get; set; }
        public string DCCCNumber { get; set; }
        public string DPaymentType { get; set; }
        public string DCCType { get; set; }
        public string DCCExpDate { get; set; }
        public string CVVNum { get; set; }
        public bool Invoiced { get; set; }
        public string InvoiceNum { get; set; }
        public int DurationCharged { get; set; }
        public int KMOut { get; set; }
        public int KMIn { get; set; }
        public int KMFree { get; set; }
        public string Remarks { get; set; }
        public string DeliveryAddress1 { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryAddress3 { get; set; }
        public string DeliveryAddress4 { get; set; }
        public string DeliveryAddress5 { get; set; }
        public string AgentCode { get; set; }
        public float Excess { get; set; }
        public float ARStandardPremium { get; set; }
        public float ARStandardAmount { get; set; }
        public float ARSuperPremium { get; set; }
        public float ARSuperAmount { get; set; }
        public string Driver1Desc { get; set; }
        public string Driver2Desc { get; set; }
        public string Driver3Desc { get; set; }
        public string Driver1IDNum { get; set; }
        public string Driver2IDNum { get; set; }
        public string Driver3IDNum { get; set; }
        public string Driver1Passport { get; set; }
        public string Driver2Passport { get; set; }
        public string Driver3Passport { get; set; }
        public bool UseQtyPrice { get; set; }
        public int SubhireNum { get; set; }
        public string UserDefined1 { get; set; }
        public string UserDefined2 { get; set; }
        public string Category { get; set; }
        public float ARRental { get; set; }
        public float ARInsurance { get; set; }
        public float ARContract { get; set; }
        public string Driver1License { get; set; }
        public string Driver2License { get; set; }
        public string Driver3License { get; set; }
        public int ReplacedBy { get; set; }
        public int ContractID { get; set; }
        public int RANumber { get; set; }
        public DateTime ETA { get; set; }
        public int FuelUsed { get; set; }
        public float Discount { get; set; }
        public int DiscountPerc { get; set; }
        public DateTime LastModified { get; set; }
        public string SHItemDescription { get; set; }
        public string CreditNoteNum { get; set; }
        public float MunicipalCostsTotal { get; set; }
        public string MunicipalInvNum { get; set; }
        public int StartBranchID { get; set; }
        public int EndBranchID { get; set; }
        public DateTime Driver1LicenseExpDate { get; set; }
        public DateTime Driver2LicenseExpDate { get; set; }
        public DateTime Driver3LicenseExpDate { get; set; }
        public string Driver1Address1 { get; set; }
        public string Driver1Address2 { get; set; }
        public string Driver2Address1 { get; set; }
        public string Driver2Address2 { get; set; }
        public string Driver3Address1 { get; set; }
        public string Driver3Address2 { get; set; }
        public string AgentNotes { get; set; }
        public string AgentFinancialNotes { get; set; }
        public float AgentCommission { get; set; }
        public float ReserveAmount { get; set; }
        public bool NoticePeriodPaid { get; set; }
        public float FixedCommAmount { get; set; }
        public int CommissionType { get; set; }
        public int NumberOfAdults { get; set; }
        public int NumberOfChildren { get; set; }
        public float FixedCommPerc { get; set; }
        public bool RefundableChargesUpdated { get; set; }
        public string RefundableChargesInvNum { get; set; }
        public int PriceCalculation { get; set; }
        public int JobId { get; set; }
        public DateTime DateChargeFrom { get; set; }
        public DateTime DateChargeTo { get; set; }
        public int DownDays { get; set; }
        public bool UseDepBankGuarantee { get; set; }
        public float TaxPerc { get; set; }
        public bool OldTaxSystem { get; set; }
        public int TaxCode { get; set; }

    }
}
