/*
 * Carries only a prospect's code and description, both starting as empty strings rather than null.
 */
namespace ObveTia.Classes
{
    public class ProspectModelMinimal
    {
        public string Code { get; set; }
        public string Description { get; set; }

        public ProspectModelMinimal()
        {
            Code = "";
            Description = "";
        }
    }
}
