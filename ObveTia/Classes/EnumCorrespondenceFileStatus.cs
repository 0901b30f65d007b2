/*
 * Tracks a correspondence file's download state with fixed numbers 0 to 3.
 */
namespace ObveTia.Classes
{
    public enum EnumCorrespondenceFileStatus
    {
        NotApplicable = 0,
        NotDownloaded = 1,
        DownloadQueued = 2,
        Available = 3
    }
}
