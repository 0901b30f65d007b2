/*
 * Reads the Evolution connection details stored for one dataset in the settings database. The
 * lookup opens its own SettingsDBManager, runs one parameterised query by ZalvoviaDataSetID,
 * closes the connection and maps the first row field by field. If the connection cannot be opened
 * or no row matches, the caller gets the default object instead of an error.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The Evolution connection of a dataset that does not use Zalvovia software, kept in the
    /// settings database. EvoConnInfoID 0 means there is none.
    /// </summary>
    public class EvoConnInfo
    {
        public int EvoConnInfoID { get; set; }
        public string ServerName { get; set; }
        public string ServerUser { get; set; }
        public string ServerPass { get; set; }
        public string CompanyDBName { get; set; }
        public bool UseDefaultEvoCommon { get; set; }
        public string CommonServerName { get; set; }
        public string CommonServerUser { get; set; }
        public string CommonServerPass { get; set; }
        public string CommonDBName { get; set; }
        public int EvoBranchID { get; set; }
    }

    public class EvoConnInfoTable
    {
        /// <summary>
        /// Never returns null: without a row the result has EvoConnInfoID 0.
        /// </summary>
        public EvoConnInfo GetByZalvoviaDataSetID(int zalvoviaDataSetID)
        {
            // A default instance: ints 0, bools false, strings null. Every failure path returns
            // this unchanged.
            EvoConnInfo result = new EvoConnInfo();
            // A fresh manager per call, so the connection opened here is not shared with any other
            // caller.
            SettingsDBManager dbManager = new SettingsDBManager();
            if (dbManager.OpenConnection())
            {
                // Only the first row is used below, so if several rows carry this dataset ID,
                // whichever one the query returns first wins.
                DataTable dataTable = dbManager.ExecuteQueryDT("SELECT * FROM EvoConnInfo WHERE ZalvoviaDataSetID = @ZalvoviaDataSetID",
                    new List<Parameter>() { new Parameter("ZalvoviaDataSetID", zalvoviaDataSetID, SqlDbType.Int) });
                // Closed before mapping because the filled DataTable is disconnected and no longer
                // needs the connection.
                dbManager.CloseConnection();

                if (dataTable.Rows.Count > 0)
                {
                    DataRow row = dataTable.Rows[0];
                    // Each value goes through TryParseHelper. Every column named here must exist
                    // in the result, or the DataRow indexer throws.
                    result = new EvoConnInfo()
                    {
                        EvoConnInfoID = TryParseHelper.TryParseInt(row["EvoConnInfoID"]),
                        ServerName = TryParseHelper.TryParseString(row["ServerName"]),
                        ServerUser = TryParseHelper.TryParseString(row["ServerUser"]),
                        ServerPass = TryParseHelper.TryParseString(row["ServerPass"]),
                        CompanyDBName = TryParseHelper.TryParseString(row["CompanyDBName"]),
                        UseDefaultEvoCommon = TryParseHelper.TryParseBool(row["UseDefaultEvoCommon"]),
                        CommonServerName = TryParseHelper.TryParseString(row["CommonServerName"]),
                        CommonServerUser = TryParseHelper.TryParseString(row["CommonServerUser"]),
                        CommonServerPass = TryParseHelper.TryParseString(row["CommonServerPass"]),
                        CommonDBName = TryParseHelper.TryParseString(row["CommonDBName"]),
                        EvoBranchID = TryParseHelper.TryParseInt(row["EvoBranchID"])
                    };
                }
            }
            return result;
        }
    }
}
