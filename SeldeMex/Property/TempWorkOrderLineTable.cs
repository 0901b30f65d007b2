using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    /// <summary>
    /// Provides methods for manipulating temp work order line data in the TempWorkOrderLines table.
    /// </summary>
    public class TempWorkOrderLineTable : ZalvoviaTable
    {
        public TempWorkOrderLineTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public TempWorkOrderLineTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Gets the parameters required to save a new temp work order line in the database.
        /// </summary>
        /// <param name="workOrderLine">WorkOrderLine instance to save.</param>
        /// <returns>List of SQL parameters.</returns>
        private List<Parameter> GetParameters(WorkOrderLine workOrderLine)
        {
            List<Parameter> parameters = new List<Parameter>();

            Parameter param = new Parameter("damageNum", workOrderLine.DamageNumber, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("damageID", workOrderLine.DamageID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("typeOfDamage", workOrderLine.LineTypeID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("partDamaged", workOrderLine.LinePartID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("rateCode", workOrderLine.LineDamageRateCode, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("resNum", workOrderLine.LineDamageResNum, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("billStatus", workOrderLine.LineDamageBillStatus, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("desc", workOrderLine.LineDamageDescription, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("importance", workOrderLine.LineDamageImportance, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("category", workOrderLine.LineDamageCategory, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("locationOne", workOrderLine.LineDamageLocationOneID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("locationTwo", workOrderLine.LineDamageLocationTwoID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("workOrderCode", workOrderLine.WorkOrderCode, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("cost", workOrderLine.Cost, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("oldTaxSystem", workOrderLine.OldTaxSystem, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("taxPerc", workOrderLine.TaxPerc, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("taxCode", workOrderLine.TaxCode, SqlDbType.Int);
            parameters.Add(param);

            return parameters;
        }

        /// <summary>
        /// Queries the database to get the discrepancy reservation number and rate code linked to the 
        /// damage provided in the WorkOrderLine.
        /// <param name="workOrderLine">WorkOrderLine instance containing the damage</param>
        /// <param name="itemCode">Item code</param>
        /// </summary>
        private void LoadLineDamageInfo(WorkOrderLine workOrderLine, string itemCode)
        {
            // The first branch finds damages on a booking for the item (EntryVacant false); the
            // second finds damages for the item outside a booking (EntryVacant true) and uses the
            // billing reservation number. UNION removes duplicate rows shared by both branches.
            string query = "SELECT DOut.ReservationNum, DOut.Rate, DOut.BillStatus, DOut.Importance, DOut.Category, DOut.LocationOneID, DOut.LocationTwoID FROM "
                + "(SELECT D1.ReservationNum, D1.Rate, D1.BillStatus, D1.Importance, D1.Category, D1.LocationOneID, D1.LocationTwoID "
                + "FROM Damages D1 INNER JOIN Bookings B1 ON D1.ReservationNum = B1.BookingNumber "
                + "WHERE B1.ItemCode = @itemCode AND D1.DamageId = @damageID AND D1.EntryVacant = @entryVacantValueOne "
                + "UNION "
                + "SELECT DV.BillResNum, D2.Rate, D2.BillStatus, D2.Importance, D2.Category, D2.LocationOneID, D2.LocationTwoID "
                + "FROM ((Damages D2 INNER JOIN DamagesVacant DV ON D2.Number = DV.DamageNumber) "
                + "LEFT JOIN Bookings B2 ON B2.BookingNumber = DV.BillResNum) "
                + "WHERE DV.ItemCode = @itemCode AND D2.EntryVacant = @entryVacantValueTwo AND D2.DamageId = @damageID) DOut";

            List<Parameter> parameters = new List<Parameter>();

            Parameter param = new Parameter("itemCode", itemCode, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("damageID", workOrderLine.DamageID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("entryVacantValueOne", false, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("entryVacantValueTwo", true, SqlDbType.Bit);
            parameters.Add(param);

            ResponseStatus responseStatus;
            DataTable dataTable = GetRows(query, parameters, out responseStatus);

            // Line details are filled only when exactly one row matches. With no match, several
            // different matches or a failed query, the line keeps the values it came with and is
            // saved without error.
            if (responseStatus.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                // Things are valid, we have a matching row.
                SetLineDamageInfo(workOrderLine, dataTable.Rows[0]);
            }
        }

        /// <summary>
        /// Set line damage info in the workOrderLine from a datarow.  Used after querying the database for detailed
        /// information about a damage (discrepancy reservation number and rate code).
        /// </summary>
        /// <param name="workOrderLine">WorkOrderLine instance to set the damage info into.</param>
        /// <param name="row">DataRow containing the information to set on the instance.</param>
        private void SetLineDamageInfo(WorkOrderLine workOrderLine, DataRow row)
        {
            // The column names must match the aliases chosen in the first branch of the UNION; the
            // second branch's BillResNum arrives under the ReservationNum name.
            workOrderLine.LineDamageResNum = TryParseHelper.TryParseInt(row["ReservationNum"]);
            workOrderLine.LineDamageRateCode = TryParseHelper.TryParseString(row["Rate"]);
            workOrderLine.LineDamageBillStatus = TryParseHelper.TryParseInt(row["BillStatus"]);
            workOrderLine.LineDamageImportance = TryParseHelper.TryParseInt(row["Importance"]);
            workOrderLine.LineDamageCategory = TryParseHelper.TryParseInt(row["Category"]);
            workOrderLine.LineDamageLocationOneID = TryParseHelper.TryParseInt(row["LocationOneID"]);
            workOrderLine.LineDamageLocationTwoID = TryParseHelper.TryParseInt(row["LocationTwoID"]);
        }

        /// <summary>
        /// Validate that the workorder line contains valid/required data.
        /// </summary>
        /// <param name="workOrderLine">WorkOrderLine instance to validate.</param>
        /// <returns>Message stating any reason the WorkOrderLine is invalid.</returns>
        public string ValidateWorkOrderLine(WorkOrderLine workOrderLine)
        {
            string error = "";

            // DamageID 0 means no damage is referenced, and the lookup in LoadLineDamageInfo needs
            // a damage ID to match anything.
            if (workOrderLine.DamageID == 0)
            {
                error = "Work order line damage ID is 0";
            }

            return error;
        }

        /// <summary>
        /// Save a new temp work order line to the database.
        /// </summary>
        /// <param name="workOrderLine">WorkOrderLine instance to save.</param>
        /// <param name="itemCode">Item code.</param>
        /// <returns>ResponseStatus indicating whether the record was saved or not.</returns>
        public ResponseStatus SaveNewWorkOrderLine(WorkOrderLine workOrderLine, string itemCode)
        {
            ResponseStatus responseStatus = new ResponseStatus();
            // The line is checked again here because this method is public and may be called
            // without going through the header save.
            string validationError = ValidateWorkOrderLine(workOrderLine);

            if (validationError.Length == 0)
            {
                // Things are valid, save the record.
                string query = "INSERT INTO TempWorkOrderLines(DamageNumber, DamageID, TypeOfDamage, PartDamaged, Rate, ReservationNum, BillStatus, Description, Importance, Category, LocationOneID, LocationTwoID, TempWorkOrderCode, Cost, OldTaxSystem, TaxPerc, TaxCode) "
                    + "VALUES (@damageNum, @damageID, @typeOfDamage, @partDamaged, @rateCode, @resNum, @billStatus, @desc, @importance, @category, @locationOne, @locationTwo, @workOrderCode, @cost, @oldTaxSystem, @taxPerc, @taxCode)";

                // In addition to the base information required to add a work order line, we also want to link the discrepancy reservation etc. to the line.
                LoadLineDamageInfo(workOrderLine, itemCode);
                // Parameters are built after the lookup so the values found from the damage
                // replace the caller's values in the insert.
                List<Parameter> parameters = GetParameters(workOrderLine);

                // Nothing is returned from this insert, so the new line's identity is never read
                // back.
                responseStatus = ModifyRows(query, parameters);
            }
            else
            {
                responseStatus.ResponseError = validationError;
            }

            return responseStatus;
        }
    }
}
