/*
 * Describes one area of a snag list layout with its ID, title, layout ID, area number and the
 * items it contains. AreaNumber starts at 1 while both IDs start at 0, and the item list starts
 * empty rather than null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SnagListArea
    {
        public int SLAreaID { get; set; }
        public string AreaTitle { get; set; }
        public int SLLayoutID { get; set; }
        public int AreaNumber { get; set; }
        public ResponseStatus Response { get; set; }
        public List<SnagListAreaItem> SnagListAreaItems { get; set; }

        public SnagListArea()
        {
            SLAreaID = 0;
            AreaTitle = "";
            SLLayoutID = 0;
            AreaNumber = 1;
            Response = null;
            SnagListAreaItems = new List<SnagListAreaItem>();
        }
    }
}
