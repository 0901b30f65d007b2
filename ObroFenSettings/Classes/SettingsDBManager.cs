using System.Configuration;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The connection to the shared settings database (OAuth clients, API users, the dataset
    /// registry). Its connection string is "ObroFenSettings" in the app's configuration file.
    /// </summary>
    public class SettingsDBManager : SqlDBManager
    {
        public const string CONNECTION_STRING_NAME = "ObroFenSettings";

        public SettingsDBManager() : base(ConfigurationManager.ConnectionStrings[CONNECTION_STRING_NAME].ConnectionString)
        {
        }
    }
}
