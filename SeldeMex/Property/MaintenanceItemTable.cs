/*
 * Manages maintenance items kept in the Parts table. It reads them into MaintenanceBase objects,
 * and it inserts, renames and deletes them after validation. Each public write method first calls
 * a private validator. The validator returns an empty string when the request is acceptable, or
 * else the first error message it finds. Only an empty result lets the SQL run; otherwise the
 * message goes back in ResponseStatus.ResponseError and no write statement is sent. Validation
 * itself queries the database, so a save or update can run two statements: a count, then the
 * write.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class MaintenanceItemTable : ZalvoviaTable
    {
        public MaintenanceItemTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public MaintenanceItemTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Maps a Parts row onto a MaintenanceBase, with PartCode becoming ID; TryParseHelper
        /// converts each column value.
        /// </summary>
        private MaintenanceBase GetInstanceFromRow(DataRow row)
        {
            return new MaintenanceBase
            {
                ID = TryParseHelper.TryParseInt(row["PartCode"]),
                Description = TryParseHelper.TryParseString(row["Description"])
            };
        }

        /// <summary>
        /// Reports whether a different Parts record has the same description once both sides are
        /// trimmed and lower-cased. Example: saving a new item (id 0) as " Door Hinge " matches an
        /// existing "door hinge" with PartCode 5, so the count is 1 and the result is true.
        /// Updating PartCode 5 with that same text excludes its own row, so the result is false.
        /// </summary>
        private bool DescriptionExists(int id, string desc)
        {
            string sql = "SELECT COUNT(Main.PartCode) As RecordCount FROM (" +
                    "SELECT PartCode, RTRIM(LTRIM(LOWER(Description))) As Formatted FROM Parts" +
                ") Main WHERE Main.Formatted = @desc AND Main.PartCode != @id";
            List<Parameter> parameters = new List<Parameter>();
            // The value is trimmed and lower-cased in C# to mirror the RTRIM/LTRIM/LOWER that the
            // inner query applies to the column, so case and surrounding spaces do not affect the
            // match.
            Parameter p = new Parameter("desc", desc.Trim().ToLower(), SqlDbType.VarChar);
            parameters.Add(p);
            p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            return this.GetRowsIntScalar(sql, parameters) > 0;
        }

        /// <summary>
        /// True when any Damages row refers to this part through PartDamaged; ValidateDelete uses
        /// it to refuse deletion of a part that is still referenced.
        /// </summary>
        private bool MaintenanceItemUsed(int id)
        {
            string sql = "SELECT COUNT(DamageID) As RecordCount FROM Damages WHERE PartDamaged = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            return this.GetRowsIntScalar(sql, parameters) > 0;
        }

        /// <summary>
        /// Each check runs only while no message has been set, so the duplicate lookup in the
        /// database happens only after the ID and blank-description checks pass. When newItem is
        /// true the ID must be 0, as for an insert; when it is false the ID must be nonzero, as for
        /// an update.
        /// </summary>
        private string ValidateSave(MaintenanceBase maintenanceItem, bool newItem)
        {
            string result = "";
            if (newItem && maintenanceItem.ID != 0)
            {
                result = "Maintenance item is not new.";
            }
            else if (!newItem && maintenanceItem.ID == 0)
            {
                result = "Maintenance item does not exist.";
            }
            // A description made only of spaces counts as empty, because it is trimmed before the
            // length test.
            if (result.Length == 0 && maintenanceItem.Description.Trim().Length == 0)
            {
                result = "Maintenance item does not have a valid description.";
            }
            if (result.Length == 0 && DescriptionExists(maintenanceItem.ID, maintenanceItem.Description))
            {
                result = "Maintenance item description '" + maintenanceItem.Description + "' already exists on another record.";
            }
            return result;
        }

        /// <summary>
        /// ID 0 is rejected before any query runs; otherwise deletion is refused while any damage
        /// still references the part.
        /// </summary>
        private string ValidateDelete(int id)
        {
            string result = "";
            if (id == 0)
            {
                result = "Maintenance item does not exist.";
            }
            if (result.Length == 0 && MaintenanceItemUsed(id))
            {
                result = "Maintenance item is used in damages and cannot be deleted.";
            }
            return result;
        }

        public MaintenanceList GetAllMaintenanceItems()
        {
            // Items come back sorted by description; if the query fails, the list stays empty and
            // carries only the failed status.
            string sql = "SELECT * FROM Parts ORDER BY Description";
            ResponseStatus responseStatus = new ResponseStatus();
            DataTable results = this.GetRows(sql, null, out responseStatus);
            MaintenanceList list = new MaintenanceList();
            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in results.Rows)
                {
                    MaintenanceBase instance = this.GetInstanceFromRow(row);
                    list.List.Add(instance);
                }
            }
            list.Response = responseStatus;
            return list;
        }

        public MaintenanceBase GetMaintenanceItem(int id)
        {
            string sql = "SELECT * FROM Parts WHERE PartCode = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            ResponseStatus responseStatus = new ResponseStatus();
            DataTable results = this.GetRows(sql, parameters, out responseStatus);
            MaintenanceBase mt = new MaintenanceBase();
            // On success the first returned row is mapped; otherwise a default MaintenanceBase is
            // returned carrying the failed status.
            if (responseStatus.RequestSuccessful)
            {
                mt = this.GetInstanceFromRow(results.Rows[0]);
            }
            mt.Response = responseStatus;
            return mt;
        }

        public ResponseStatus SaveMaintenanceItem(MaintenanceBase maintenanceItem)
        {
            ResponseStatus result = new ResponseStatus();
            // Passing true marks this as an insert, so an item that already has an ID is refused.
            string valRes = this.ValidateSave(maintenanceItem, true);
            if (valRes.Length == 0)
            {
                // The OUTPUT clause returns the PartCode generated for the new row as a single
                // integer, which is the result SaveNewRecordIntScalar is given to read.
                string sql = "INSERT INTO Parts(Description) output INSERTED.PartCode VALUES(@desc)";
                List<Parameter> parameters = new List<Parameter>();
                // The description is stored trimmed, which is the same form the duplicate check
                // compared.
                Parameter p = new Parameter("desc", maintenanceItem.Description.Trim(), SqlDbType.VarChar);
                parameters.Add(p);
                result = this.SaveNewRecordIntScalar(sql, parameters);
            }
            else
            {
                result.ResponseError = valRes;
            }
            return result;
        }

        public ResponseStatus UpdateMaintenanceItem(MaintenanceBase maintenanceItem)
        {
            ResponseStatus result = new ResponseStatus();
            // Passing false marks this as an update, so ID 0 is refused and the duplicate check
            // excludes this record's own PartCode.
            string valRes = this.ValidateSave(maintenanceItem, false);
            if (valRes.Length == 0)
            {
                string sql = "UPDATE Parts SET Description = @desc WHERE PartCode = @id";
                List<Parameter> parameters = new List<Parameter>();
                Parameter p = new Parameter("desc", maintenanceItem.Description.Trim(), SqlDbType.VarChar);
                parameters.Add(p);
                p = new Parameter("id", maintenanceItem.ID, SqlDbType.Int);
                parameters.Add(p);
                result = this.ModifyRows(sql, parameters);
            }
            else
            {
                result.ResponseError = valRes;
            }
            return result;
        }

        public ResponseStatus DeleteMaintenanceItem(int id)
        {
            ResponseStatus result = new ResponseStatus();
            // The delete statement runs only when the ID is nonzero and no Damages row references
            // the part.
            string valRes = this.ValidateDelete(id);
            if (valRes.Length == 0)
            {
                string sql = "DELETE FROM Parts WHERE PartCode = @id";
                List<Parameter> parameters = new List<Parameter>();
                Parameter p = new Parameter("id", id, SqlDbType.Int);
                parameters.Add(p);
                result = this.ModifyRows(sql, parameters);
            }
            else
            {
                result.ResponseError = valRes;
            }
            return result;
        }
    }
}
