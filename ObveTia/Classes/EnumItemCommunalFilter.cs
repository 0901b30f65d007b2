namespace ObveTia.Classes
{
    /// <summary>
    /// Explicit 0 for no filter; the rest follow at 1 to 4 in order.
    /// </summary>
    public enum EnumItemCommunalFilter
    {
        // Items Categories Logic Combinations:
        NoFilter = 0,
        StandardOnly,
        ChildOnly,
        StandardAndChild,
        CommunalParentOnly,

        // ItemTable's names for the same filters, which the route sends as these numbers.
        Everything = NoFilter,
        CommunalOnly2016 = StandardOnly,
        CommunalOnly2015e = ChildOnly,
        CommunalOnly = StandardAndChild,
        Regular = CommunalParentOnly
    }
}
