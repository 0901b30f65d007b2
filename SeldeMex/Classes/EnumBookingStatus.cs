/*
 * Lists the booking states, each with an explicit integer from 0 to 13, so a member's number does
 * not change if members are reordered.
 */
namespace SeldeMex.Classes
{
    public enum EnumBookingStatus
    {
        Cancelled = 0,
        Provisional = 1,
        Confirmed = 2,
        Current = 3,
        Invoiced = 4,
        NonRev = 5,
        OnNotice = 6,
        Suspended = 7,
        PartPaid = 8,
        Paid = 9,
        SupplierPaid = 10,
        CommunalU = 11,
        CommunalP = 12,
        Municipal = 13
    }
}
