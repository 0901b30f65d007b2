/*
 * With None fixed at -1, Scheduled, InProgress and Completed take 0 to 2.
 */
namespace ObveTia.Classes
{
    public enum EnumScheduledTaskStatus
    {
        None = -1,
        Scheduled,
        InProgress,
        Completed
    }
}
