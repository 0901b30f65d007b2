/*
 * Minimal category contract: a code and a description, both read-write strings.
 */
namespace ObveTia.Interfaces
{
    public interface IContactPersonCategory
    {
        string Code { get; set; }
        string Description { get; set; }
    }
}
