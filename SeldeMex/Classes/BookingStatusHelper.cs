namespace SeldeMex.Classes
{
    /// <summary>
    /// The one-letter Booking.Status code of a status. The two EnumBookingStatus enums share their
    /// numbers, so this hands on to ObveTia's helper.
    /// </summary>
    public static class BookingStatusHelper
    {
        public static string GetStatusValue(EnumBookingStatus bookingStatus)
        {
            return ObveTia.Classes.BookingStatusHelper.GetCharFromStatus((ObveTia.Classes.EnumBookingStatus)(int)bookingStatus);
        }
    }
}
