/*
 * Wraps a list of sales representatives that starts empty, with a Response that starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SalesManModels
    {
        public List<SalesManModel> SalesManModelList { get; set; }
        public ResponseStatus Response { get; set; }

        public SalesManModels()
        {
            SalesManModelList = new List<SalesManModel>();
            Response = null;
        }
    }
}
