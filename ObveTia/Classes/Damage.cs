/*
 * Records one damage entry with its maintenance item, location, billing and linked works-order
 * fields, and derives a status from them. DetermineStatus reads Repaired, WOHInvoiceNum,
 * WOHPNNumber and BillStatus to pick one of six EnumDamageStatus values. GetStatusDescription and
 * GetShortStatusDescription each call it and turn the result into long or short text. The derived
 * status is recomputed on every call rather than cached, and the Status string property plays no
 * part in it. DamageCategory and DamageImportance each hold two integer IDs.
 */
using System;

namespace ObveTia.Classes
{
    public class Damage
    {
        public Damage()
        {
            this.DamageNumber = 0;
            this.DamageID = 0;
            this.MaintenanceTypeID = 0;
            this.MaintenanceTypeDesc = "";
            this.MaintenanceItemID = 0;
            this.MaintenanceItemDesc = "";
            // new DateTime() is DateTime.MinValue, 1 January of year 1. RecordedDate and
            // RecordedTime therefore start far in the past, while WorksOrderDueDate below starts
            // at the current moment.
            this.RecordedDate = new DateTime();
            this.Repaired = false;
            this.XCoordinate = 0;
            this.YCoordinate = 0;
            this.SupplierID = "";
            this.RateCode = "";
            this.ReservationNum = 0;
            this.BillStatus = 0;
            this.BillAmount = 0;
            this.Description = "";
            this.RecordedTime = new DateTime();
            this.PicWhere = 0;
            this.Importance = 0;
            this.Category = 0;
            this.LocationOneID = 0;
            this.LocationOneDesc = "";
            this.LocationTwoID = 0;
            this.LocationTwoDesc = "";
            this.EntryVacant = false;
            this.Cancelled = false;
            this.Status = "";
            this.LinkedWO = 0;
            this.VehicleCode = "";
            this.BookingClientCode = "";
            this.BookingClientDesc = "";
            this.BookingItemCode = "";
            this.WOHInvoiceNum = "";
            this.WOHNumber = 0;
            this.WOHItemCode = "";
            this.WOHPNNumber = "";
            this.WOLDamageID = 0;
            this.WOHComeback = false;
            this.DamageGUID = "";
            this.CreateWorksOrder = false;
            this.WorksOrderDueDate = DateTime.Now;
            this.WorksOrderSupplierCode = "";
            this.Response = null;
        }

        /// <summary>
        /// Unrepaired damage is always DamageRecorded, whatever the other fields hold. For repaired
        /// damage the checks run in order: WOHInvoiceNum equal to the literal "None" wins first,
        /// then an empty WOHPNNumber, and only then does BillStatus decide. For example, Repaired
        /// true, WOHInvoiceNum "", WOHPNNumber "" and BillStatus 2 give DamageBilled; the same with
        /// WOHPNNumber "X1" gives WorksOrderCompleted.
        /// </summary>
        public EnumDamageStatus DetermineStatus()
        {
            EnumDamageStatus theStatus = EnumDamageStatus.DamageRecorded;

            if (this.Repaired)
            {
                // The comparison is exact and case-sensitive, so "none" or " None" does not match
                // and falls through to the later checks.
                if (this.WOHInvoiceNum == "None")
                {
                    theStatus = EnumDamageStatus.WorksOrderCreated;
                }
                else if (this.WOHPNNumber.Length == 0)
                {
                    // Reaching this needs a non-null WOHPNNumber, since the check above calls
                    // .Length on it; the constructor sets it to "". Any nonzero BillStatus,
                    // negative included, counts as billed.
                    theStatus = this.BillStatus == 0 ? EnumDamageStatus.DamageRepaired : EnumDamageStatus.DamageBilled;
                }
                else
                {
                    // Uses the same BillStatus test as above, but because WOHPNNumber is non-empty
                    // the result is a works-order status.
                    theStatus = this.BillStatus == 0 ? EnumDamageStatus.WorksOrderUpdated : EnumDamageStatus.WorksOrderCompleted;
                }
            }

            return theStatus;
        }

        /// <summary>
        /// Maps the derived status to long text. Each of the six values DetermineStatus can return
        /// has a case, so the empty default is reached only if DetermineStatus gains a new value.
        /// </summary>
        public String GetStatusDescription()
        {
            EnumDamageStatus theStatus = this.DetermineStatus();
            String theDesc = "";

            switch (theStatus)
            {
                case EnumDamageStatus.DamageRecorded:
                    theDesc = "Damage Recorded";
                    break;
                case EnumDamageStatus.WorksOrderCreated:
                    theDesc = "Works Order Created";
                    break;
                case EnumDamageStatus.DamageRepaired:
                    theDesc = "Damage Repaired";
                    break;
                case EnumDamageStatus.DamageBilled:
                    theDesc = "Damage Billed";
                    break;
                case EnumDamageStatus.WorksOrderUpdated:
                    theDesc = "Works Order Updated";
                    break;
                case EnumDamageStatus.WorksOrderCompleted:
                    theDesc = "Works Order Completed";
                    break;
                default:
                    break;
            }

            return theDesc;
        }

        /// <summary>
        /// Uses the same switch as GetStatusDescription with shorter labels; for example,
        /// WorksOrderCompleted gives "WO Completed". The two switches must be kept in step when a
        /// status is added.
        /// </summary>
        public String GetShortStatusDescription()
        {
            EnumDamageStatus theStatus = this.DetermineStatus();
            String theDesc = "";

            switch (theStatus)
            {
                case EnumDamageStatus.DamageRecorded:
                    theDesc = "Recorded";
                    break;
                case EnumDamageStatus.WorksOrderCreated:
                    theDesc = "WO Created";
                    break;
                case EnumDamageStatus.DamageRepaired:
                    theDesc = "Repaired";
                    break;
                case EnumDamageStatus.DamageBilled:
                    theDesc = "Billed";
                    break;
                case EnumDamageStatus.WorksOrderUpdated:
                    theDesc = "WO Updated";
                    break;
                case EnumDamageStatus.WorksOrderCompleted:
                    theDesc = "WO Completed";
                    break;
                default:
                    break;
            }

            return theDesc;
        }

        public Int32 DamageNumber { get; set; }
        public Int32 DamageID { get; set; }
        public Int32 MaintenanceTypeID { get; set; }
        public String MaintenanceTypeDesc { get; set; }
        public Int32 MaintenanceItemID { get; set; }
        public String MaintenanceItemDesc { get; set; }
        public DateTime RecordedDate { get; set; }
        public Boolean Repaired { get; set; }
        public Int32 XCoordinate { get; set; }
        public Int32 YCoordinate { get; set; }
        public String SupplierID { get; set; }
        public String RateCode { get; set; }
        public Int32 ReservationNum { get; set; }
        /// <summary>
        /// DetermineStatus reads BillStatus only as zero versus nonzero.
        /// </summary>
        public Int32 BillStatus { get; set; }
        public Double BillAmount { get; set; }
        public String Description { get; set; }
        public DateTime RecordedTime { get; set; }
        public Int32 PicWhere { get; set; }
        public Int32 Importance { get; set; }
        public Int32 Category { get; set; }
        public Int32 LocationOneID { get; set; }
        public String LocationOneDesc { get; set; }
        public Int32 LocationTwoID { get; set; }
        public String LocationTwoDesc { get; set; }
        public Boolean EntryVacant { get; set; }
        public Boolean Cancelled { get; set; }
        /// <summary>
        /// This string is separate from the status DetermineStatus derives and is never consulted
        /// by it.
        /// </summary>
        public String Status { get; set; }

        public Int32 LinkedWO { get; set; }
        public String VehicleCode { get; set; }
        public String BookingClientCode { get; set; }
        public String BookingClientDesc { get; set; }
        public String BookingItemCode { get; set; }
        public String WOHInvoiceNum { get; set; }
        public Int32 WOHNumber { get; set; }
        public String WOHItemCode { get; set; }
        public String WOHPNNumber { get; set; }
        public Int32 WOLDamageID { get; set; }
        public String DamageGUID { get; set; }
        public Boolean WOHComeback { get; set; }

        //These fields are only used when a works order must also be created for the repair.
        public Boolean CreateWorksOrder { get; set; }
        public DateTime WorksOrderDueDate { get; set; }
        public String WorksOrderSupplierCode { get; set; }

        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// Holds two integer IDs and has no constructor, so both start at 0.
    /// </summary>
    public class DamageCategory
    {
        public Int32 CategoryNameResId { get; set; }
        public Int32 CategoryIconResId { get; set; }
    }

    public class DamageImportance
    {
        public Int32 ImportanceTitleResId { get; set; }
        public Int32 ImportanceIconResId { get; set; }
    }
}
