namespace ObveTia.Classes
{
    /// <summary>
    /// Zero is a filter meaning any status, not a real damage stage.
    /// </summary>
    public enum EnumDamageStatus
    {
        AnyStatus = 0,
        DamageRecorded = 1,
        WorksOrderCreated = 2,
        DamageRepaired = 3,
        DamageBilled = 4,
        WorksOrderUpdated = 5,
        WorksOrderCompleted = 6,

        // The damage list filters' names (DamagesTable), which the route sends as these numbers.
        None = AnyStatus,
        Available = DamageRecorded,
        Reserved = WorksOrderCreated,
        Billable = DamageRepaired,
        NonBillable = DamageBilled,
        Billed = WorksOrderUpdated,
        Unbilled = WorksOrderCompleted
    }
}
