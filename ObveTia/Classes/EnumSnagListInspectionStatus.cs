namespace ObveTia.Classes
{
    /// <summary>
    /// Explicit values follow the lifecycle order Created, InProgress, Completed.
    /// </summary>
    public enum EnumSnagListInspectionStatus
    {
        Created = 0, //Just Created, no snag lists to start it off
        InProgress = 1, // when first add is performed, turns to 1 automatically
        Completed = 2 // when the Admin User manually changes it
    }
}
