/*
 * Holds a single filter kind, CategoryFilter, whose value is 0.
 */
namespace ObveTia.Classes
{
    public enum EnumMobileAppDefCustFilterType
    {
        CategoryFilter
    }
}
