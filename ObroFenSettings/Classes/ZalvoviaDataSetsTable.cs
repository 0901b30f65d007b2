/*
 * Reads rows from the dataset registry in the settings database and maps each one to a
 * ZalvoviaDataSet. Every public lookup appends a WHERE clause, and optionally joins, to the shared
 * SELECT_DATASETS prefix and passes the result to GetDataSets. GetDataSets opens a fresh
 * SettingsDBManager, fills a table, closes the connection and maps each row through
 * GetInstanceFromRow. The lookup by code yields the first match or null. The list lookups yield
 * lists sorted by DataSetCode, which may be empty.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The dataset registry in the settings database.
    /// </summary>
    public class ZalvoviaDataSetsTable
    {
        /// <summary>
        /// Ends with a space and aliases the table as d, so appended joins and filters can refer to
        /// d's columns directly.
        /// </summary>
        private const string SELECT_DATASETS = "SELECT d.* FROM ZalvoviaDataSets d ";

        /// <summary>
        /// Static because it reads nothing but the row. The ZalvoviaClientID cast accepts any int,
        /// so a stored value other than 0, 1 or 2 gives an unnamed enum value rather than an error.
        /// </summary>
        private static ZalvoviaDataSet GetInstanceFromRow(DataRow row)
        {
            return new ZalvoviaDataSet()
            {
                ZalvoviaDataSetID = TryParseHelper.TryParseInt(row["ZalvoviaDataSetID"]),
                DataSetCode = TryParseHelper.TryParseString(row["DataSetCode"]),
                DataSetName = TryParseHelper.TryParseString(row["DataSetName"]),
                UsesZalvovia = TryParseHelper.TryParseBool(row["UsesZalvovia"]),
                ZalvoviaClientID = (EnumZalvoviaClient)TryParseHelper.TryParseInt(row["ZalvoviaClientID"]),
                ThirdPartyInterface = TryParseHelper.TryParseInt(row["ThirdPartyInterface"]),
                PastelPath = TryParseHelper.TryParseString(row["PastelPath"]),
                CorrespondencePath = TryParseHelper.TryParseString(row["CorrespondencePath"]),
                CustomersPageSize = TryParseHelper.TryParseInt(row["CustomersPageSize"]),
                SuppliersPageSize = TryParseHelper.TryParseInt(row["SuppliersPageSize"]),
                ProspectPageSize = TryParseHelper.TryParseInt(row["ProspectPageSize"]),
                ServerName = TryParseHelper.TryParseString(row["ServerName"]),
                DatabaseName = TryParseHelper.TryParseString(row["DatabaseName"]),
                ServerUser = TryParseHelper.TryParseString(row["ServerUser"]),
                ServerPass = TryParseHelper.TryParseString(row["ServerPass"])
            };
        }

        /// <summary>
        /// Returns an empty list when nothing matches or the database cannot be read.
        /// </summary>
        private List<ZalvoviaDataSet> GetDataSets(string query, List<Parameter> parameters)
        {
            List<ZalvoviaDataSet> result = new List<ZalvoviaDataSet>();
            // Each call uses its own manager and closes it before mapping, so no connection
            // outlives the call.
            SettingsDBManager dbManager = new SettingsDBManager();
            if (dbManager.OpenConnection())
            {
                DataTable dataTable = dbManager.ExecuteQueryDT(query, parameters);
                dbManager.CloseConnection();
                // Runs even after a failed query, because ExecuteQueryDT then returns an empty
                // table and the loop adds nothing.
                foreach (DataRow row in dataTable.Rows)
                {
                    result.Add(GetInstanceFromRow(row));
                }
            }
            return result;
        }

        /// <summary>
        /// The code comes trimmed and upper-cased. Returns null when there is no such dataset.
        /// </summary>
        public ZalvoviaDataSet GetZalvoviaDataSetByCode(string code)
        {
            // Only the stored column is upper-cased here; the parameter goes in exactly as given.
            List<ZalvoviaDataSet> dataSets = GetDataSets(SELECT_DATASETS + "WHERE UPPER(d.DataSetCode) = @DataSetCode",
                new List<Parameter>() { new Parameter("DataSetCode", code, SqlDbType.VarChar) });
            // If two datasets share a code, the first row returned wins.
            return dataSets.Count > 0 ? dataSets[0] : null;
        }

        public List<ZalvoviaDataSet> GetAllZalvoviaDataSets(EnumZalvoviaClient zalvoviaClient)
        {
            // The enum goes in as its int. Because aliases share numbers, passing FamilySearch,
            // Students or Property all return the same rows (client 1).
            return GetDataSets(SELECT_DATASETS + "WHERE d.ZalvoviaClientID = @ZalvoviaClientID ORDER BY d.DataSetCode",
                new List<Parameter>() { new Parameter("ZalvoviaClientID", (int)zalvoviaClient, SqlDbType.Int) });
        }

        /// <summary>
        /// The datasets of one client kind that a device (API user) has been given.
        /// </summary>
        public List<ZalvoviaDataSet> GetAllUserZalvoviaDataSets(EnumZalvoviaClient zalvoviaClient, string deviceID)
        {
            // The inner joins keep only datasets linked to a user with this DeviceID. If the link
            // table holds the same pair twice, that dataset appears twice in the list.
            return GetDataSets(SELECT_DATASETS +
                "INNER JOIN ZalvoviaAPIUserDataSets ud ON ud.ZalvoviaDataSetID = d.ZalvoviaDataSetID " +
                "INNER JOIN ZalvoviaAPIUsers u ON u.UserID = ud.UserID " +
                "WHERE d.ZalvoviaClientID = @ZalvoviaClientID AND u.DeviceID = @DeviceID ORDER BY d.DataSetCode",
                new List<Parameter>()
                {
                    new Parameter("ZalvoviaClientID", (int)zalvoviaClient, SqlDbType.Int),
                    new Parameter("DeviceID", deviceID, SqlDbType.VarChar)
                });
        }
    }
}
