/*
 * Reads the first XeroSettings row of a dataset's own database into a XeroSetting, through GetRows
 * on the ZalvoviaTable base. The ResponseStatus from that call is attached to the result on
 * success and on failure alike.
 */
using System.Data;
using ObveTia.Classes;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The connection to the Xero companion's synced database and the Xero tenant, kept in the
    /// dataset's own database (XeroSettings, first row).
    /// </summary>
    public class XeroSettingsTable : ZalvoviaTable
    {
        public XeroSettingsTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Response tells whether a setting was found.
        /// </summary>
        public XeroSetting GetXeroSetting()
        {
            XeroSetting result = new XeroSetting();

            ResponseStatus responseStatus;
            // Ordering by ID means the row with the lowest ID is the one used when several exist.
            DataTable dataTable = GetRows("SELECT * FROM XeroSettings ORDER BY ID", null, out responseStatus);
            if (responseStatus.RequestSuccessful)
            {
                // Reached only when GetRows reports success. Otherwise the default XeroSetting is
                // returned.
                DataRow row = dataTable.Rows[0];
                result = new XeroSetting()
                {
                    ID = TryParseHelper.TryParseInt(row["ID"]),
                    ServerName = TryParseHelper.TryParseString(row["ServerName"]),
                    ServerUser = TryParseHelper.TryParseString(row["ServerUser"]),
                    ServerPass = TryParseHelper.TryParseString(row["ServerPass"]),
                    DatabaseName = TryParseHelper.TryParseString(row["DatabaseName"]),
                    XeroAPIClientID = TryParseHelper.TryParseString(row["XeroAPIClientID"]),
                    XeroTenantID = TryParseHelper.TryParseString(row["XeroTenantID"]),
                    XeroTenantName = TryParseHelper.TryParseString(row["XeroTenantName"])
                };
            }
            // Assigned outside the branch so the caller can tell a default object from a found
            // one.
            result.Response = responseStatus;
            return result;
        }
    }
}
