using System.Collections.Generic;
using System.Data;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The settings database's parameters: the one API password that every device sends with its
    /// token request.
    /// </summary>
    public class ParametersTable
    {
        public bool ValidateAuthPassword(SettingsDBManager dbManager, string password)
        {
            if (!dbManager.OpenConnection())
            {
                return false;
            }

            List<Parameter> lstParams = new List<Parameter>()
            {
                new Parameter("AuthPassword", password, SqlDbType.VarChar)
            };
            int count = TryParseHelper.TryParseInt(dbManager.ExecuteScalar(
                "SELECT COUNT(*) FROM Parameters WHERE AuthPassword = @AuthPassword", lstParams));
            dbManager.CloseConnection();

            return count > 0;
        }
    }
}
