/*
 * Holds the data for a new contract: existing customer or prospect codes, parent contact and
 * address fields, student number, room, dates, contract type, staff code, and rent and deposit
 * amounts. The constructor sets text fields to empty and amounts to zero, and sets a default
 * contract window running from today to three months ahead.
 */
using System;

namespace ObveTia.Classes
{
    public class OAppContractModel
    {
        public OAppContractModel()
        {
            ExistingCustomerCode = "";
            ProspectCode = "";
            ProspectDSCode = "";
            ParentName = "";
            ParentSurname = "";
            ParentCellNo = "";
            ParentTelNo = "";
            ParentEmailAddress = "";
            ParentAddress = "";
            ParentSuburb = "";
            ParentCity = "";
            StudentNumber = "";
            ParentProvince = "";
            RoomCode = "";

            // The start date comes from the local clock with the time cut off, and is stored as a
            // yyyyMMdd string.
            DateTime dtNow = DateTime.Now;
            dtNow = dtNow.Date;

            ContractStartDate = dtNow.ToString("yyyyMMdd");
            // The clock is read a second time for the end date, so a construction that crosses
            // midnight gets an end date measured from the following day.
            dtNow = DateTime.Now;
            dtNow = dtNow.Date;
            // AddMonths clamps to the last day of a shorter month, so a start on the 30th of
            // November ends on the last day of February.
            dtNow = dtNow.AddMonths(3);
            ContractEndDate = dtNow.ToString("yyyyMMdd");
            ContractType = 0;
            // StaffCode defaults to the string "0", not an empty string.
            StaffCode = "0";
            MonthlyRentAmt = 0;
            DepositAmt = 0;
        }

        public string ExistingCustomerCode { get; set; }
        public string ProspectCode { get; set; }
        public string ProspectDSCode { get; set; }
        public string ParentName { get; set; }
        public string ParentSurname { get; set; }
        public string ParentCellNo { get; set; }
        public string ParentTelNo { get; set; }
        public string ParentEmailAddress { get; set; }
        public string ParentAddress { get; set; }
        public string ParentSuburb { get; set; }
        public string ParentCity { get; set; }
        public string ParentProvince { get; set; }
        public string StudentNumber { get; set; }
        public string RoomCode { get; set; }
        public string ContractStartDate { get; set; }
        public string ContractEndDate { get; set; }
        public int ContractType { get; set; }
        public string StaffCode { get; set; }
        /// <summary>
        /// These amounts are float, unlike the double amounts used in the other model classes.
        /// </summary>
        public float MonthlyRentAmt { get; set; }
        public float DepositAmt { get; set; }
    }
}
