/*
 * Reads the SnagListAreaItems rows for one area and numbers them for display. The method returns a
 * plain list without a ResponseStatus, so a failed query produces an empty list, just as an area
 * with no items does.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class SnagListAreaItemsTable : ZalvoviaTable
    {
        public SnagListAreaItemsTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public SnagListAreaItemsTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        private SnagListAreaItem GetInstanceFromRow(DataRow row)
        {
            return new SnagListAreaItem()
            {
                SLAItemID = TryParseHelper.TryParseInt(row["SLAItemID"]),
                ItemTitle = TryParseHelper.TryParseString(row["ItemTitle"]),
                SLAreaID = TryParseHelper.TryParseInt(row["SLAreaID"])
            };
        }

        public List<SnagListAreaItem> GetSnagListAreaItemsByAreaID(int snagListAreaID)
        {
            string sql = "SELECT * FROM SnagListAreaItems WHERE SLAreaID = @snagListAreaID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("snagListAreaID", snagListAreaID, SqlDbType.Int);
            parameters.Add(p);
            DataTable results = this.GetRows(sql, parameters, out ResponseStatus status);
            List<SnagListAreaItem> list = new List<SnagListAreaItem>();
            int lineNumber = 1;
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in results.Rows)
                {
                    SnagListAreaItem instance = this.GetInstanceFromRow(row);
                    instance.LineNumber = lineNumber;
                    list.Add(instance);
                    lineNumber++;
                }
            }
            return list;
        }
    }
}
