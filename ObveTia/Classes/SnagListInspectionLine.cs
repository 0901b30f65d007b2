/*
 * Describes one line of an inspection, which is either an area heading or an area item as set by
 * LineType, together with the answered option, remarks and damage number. The constructor makes a
 * new line an Area line numbered 1 with no option selected. An OptionSelected of 0 is what
 * SnagListInspectionHeader counts as unanswered.
 */
namespace ObveTia.Classes
{
    public class SnagListInspectionLine
    {
        public int SnagListInspectionLineID { get; set; }
        public int SnagListInspectionID { get; set; }
        public EnumSnagListInspectionLineType LineType { get; set; }
        public int AreaID { get; set; }
        public int AreaItemID { get; set; }
        public int LineNumber { get; set; }
        public string LineText { get; set; }
        public int OptionSelected { get; set; }
        public string Remarks { get; set; }
        public int DamageNumber { get; set; }
        public bool MobileAppRemarkLineAdded { get; set; }

        public SnagListInspectionLine()
        {
            SnagListInspectionLineID = 0;
            SnagListInspectionID = 0;
            LineType = EnumSnagListInspectionLineType.Area;
            AreaID = 0;
            AreaItemID = 0;
            LineNumber = 1;
            LineText = "";
            OptionSelected = 0;
            Remarks = "";
            DamageNumber = 0;
            MobileAppRemarkLineAdded = false;
        }
    }
}
