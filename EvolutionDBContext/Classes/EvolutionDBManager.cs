using ObveTia.Classes;
using SeldeMex.General;

namespace EvolutionDBContext.Classes
{
    /// <summary>
    /// The connection to an Evolution company database, built from the Evolution settings.
    /// </summary>
    public class EvolutionDBManager : SqlDBManager
    {
        public EvolutionDBManager(PastelEvoSetting pastelEvoSetting)
            : base(BuildConnectionString(pastelEvoSetting.ServerName, pastelEvoSetting.EvolutionDBName,
                pastelEvoSetting.ServerUser, pastelEvoSetting.ServerPass))
        {
        }
    }
}
