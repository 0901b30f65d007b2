/*
 * Names four client kinds, numbered 0 to 3 in declaration order.
 */
namespace ObveTia.Classes
{
    public enum EnumAuthClientType
    {
        ConfigUtility,
        PropertyApp,
        InvoicingApp,
        RelationsApp
    }
}
