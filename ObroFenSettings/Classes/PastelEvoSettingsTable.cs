/*
 * Reads the first PastelEvoSettings row of a dataset's own database into a PastelEvoSetting. The
 * query goes through GetRows on the ZalvoviaTable base, which reports its outcome in a
 * ResponseStatus. That status is copied onto the result whether or not a row was mapped.
 */
using System.Data;
using ObveTia.Classes;
using SeldeMex.General;

namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The Evolution connection of a dataset that uses Zalvovia software, kept in the dataset's own
    /// database (PastelEvoSettings, first row).
    /// </summary>
    public class PastelEvoSettingsTable : ZalvoviaTable
    {
        /// <summary>
        /// The dataset passed here decides which database the base class queries.
        /// </summary>
        public PastelEvoSettingsTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Response tells whether a setting was found.
        /// </summary>
        public PastelEvoSetting GetPastelEvoSetting()
        {
            PastelEvoSetting result = new PastelEvoSetting();

            ResponseStatus responseStatus;
            // ORDER BY ID makes the lowest ID the first row, so with several rows only that one is
            // read. No parameters are needed.
            DataTable dataTable = GetRows("SELECT * FROM PastelEvoSettings ORDER BY ID", null, out responseStatus);
            if (responseStatus.RequestSuccessful)
            {
                // Rows[0] is read only after GetRows reports success. Any other outcome keeps the
                // empty default built above.
                DataRow row = dataTable.Rows[0];
                result = new PastelEvoSetting()
                {
                    ID = TryParseHelper.TryParseInt(row["ID"]),
                    ServerName = TryParseHelper.TryParseString(row["ServerName"]),
                    ServerUser = TryParseHelper.TryParseString(row["ServerUser"]),
                    ServerPass = TryParseHelper.TryParseString(row["ServerPass"]),
                    EvolutionDBName = TryParseHelper.TryParseString(row["EvolutionDBName"]),
                    UseDefaultEvoCommon = TryParseHelper.TryParseBool(row["UseDefaultEvoCommon"]),
                    CommonServerName = TryParseHelper.TryParseString(row["CommonServerName"]),
                    CommonServerUser = TryParseHelper.TryParseString(row["CommonServerUser"]),
                    CommonServerPass = TryParseHelper.TryParseString(row["CommonServerPass"]),
                    CommonDBName = TryParseHelper.TryParseString(row["CommonDBName"]),
                    EvoBranchID = TryParseHelper.TryParseInt(row["EvoBranchID"])
                };
            }
            // Set after the branch, so a failed status still reaches the caller on the default
            // object.
            result.Response = responseStatus;
            return result;
        }
    }
}
