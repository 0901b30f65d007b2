namespace ObveTia.Classes
{
    /// <summary>
    /// Whether an added cost is a stock item or a text-only remark.
    /// </summary>
    public enum EnumAddCostType
    {
        Item,
        Remark,

        // A charge of a rate (ReservationAdditionalCosts.Type): an item line.
        Rate = Item,
        OneTime = Item
    }
}
