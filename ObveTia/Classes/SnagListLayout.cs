/*
 * Describes a snag list layout with its header text, the titles of its two answer options and its
 * areas. The option titles default to Yes and No, and the area list starts empty rather than null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SnagListLayout
    {
        public int SLLayoutID { get; set; }
        public string HeaderText { get; set; }
        public string OptionOneTitle { get; set; }
        public string OptionTwoTitle { get; set; }
        public List<SnagListArea> SnagListAreas { get; set; }
        public ResponseStatus Response { get; set; }

        public SnagListLayout()
        {
            SLLayoutID = 0;
            HeaderText = "";
            OptionOneTitle = "Yes";
            OptionTwoTitle = "No";
            SnagListAreas = new List<SnagListArea>();
            Response = null;
        }
    }
}
