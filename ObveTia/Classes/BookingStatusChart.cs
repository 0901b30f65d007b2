/*
 * Keeps per-status booking counts for a chart and converts booking statuses between the enum, a
 * one-letter code and display text. BookingStatusChart only stores numbers, which are all zero at
 * the start. BookingStatusHelper is stateless: GetCharFromStatus and GetStatusFromChar are
 * inverses across the thirteen listed statuses, and GetDescFromStatus supplies the label. Unknown
 * input never throws; it yields either an empty string or Cancelled.
 */
using System;

namespace ObveTia.Classes
{
    public class BookingStatusChart
    {
        public BookingStatusChart()
        {
            CanceledCount = 0;
            ReservedCount = 0;
            ConfirmedCount = 0;
            CurrentCount = 0;
            InvoicedCount = 0;
            PartPaidCount = 0;
            PaidCount = 0;
            SuppPaidCount = 0;
            UpdatedCount = 0;
            Response = null;
        }

        public Int32 CanceledCount { get; set; }
        public Int32 ReservedCount { get; set; }
        public Int32 ConfirmedCount { get; set; }
        public Int32 CurrentCount { get; set; }
        public Int32 InvoicedCount { get; set; }
        public Int32 PartPaidCount { get; set; }
        public Int32 PaidCount { get; set; }
        public Int32 SuppPaidCount { get; set; }
        public Int32 UpdatedCount { get; set; }

        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// The three switch tables must be changed together. A new EnumBookingStatus value needs a
    /// letter in GetCharFromStatus, the reverse case in GetStatusFromChar and a label in
    /// GetDescFromStatus; otherwise it becomes "" and then reads back as Cancelled.
    /// </summary>
    public static class BookingStatusHelper
    {
        /// <summary>
        /// Returns the one-letter code for a status: Paid gives "B" and Confirmed gives "D", so the
        /// letters are not the initials of the names. Any value outside the listed cases, such as
        /// an integer cast to the enum, falls through to the default and returns "".
        /// </summary>
        public static String GetCharFromStatus(EnumBookingStatus bookingStatus)
        {
            String Ch = "";

            switch (bookingStatus)
            {
                case EnumBookingStatus.Cancelled:
                    Ch = "C";
                    break;
                case EnumBookingStatus.Provisional:
                    Ch = "P";
                    break;
                case EnumBookingStatus.Confirmed:
                    Ch = "D";
                    break;
                case EnumBookingStatus.ResStart:
                    Ch = "L";
                    break;
                case EnumBookingStatus.ResEnd:
                    Ch = "A";
                    break;
                case EnumBookingStatus.NonRev:
                    Ch = "N";
                    break;
                case EnumBookingStatus.OnNotice:
                    Ch = "O";
                    break;
                case EnumBookingStatus.Suspended:
                    Ch = "S";
                    break;
                case EnumBookingStatus.PartPaid:
                    Ch = "Q";
                    break;
                case EnumBookingStatus.Paid:
                    Ch = "B";
                    break;
                case EnumBookingStatus.SupplierPaid:
                    Ch = "F";
                    break;
                case EnumBookingStatus.CommunualUnprocessed:
                    Ch = "H";
                    break;
                case EnumBookingStatus.CommunalProcessed:
                    Ch = "R";
                    break;
                // Leaves Ch as "", which GetStatusFromChar turns back into Cancelled.
                default:
                    break;
            }

            return Ch;
        }

        /// <summary>
        /// Reverses GetCharFromStatus with a case-sensitive exact match: "B" gives Paid, but "b", "
        /// B" and "" match nothing. A null string also reaches the default without throwing.
        /// </summary>
        public static EnumBookingStatus GetStatusFromChar(String statusChar)
        {
            // Cancelled is both the mapping for "C" and the fallback, so a caller cannot tell an
            // unknown code from a cancelled booking by the result alone.
            EnumBookingStatus retStat = EnumBookingStatus.Cancelled;

            switch (statusChar)
            {
                case "C":
                    retStat = EnumBookingStatus.Cancelled;
                    break;
                case "P":
                    retStat = EnumBookingStatus.Provisional;
                    break;
                case "D":
                    retStat = EnumBookingStatus.Confirmed;
                    break;
                case "L":
                    retStat = EnumBookingStatus.ResStart;
                    break;
                case "A":
                    retStat = EnumBookingStatus.ResEnd;
                    break;
                case "N":
                    retStat = EnumBookingStatus.NonRev;
                    break;
                case "O":
                    retStat = EnumBookingStatus.OnNotice;
                    break;
                case "S":
                    retStat = EnumBookingStatus.Suspended;
                    break;
                case "Q":
                    retStat = EnumBookingStatus.PartPaid;
                    break;
                case "B":
                    retStat = EnumBookingStatus.Paid;
                    break;
                case "F":
                    retStat = EnumBookingStatus.SupplierPaid;
                    break;
                case "H":
                    retStat = EnumBookingStatus.CommunualUnprocessed;
                    break;
                case "R":
                    retStat = EnumBookingStatus.CommunalProcessed;
                    break;
                default:
                    break;
            }

            return retStat;
        }

        /// <summary>
        /// Gives the text shown for a status. The labels follow meaning rather than the enum name:
        /// Provisional shows "Reserved", ResStart shows "Current" and ResEnd shows "Invoiced". No
        /// method maps a label back to a status.
        /// </summary>
        public static String GetDescFromStatus(EnumBookingStatus bookingStatus)
        {
            String Desc = "";

            switch (bookingStatus)
            {
                case EnumBookingStatus.Cancelled:
                    Desc = "Cancelled";
                    break;
                case EnumBookingStatus.Provisional:
                    Desc = "Reserved";
                    break;
                case EnumBookingStatus.Confirmed:
                    Desc = "Confirmed";
                    break;
                case EnumBookingStatus.ResStart:
                    Desc = "Current";
                    break;
                case EnumBookingStatus.ResEnd:
                    Desc = "Invoiced";
                    break;
                case EnumBookingStatus.NonRev:
                    Desc = "Suspended";
                    break;
                case EnumBookingStatus.OnNotice:
                    Desc = "On Notice";
                    break;
                case EnumBookingStatus.Suspended:
                    Desc = "Suspended";
                    break;
                case EnumBookingStatus.PartPaid:
                    Desc = "Partially Paid";
                    break;
                case EnumBookingStatus.Paid:
                    Desc = "Paid";
                    break;
                case EnumBookingStatus.SupplierPaid:
                    Desc = "Supplier Paid";
                    break;
                case EnumBookingStatus.CommunualUnprocessed:
                    Desc = "Communal (U)";
                    break;
                case EnumBookingStatus.CommunalProcessed:
                    Desc = "Communal (P)";
                    break;
                // Unlisted values return "", the same fallback GetCharFromStatus uses.
                default:
                    break;
            }

            return Desc;
        }
    }
}
