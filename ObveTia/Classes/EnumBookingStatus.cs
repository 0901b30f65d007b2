namespace ObveTia.Classes
{
    /// <summary>
    /// Values are implicit from 0 in declaration order, so reordering changes stored numbers.
    /// </summary>
    public enum EnumBookingStatus
    {
        Cancelled, //Unit booking on unit cancelled
        Provisional, //Unit booking on unit provisional
        Confirmed, //Unit booking on unit confirmed
        ResStart, //Unit booking on unit resstart
        ResEnd, //Unit booking on unit resend
        NonRev, //Unit booking on unit complimentary
        OnNotice, //Unit booking no notice
        Suspended, //The booking is in a paused state, further KeyMoney can't be reversed
        /// <summary>
        /// These three map to separate key-money status codes, not to this enum's own numbering.
        /// </summary>
        PartPaid, //The evoBookingKeyMoney.BookingStatus = 1
        Paid, //The evoBookingKeyMoney.BookingStatus = 5
        SupplierPaid, //The evoBookingKeyMoney.BookingStatus = 6
        CommunualUnprocessed, // For dates where booking is not processed
        CommunalProcessed //For dates where booking has been processed
    }
}
