/*
 * Stores the lines of a snag-list inspection in the SnagListInspectionLines table. It can load all
 * lines of one inspection, save a single line, or delete every line of an inspection.
 * SnagListInspectionHeaderTable drives it: it stamps each line with its header's ID before saving
 * and deletes the lines after the header. A SnagListInspectionLineID of 0 selects an insert and
 * any other value an update.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    public class SnagListInspectionLinesTable : ZalvoviaTable
    {
        public SnagListInspectionLinesTable(string dataSetCode) : base(dataSetCode)
        {

        }

        public SnagListInspectionLinesTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }

        /// <summary>
        /// LineType is read as an integer and cast to EnumSnagListInspectionLineType, which mirrors
        /// the integer that ConstructSaveParameters writes.
        /// </summary>
        private SnagListInspectionLine GetInstanceFromRow(DataRow row)
        {
            return new SnagListInspectionLine
            {
                SnagListInspectionLineID = TryParseHelper.TryParseInt(row["SnagListInspectionLineID"]),
                SnagListInspectionID = TryParseHelper.TryParseInt(row["SnagListInspectionID"]),
                LineType = (EnumSnagListInspectionLineType)TryParseHelper.TryParseInt(row["LineType"]),
                AreaID = TryParseHelper.TryParseInt(row["AreaID"]),
                AreaItemID = TryParseHelper.TryParseInt(row["AreaItemID"]),
                LineNumber = TryParseHelper.TryParseInt(row["LineNumber"]),
                LineText = TryParseHelper.TryParseString(row["LineText"]),
                OptionSelected = TryParseHelper.TryParseInt(row["OptionSelected"]),
                Remarks = TryParseHelper.TryParseString(row["Remarks"]),
                DamageNumber = TryParseHelper.TryParseInt(row["DamageNumber"])
            };
        }

        /// <summary>
        /// Updates match on SnagListInspectionLineID within the line's own inspection, so a line of
        /// another inspection is left alone; the insert returns no key, so a newly saved line keeps
        /// an ID of 0 in memory.
        /// </summary>
        private string ConstructSaveQuery(bool newRecord)
        {
            var queryString = "";

            if(newRecord)
            {
                queryString = "INSERT INTO SnagListInspectionLines (SnagListInspectionID, LineType, AreaID, AreaItemID, "
                    + "LineNumber, LineText, OptionSelected, Remarks, DamageNumber) VALUES (@snagListInspectionID, @lineType, "
                    + "@areaID, @areaItemID, @lineNumber, @lineText, @optionSelected, @remarks, @damageNumber)";
            }
            else
            {
                queryString = "UPDATE SnagListInspectionLines SET SnagListInspectionID = @snagListInspectionID, "
                    + "LineType = @lineType, AreaID = @areaID, AreaItemID = @areaItemID, LineNumber = @lineNumber, LineText = @lineText, "
                    + "OptionSelected = @optionSelected, Remarks = @remarks, DamageNumber = @damageNumber WHERE SnagListInspectionLineID = @snagListInspectionLineID "
                    + "AND SnagListInspectionID = @snagListInspectionID";
            }

            return queryString;
        }

        /// <summary>
        /// Builds the nine column parameters that both statements use, with the line type passed as
        /// its integer value. SnagListInspectionID must already be set, because the UPDATE matches
        /// on it as well as on the line key.
        /// </summary>
        private List<Parameter> ConstructSaveParameters(SnagListInspectionLine snagListInspectionLine)
        {
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("snagListInspectionID", snagListInspectionLine.SnagListInspectionID, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("lineType", (int)snagListInspectionLine.LineType, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("areaID", snagListInspectionLine.AreaID, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("areaItemID", snagListInspectionLine.AreaItemID, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("lineNumber", snagListInspectionLine.LineNumber, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("lineText", snagListInspectionLine.LineText, SqlDbType.VarChar);
            parameters.Add(newParameter);

            newParameter = new Parameter("optionSelected", snagListInspectionLine.OptionSelected, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("remarks", snagListInspectionLine.Remarks, SqlDbType.VarChar);
            parameters.Add(newParameter);

            newParameter = new Parameter("damageNumber", snagListInspectionLine.DamageNumber, SqlDbType.Int);
            parameters.Add(newParameter);

            // The key parameter is added only for an existing line, which is the case where the
            // UPDATE is chosen. A zero ID selects the INSERT, which does not reference the key.
            if (snagListInspectionLine.SnagListInspectionLineID != 0)
            {
                newParameter = new Parameter("snagListInspectionLineID", snagListInspectionLine.SnagListInspectionLineID, SqlDbType.Int);
                parameters.Add(newParameter);
            }

            return parameters;
        }

        /// <summary>
        /// Returns every line of one inspection as a new list. The status is not returned, so a
        /// failed read and an inspection with no lines both give an empty list. The query has no
        /// ORDER BY, so the list follows the database's order, not LineNumber.
        /// </summary>
        public List<SnagListInspectionLine> GetAllLinesByInspectionID(int snagListInspectionID)
        {
            var queryString = "SELECT * FROM SnagListInspectionLines WHERE SnagListInspectionID = @id";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("id", snagListInspectionID, SqlDbType.Int);
            parameters.Add(newParameter);

            var dt = GetRows(queryString, parameters, out ResponseStatus responseStatus);
            var inspectionLines = new List<SnagListInspectionLine>();

            if(responseStatus.RequestSuccessful)
            {
                foreach(DataRow row in dt.Rows)
                {
                    var inspectionLine = GetInstanceFromRow(row);
                    inspectionLines.Add(inspectionLine);
                }
            }

            return inspectionLines;
        }

        /// <summary>
        /// Inserts or updates one line through ModifyRows and returns that status. The choice rests
        /// only on the line's own ID.
        /// </summary>
        public ResponseStatus SaveSnagListInspectionLine(SnagListInspectionLine snagListInspectionLine)
        {
            var newRecord = (snagListInspectionLine.SnagListInspectionLineID == 0);

            var queryString = ConstructSaveQuery(newRecord);
            var parameters = ConstructSaveParameters(snagListInspectionLine);

            return ModifyRows(queryString, parameters);
        }

        /// <summary>
        /// Removes all lines of one inspection in a single statement, whatever their IDs.
        /// </summary>
        public ResponseStatus DeleteSnagListInspectionLines(int snagListInspectionID)
        {
            var queryString = "DELETE FROM SnagListInspectionLines WHERE SnagListInspectionID = @snagListInspectionID";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("snagListInspectionID", snagListInspectionID, SqlDbType.Int);
            parameters.Add(newParameter);

            return ModifyRows(queryString, parameters);
        }
    }
}
