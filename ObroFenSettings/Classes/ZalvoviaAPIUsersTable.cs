using System.Collections.Generic;
using System.Data;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// A device registered to use the API; the device ID is the OAuth user name.
    /// </summary>
    public class ZalvoviaAPIUser
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
    }

    public class ZalvoviaAPIUsersTable
    {
        /// <summary>
        /// Returns null when the device is unknown or the database cannot be read.
        /// </summary>
        public ZalvoviaAPIUser GetZalvoviaAPIUserByDeviceID(SettingsDBManager dbManager, string deviceId)
        {
            ZalvoviaAPIUser result = null;
            if (dbManager.OpenConnection())
            {
                List<Parameter> lstParams = new List<Parameter>()
                {
                    new Parameter("DeviceID", deviceId, SqlDbType.VarChar)
                };
                DataTable dataTable = dbManager.ExecuteQueryDT(
                    "SELECT UserID, Name, Surname FROM ZalvoviaAPIUsers WHERE DeviceID = @DeviceID", lstParams);
                dbManager.CloseConnection();

                if (dataTable.Rows.Count > 0)
                {
                    DataRow row = dataTable.Rows[0];
                    result = new ZalvoviaAPIUser()
                    {
                        UserID = TryParseHelper.TryParseInt(row["UserID"]),
                        Name = TryParseHelper.TryParseString(row["Name"]),
                        Surname = TryParseHelper.TryParseString(row["Surname"])
                    };
                }
            }
            return result;
        }
    }
}
