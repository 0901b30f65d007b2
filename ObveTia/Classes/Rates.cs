/*
 * Wraps a list of rates, starting empty, with a response status that starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class Rates
    {
        public List<Rate> RateList { get; set; }
        public ResponseStatus Response { get; set; }

        public Rates()
        {
            RateList = new List<Rate>();
            Response = null;
        }
    }
}
