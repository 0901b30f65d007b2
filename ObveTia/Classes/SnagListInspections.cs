/*
 * Wraps a list of inspection headers, which starts empty, with a response status that starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SnagListInspections
    {
        public List<SnagListInspectionHeader> SnagListInspectionHeaders { get; set; }
        public ResponseStatus Response { get; set; }

        public SnagListInspections()
        {
            SnagListInspectionHeaders = new List<SnagListInspectionHeader>();
            Response = null;
        }

    }
}
