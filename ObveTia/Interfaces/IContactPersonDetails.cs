/*
 * Detail contract whose only member is IsInactive; both supplier detail shapes implement it.
 */
namespace ObveTia.Interfaces
{
    public interface IContactPersonDetails
    {
        bool IsInactive { get; set; }
    }
}
