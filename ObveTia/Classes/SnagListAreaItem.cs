/*
 * Describes one item within a snag list area: its ID, title, line number and area ID, all starting
 * at zero or as empty strings.
 */
namespace ObveTia.Classes
{
    public class SnagListAreaItem
    {
        public int SLAItemID { get; set; }
        public string ItemTitle { get; set; }
        public int LineNumber { get; set; }
        public int SLAreaID { get; set; }

        public SnagListAreaItem()
        {
            SLAItemID = 0;
            ItemTitle = "";
            LineNumber = 0;
            SLAreaID = 0;
        }
    }
}
