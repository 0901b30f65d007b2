namespace ObveTia.Classes
{
    /// <summary>
    /// Base for commission: gross profit or sales value.
    /// </summary>
    public enum EnumSalesRepCommissionMethod
    {
        GrossProfit,
        Sales
    }
}
