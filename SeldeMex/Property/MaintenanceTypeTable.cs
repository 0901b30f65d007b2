/*
 * Manages maintenance types kept in the TypeDamage table, keyed by TypeCode, and follows the same
 * validate-then-execute pattern as the item table. Private validators return an empty string on
 * success or the first error message. Public methods run their SQL only on an empty result;
 * otherwise they return that message in ResponseStatus.ResponseError. A type referenced by
 * Damages.TypeOfDamage cannot be deleted, and two types may not share a description once case and
 * surrounding spaces are ignored.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class MaintenanceTypeTable : ZalvoviaTable
    {
        public MaintenanceTypeTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public MaintenanceTypeTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Converts a TypeDamage row to a MaintenanceBase, with TypeCode becoming ID.
        /// </summary>
        private MaintenanceBase GetInstanceFromRow(DataRow row)
        {
            return new MaintenanceBase
            {
                ID = TryParseHelper.TryParseInt(row["TypeCode"]),
                Description = TryParseHelper.TryParseString(row["Description"])
            };
        }

        private bool DescriptionExists(int id, string desc)
        {
            string sql = "SELECT COUNT(Main.TypeCode) As RecordCount FROM (" +
                "SELECT TypeCode, RTRIM(LTRIM(LOWER(Description))) As Formatted FROM TypeDamage" +
                ") Main WHERE Main.Formatted = @desc AND Main.TypeCode != @id";
            List<Parameter> parameters = new List<Parameter>();
            // This normalisation has to match the inner query's RTRIM/LTRIM/LOWER, or differently
            // cased duplicates would slip past.
            Parameter p = new Parameter("desc", desc.Trim().ToLower(), SqlDbType.VarChar);
            parameters.Add(p);
            p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            return this.GetRowsIntScalar(sql, parameters) > 0;
        }

        /// <summary>
        /// True when at least one Damages row uses this type through TypeOfDamage.
        /// </summary>
        private bool MaintenanceTypeUsed(int id)
        {
            string sql = "SELECT COUNT(DamageID) As RecordCount FROM Damages WHERE TypeOfDamage = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            return this.GetRowsIntScalar(sql, parameters) > 0;
        }

        /// <summary>
        /// Exactly one message is returned, the first that applies, and the database lookup for
        /// duplicates runs only after the ID and blank-description checks pass. newType true
        /// requires ID 0; newType false requires a nonzero ID.
        /// </summary>
        private string ValidateSave(MaintenanceBase maintenanceType, bool newType)
        {
            string result = "";
            if (newType && maintenanceType.ID != 0)
            {
                result = "Maintenance type is not new.";
            }
            else if (!newType && maintenanceType.ID == 0)
            {
                result = "Maintenance type does not exist.";
            }
            // The description is trimmed first, so whitespace-only text is rejected here.
            if (result.Length == 0 && maintenanceType.Description.Trim().Length == 0)
            {
                result = "Maintenance type does not have a valid description.";
            }
            if (result.Length == 0 && DescriptionExists(maintenanceType.ID, maintenanceType.Description))
            {
                result = "Maintenance type description '" + maintenanceType.Description + "' already exists on another record.";
            }
            return result;
        }

        /// <summary>
        /// Returns "does not exist" for ID 0 without querying; for any other ID it queries Damages
        /// and refuses deletion if the type is in use.
        /// </summary>
        private string ValidateDelete(int id)
        {
            string result = "";
            if (id == 0)
            {
                result = "Maintenance type does not exist.";
            }
            if (result.Length == 0 && MaintenanceTypeUsed(id))
            {
                result = "Maintenance type is used in damages and cannot be deleted.";
            }
            return result;
        }

        public MaintenanceList GetAllMaintenanceTypes()
        {
            // Rows are ordered by Description; a failed query leaves the list empty, with the
            // failed status in Response.
            string sql = "SELECT * FROM TypeDamage ORDER BY Description";
            ResponseStatus responseStatus = new ResponseStatus();
            DataTable results = this.GetRows(sql, null, out responseStatus);
            MaintenanceList list = new MaintenanceList();
            if(responseStatus.RequestSuccessful)
            {
                foreach(DataRow row in results.Rows)
                {
                    MaintenanceBase instance = this.GetInstanceFromRow(row);
                    list.List.Add(instance);
                }
            }
            list.Response = responseStatus;
            return list;
        }

        public MaintenanceBase GetMaintenanceType(int id)
        {
            string sql = "SELECT * FROM TypeDamage WHERE TypeCode = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter p = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(p);
            ResponseStatus responseStatus = new ResponseStatus();
            DataTable results = this.GetRows(sql, parameters, out responseStatus);
            MaintenanceBase mt = new MaintenanceBase();
            // On success the first row is mapped; otherwise a new MaintenanceBase is returned
            // holding the failed status.
            if(responseStatus.RequestSuccessful)
            {
                mt = this.GetInstanceFromRow(results.Rows[0]);
            }
            mt.Response = responseStatus;
            return mt;
        }

        public ResponseStatus SaveMaintenanceType(MaintenanceBase maintenanceType)
        {
            ResponseStatus result = new ResponseStatus();
            // An insert requires the incoming type to have ID 0.
            string valRes = this.ValidateSave(maintenanceType, true);
            if (valRes.Length == 0)
            {
                // The OUTPUT clause hands back the newly generated TypeCode as a scalar to
                // SaveNewRecordIntScalar.
                string sql = "INSERT INTO TypeDamage(Description) output INSERTED.TypeCode VALUES(@desc)";
                List<Parameter> parameters = new List<Parameter>();
                Parameter p = new Parameter("desc", maintenanceType.Description.Trim(), SqlDbType.VarChar);
                parameters.Add(p);
                result = this.SaveNewRecordIntScalar(sql, parameters);
            }
            else
            {
                result.ResponseError = valRes;
            }
            return result;
        }

        public ResponseStatus UpdateMaintenanceType(MaintenanceBase maintenanceType)
        {
            ResponseStatus result = new ResponseStatus();
            // An update requires a nonzero ID, and the duplicate check excludes this type's own
            // row.
            string valRes = this.ValidateSave(maintenanceType, false);
            if (valRes.Length == 0)
            {
                string sql = "UPDATE TypeDamage SET Description = @desc WHERE TypeCode = @id";
                List<Parameter> parameters = new List<Parameter>();
                Parameter p = new Parameter("desc", maintenanceType.Description.Trim(), SqlDbType.VarChar);
                parameters.Add(p);
                p = new Parameter("id", maintenanceType.ID, SqlDbType.Int);
                parameters.Add(p);
                result = this.ModifyRows(sql, parameters);
            }
            else
            {
                result.ResponseError = valRes;
            }
            return result;
        }

        public ResponseStatus DeleteMaintenanceType(int id)
        {
            ResponseStatus result = new ResponseStatus();
            // The delete statement runs only for a nonzero ID that no damage references.
            string valRes = this.ValidateDelete(id);
            if (valRes.Length == 0)
            {
                string sql = "DELETE FROM TypeDamage WHERE TypeCode = @id";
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
