/*
 * Marks a line as an area (1) or an area item (2); the default value 0 matches neither.
 */
namespace ObveTia.Classes
{
    public enum EnumSnagListInspectionLineType
    {
        Area = 1,
        AreaItem = 2
    }
}
