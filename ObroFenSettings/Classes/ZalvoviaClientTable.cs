/*
 * Checks a client ID and secret pair against ZalvoviaClients in the settings database, on a
 * connection it opens and closes itself.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The OAuth clients (the mobile apps) allowed to ask for a token.
    /// </summary>
    public class ZalvoviaClientTable
    {
        public bool ValidateClient(string clientId, string clientSecret)
        {
            SettingsDBManager dbManager = new SettingsDBManager();
            if (!dbManager.OpenConnection())
            {
                // An unreachable settings database rejects the client rather than throwing.
                return false;
            }

            List<Parameter> lstParams = new List<Parameter>()
            {
                new Parameter("ClientID", clientId, SqlDbType.VarChar),
                new Parameter("ClientSecret", clientSecret, SqlDbType.VarChar)
            };
            // Both values must match on the same row for the count to exceed zero.
            int count = TryParseHelper.TryParseInt(dbManager.ExecuteScalar(
                "SELECT COUNT(*) FROM ZalvoviaClients WHERE ClientID = @ClientID AND ClientSecret = @ClientSecret", lstParams));
            dbManager.CloseConnection();

            return count > 0;
        }
    }
}
