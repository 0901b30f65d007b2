/*
 * Wraps a list of bookings with a status; the list starts empty, never null, and Response starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class Bookings
    {
        public Bookings()
        {
            this.BookingList = new List<Booking>();
            this.Response = null;
        }

        public List<Booking> BookingList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
