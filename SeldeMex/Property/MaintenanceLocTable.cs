/*
 * Reads, adds, renames and deletes rows of MaintenanceLocations, with every query limited to the
 * location type fixed when the table object is built. Each write goes through a validation step
 * first. ValidateSave and ValidateDelete return an empty string when the request may proceed, or
 * else the first error message found. A returned error is placed in ResponseError and the write
 * query is not run. Save inserts the row and returns the new Id through an OUTPUT clause, while
 * update and delete go through ModifyRows.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Property
{
    public class MaintenanceLocTable : ZalvoviaTable
    {
        /// <summary>
        /// The location type every query filters on. ValidateSave accepts only 1 or 2 and rejects
        /// any record whose own LocationType differs from it.
        /// </summary>
        private readonly int _locationType;

        public MaintenanceLocTable(string dataSetCode, int locationType) : base(dataSetCode) { _locationType = locationType; }
        public MaintenanceLocTable(ZalvoviaDataSet zalvoviaDataSet, int locationType) : base(zalvoviaDataSet) { _locationType = locationType; }

        #region Private Methods

        /// <summary>
        /// Maps a MaintenanceLocations row, reading the Location column into Description.
        /// </summary>
        private MaintenanceBase GetInstanceFromRow(DataRow row)
        {
            return new MaintenanceBase()
            {
                ID = TryParseHelper.TryParseInt(row["Id"]),
                Description = TryParseHelper.TryParseString(row["Location"]),
                LocationType = TryParseHelper.TryParseInt(row["LocationTypeId"])
            };
        }
        
        /// <summary>
        /// Counts other rows of the same location type whose trimmed, lowercased Location equals
        /// the trimmed, lowercased desc, so ' Kitchen ' and 'kitchen' count as duplicates. The row
        /// with the given id is left out, which lets an update keep its own description.
        /// </summary>
        private bool DescriptionExists(int id, string desc)
        {
            string query = "SELECT COUNT(Main.Id) As RecordCount FROM (SELECT Id, LocationTypeId, RTRIM(LTRIM(LOWER(Location))) As Formatted FROM MaintenanceLocations) Main WHERE Main.Formatted = @desc AND Main.Id != @id AND Main.LocationTypeId = @locationType";
            var parameterList = new List<Parameter>();

            var descParameter = new Parameter("desc", desc.Trim().ToLower(), SqlDbType.VarChar);
            parameterList.Add(descParameter);

            var idParameter = new Parameter("id", id, SqlDbType.Int);
            parameterList.Add(idParameter);

            var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
            parameterList.Add(typeParameter);

            return GetRowsIntScalar(query, parameterList) > 0;
        }

        /// <summary>
        /// A location is in use when any Damages row refers to it in LocationOneId or
        /// LocationTwoId. The same id is bound to two parameters, one for each placeholder.
        /// </summary>
        private bool MaintenanceLocationUsed(int id)
        {
            string query = "SELECT COUNT(DamageID) As RecordCount FROM Damages WHERE LocationOneId = @idOne OR LocationTwoId = @idTwo";
            var parameterList = new List<Parameter>();

            var idOneParameter = new Parameter("idOne", id, SqlDbType.Int);
            parameterList.Add(idOneParameter);

            var idTwoParameter = new Parameter("idTwo", id, SqlDbType.Int);
            parameterList.Add(idTwoParameter);

            return GetRowsIntScalar(query, parameterList) > 0;
        }

        /// <summary>
        /// Checks run in order, and each runs only while no error has been found. The first failure
        /// is returned, and the duplicate-description query runs only after the in-memory checks
        /// pass. newLocation true requires an ID of 0, and false requires a non-zero ID.
        /// </summary>
        private string ValidateSave(MaintenanceBase maintenance, bool newLocation)
        {
            var errorString = "";

            if (newLocation && maintenance.ID != 0)
                errorString = "Maintenance location is not new.";
            else if (!newLocation && maintenance.ID == 0)
                errorString = "Maintenance location does not exist.";

            if (errorString.Length == 0 && maintenance.Description.Trim().Length == 0)
                errorString = "Maintenance location does not have a valid description.";

            if (errorString.Length == 0 && _locationType != 1 && _locationType != 2)
                errorString = "Maintenance location has an invalid location type value.";

            if (errorString.Length == 0 && maintenance.LocationType != _locationType)
                errorString = "Maintenance location does not belong to the provided location type value.";

            if (errorString.Length == 0 && DescriptionExists(maintenance.ID, maintenance.Description))
                errorString = "Maintenance location description '" + maintenance.Description + "' already exists on another record.";

            return errorString;
        }

        /// <summary>
        /// Deletion is refused for an ID of 0 or for a location that damages refer to. The usage
        /// query is skipped when the ID check has already failed.
        /// </summary>
        private string ValidateDelete(int id)
        {
            var errorString = "";

            if (id == 0)
                errorString = "Maintenance location does not exist.";

            if (errorString.Length == 0 && MaintenanceLocationUsed(id))
                errorString = "Maintenance location is used in damages and cannot be deleted.";

            return errorString;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lists the locations of this table's type, ordered by name. If the query fails, the list
        /// stays empty and Response carries the failure.
        /// </summary>
        public MaintenanceList GetAllMaintenanceLocations()
        {
            string query = "SELECT * FROM MaintenanceLocations WHERE LocationTypeId = @locationType ORDER BY Location";
            var parameterList = new List<Parameter>();

            var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
            parameterList.Add(typeParameter);

            DataTable table;
            ResponseStatus response;

            table = GetRows(query, parameterList, out response);

            var maintenanceList = new MaintenanceList();
            if (response.RequestSuccessful)
            {
                foreach (DataRow row in table.Rows)
                {
                    var item = GetInstanceFromRow(row);
                    maintenanceList.List.Add(item);
                }
            }

            maintenanceList.Response = response;
            return maintenanceList;
        }

        /// <summary>
        /// Filters by both type and id, so an id that belongs to another type is not returned. The
        /// first row of a successful query is mapped.
        /// </summary>
        public MaintenanceBase GetMaintenanceLocation(int id)
        {
            string query = "SELECT * FROM MaintenanceLocations WHERE LocationTypeId = @locationType AND Id = @id";
            var parameterList = new List<Parameter>();

            var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
            parameterList.Add(typeParameter);

            var idParameter = new Parameter("id", id, SqlDbType.Int);
            parameterList.Add(idParameter);

            DataTable table;
            ResponseStatus response;

            table = GetRows(query, parameterList, out response);

            var maintenance = new MaintenanceBase();
            if (response.RequestSuccessful)
                maintenance = GetInstanceFromRow(table.Rows[0]);

            maintenance.Response = response;
            return maintenance;
        }

        /// <summary>
        /// Validates the record as new, then inserts the trimmed description under this table's
        /// type. The OUTPUT INSERTED.Id clause makes the insert return the new Id as a scalar for
        /// SaveNewRecordIntScalar.
        /// </summary>
        public ResponseStatus SaveMaintenanceLocation(MaintenanceBase maintenance)
        {
            var response = new ResponseStatus();

            var error = ValidateSave(maintenance, true);
            if (error.Length == 0)
            {
                string query = "INSERT INTO MaintenanceLocations(Location, LocationTypeId) output INSERTED.Id VALUES(@desc, @locationType)";
                var parameterList = new List<Parameter>();

                var descParameter = new Parameter("desc", maintenance.Description.Trim(), SqlDbType.VarChar);
                parameterList.Add(descParameter);

                var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
                parameterList.Add(typeParameter);

                response = SaveNewRecordIntScalar(query, parameterList);
            }
            else
                response.ResponseError = error;

            return response;
        }

        /// <summary>
        /// Only the description changes. LocationTypeId stays in the WHERE clause, so an update
        /// cannot reach a row of another type.
        /// </summary>
        public ResponseStatus UpdateMaintenanceLocation(MaintenanceBase maintenance)
        {
            var response = new ResponseStatus();

            var error = ValidateSave(maintenance, false);
            if (error.Length == 0)
            {
                string query = "UPDATE MaintenanceLocations SET Location = @desc WHERE LocationTypeId = @locationType AND Id = @id";
                var parameterList = new List<Parameter>();

                var descParameter = new Parameter("desc", maintenance.Description.Trim(), SqlDbType.VarChar);
                parameterList.Add(descParameter);

                var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
                parameterList.Add(typeParameter);

                var idParameter = new Parameter("id", maintenance.ID, SqlDbType.Int);
                parameterList.Add(idParameter);

                response = ModifyRows(query, parameterList);
            }
            else
                response.ResponseError = error;

            return response;
        }

        /// <summary>
        /// The WHERE clause adds the type, so an id from another type deletes nothing, although
        /// ValidateDelete checks damage usage by id alone.
        /// </summary>
        public ResponseStatus DeleteMaintenanceLocation(int id)
        {
            var response = new ResponseStatus();

            var error = ValidateDelete(id);
            if (error.Length == 0)
            {
                string query = "DELETE FROM MaintenanceLocations WHERE LocationTypeId = @locationType AND Id = @id";
                var parameterList = new List<Parameter>();

                var typeParameter = new Parameter("locationType", _locationType, SqlDbType.Int);
                parameterList.Add(typeParameter);

                var idParameter = new Parameter("id", id, SqlDbType.Int);
                parameterList.Add(idParameter);

                response = ModifyRows(query, parameterList);
            }
            else
                response.ResponseError = error;

            return response;
        }
        #endregion
    }
}
