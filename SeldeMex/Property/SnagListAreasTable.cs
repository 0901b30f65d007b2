/*
 * Reads snag-list areas: either all areas of one layout, numbered in the order returned, or a
 * single area by its ID. The list method returns a plain list with no status. The single-record
 * method attaches the query status to the SnagListArea it returns.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class SnagListAreasTable : ZalvoviaTable
    {
        /// <summary>
        /// An items table built on the same data-set code or ZalvoviaDataSet that this instance was
        /// constructed with.
        /// </summary>
        private SnagListAreaItemsTable _SLAreaItemsTable;

        public SnagListAreasTable(string dataSetCode) : base(dataSetCode)
        {
            this._SLAreaItemsTable = new SnagListAreaItemsTable(dataSetCode);
        }

        public SnagListAreasTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            this._SLAreaItemsTable = new SnagListAreaItemsTable(zalvoviaDataSet);
        }

        private SnagListArea GetInstanceFromRow(DataRow row)
        {
            return new SnagListArea()
            {
                SLAreaID = TryParseHelper.TryParseInt(row["SLAreaID"]),
                AreaTitle = TryParseHelper.TryParseString(row["AreaTitle"]),
                SLLayoutID = TryParseHelper.TryParseInt(row["SLLayoutID"])
            };
        }

        public List<SnagListArea> GetSnagListAreasByLayoutID(int SLLayoutID)
        {
            string sql = "SELECT * FROM SnagListAreas WHERE SLLayoutID = @SLLayoutID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("SLLayoutID", SLLayoutID, SqlDbType.Int);
            parameters.Add(p);
            DataTable results = this.GetRows(sql, parameters, out ResponseStatus status);
            List<SnagListArea> list = new List<SnagListArea>();
            // AreaNumber starts at 1 and rises by one per row, in whatever order the database
            // returns them, since there is no ORDER BY; a failed query returns an empty list.
            int areaNumber = 1;
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in results.Rows)
                {
                    SnagListArea instance = this.GetInstanceFromRow(row);
                    instance.AreaNumber = areaNumber;
                    list.Add(instance);
                    areaNumber++;
                }
            }
            return list;
        }

        public SnagListArea GetSnagListAreaByID(int id)
        {
            string sql = "SELECT * FROM SnagListAreas WHERE SLAreaID = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            DataTable results = this.GetRows(sql, parameters, out ResponseStatus status);
            SnagListArea record = new SnagListArea();
            // When the query succeeds but finds no row, an empty SnagListArea is still returned
            // carrying the status. When the query fails, Response is left unassigned on the new
            // SnagListArea.
            if (status.RequestSuccessful)
            {
                if (results.Rows.Count > 0)
                {
                    record = this.GetInstanceFromRow(results.Rows[0]);
                }
                record.Response = status;
            }
            return record;
        }
    }
}
