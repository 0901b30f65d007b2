namespace ObveTia.Classes
{
    /// <summary>
    /// Base for commission: gross profit or sales value.
    /// </summary>
    public enum EnumSalesRepCommissionMethod
    {
        GrossProfit,
        Sales,

        // The Pastel (ComMethod 0 / other) and Evolution (Method 1 / other) names, by position.
        INCLVAT = GrossProfit,
        EXCLVAT = Sales,
        TargetCommissionAmounts = GrossProfit,
        TargetCommissionPercentage = Sales
    }
}
