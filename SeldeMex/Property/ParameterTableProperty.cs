using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    /// <summary>
    /// Reads company tax settings from the Parameter table.
    /// </summary>
    public class ParameterTableProperty : ZalvoviaTable
    {
        public ParameterTableProperty(string dataSetCode) : base(dataSetCode)
        {
        }

        public ParameterTableProperty(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        private ZalvoviaParameters GetInstanceFromRow(DataRow row)
        {
            return new ZalvoviaParameters
            {
                CompanyAllowsTax = TryParseHelper.TryParseBool(row["TaxAllow"]),
                CompanyTaxPerc = TryParseHelper.TryParseDouble(row["TaxPercentage"])
            };
        }

        /// <summary>
        /// Only the first row of Parameter is used; any further rows are ignored. On failure the
        /// defaults of a new ZalvoviaParameters are returned together with the failed status.
        /// </summary>
        public ZalvoviaParameters GetZalvoviaParameters()
        {
            string sql = "SELECT TaxAllow, TaxPercentage FROM Parameter";
            ResponseStatus responseStatus = new ResponseStatus();
            DataTable results = this.GetRows(sql, null, out responseStatus);
            ZalvoviaParameters np = new ZalvoviaParameters();
            if (responseStatus.RequestSuccessful)
            {
                np = this.GetInstanceFromRow(results.Rows[0]);
            }
            np.Response = responseStatus;
            return np;
        }
    }
}
