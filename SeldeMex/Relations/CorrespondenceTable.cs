/*
 * Stores and retrieves correspondence entries for a customer, supplier or prospect, with the
 * person type fixed at construction choosing the table and link column. Customers and suppliers
 * share the Correspondence table, which has separate CustomerId and SupplierId columns; prospects
 * use ProspectCorrespondence with ProspCode. Reads build a parameterised SELECT, pass it to the
 * inherited GetRows and map rows through GetInstanceFromRow, converting the stored Type text with
 * CorrespondenceTypeHelper. Saves take the owner's code as a separate argument rather than from
 * the model, build one parameter list, and choose INSERT or UPDATE by whether the model's ID is
 * zero.
 */
using SeldeMex.General;
using ObveTia.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace SeldeMex.Relations
{
    public class CorrespondenceTable : ZalvoviaTable
    {
        #region "Local Variables"

        /// <summary>
        /// Set once per instance; every query builder, the parameter builder and the row mapper
        /// branch on it.
        /// </summary>
        private readonly EnumPersonType _personType;

        #endregion "Local Variables"

        #region "Constructors"

        public CorrespondenceTable(EnumPersonType personType, string dataSetCode) : base(dataSetCode)
        {
            KeepConnectionOpen = true;
            this._personType = personType;
        }

        public CorrespondenceTable(EnumPersonType personType, ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
            this._personType = personType;
        }

        #endregion "Constructors"

        #region "Helper Methods"

        /// <summary>
        /// Maps a row into a model. The Number column becomes ID, and Type is read as text and
        /// converted to the enum, so an unrecognised stored value comes back as Note. Only the code
        /// field that matches this instance's type is filled, from CustomerId, SupplierId or
        /// ProspCode.
        /// </summary>
        public CorrespondenceModel GetInstanceFromRow(DataRow row)
        {
            CorrespondenceModel correspondenceModel = new CorrespondenceModel()
            {
                ID = TryParseHelper.TryParseInt(row["Number"]),
                RecordedDate = TryParseHelper.TryParseDate(row["Date"]),
                RecordedTime = TryParseHelper.TryParseDate(row["Time"]),
                Subject = TryParseHelper.TryParseString(row["Subject"]),
                Employee = TryParseHelper.TryParseString(row["Employee"]),
                FileName = TryParseHelper.TryParseString(row["FileName"]),
                Read = TryParseHelper.TryParseBool(row["Read"]),
                RequestedBy = TryParseHelper.TryParseString(row["RequestedBy"]),
                FlaggedUser = TryParseHelper.TryParseString(row["FlagedUser"]),
                FlagPriority = TryParseHelper.TryParseInt(row["FlagPriority"]),
                FlaggedItemID = TryParseHelper.TryParseString(row["FlaggedItemId"]),
                IsText = TryParseHelper.TryParseBool(row["IsText"])
            };
            correspondenceModel.CorrespondenceType = CorrespondenceTypeHelper.GetCorrespondenceType(TryParseHelper.TryParseString(row["Type"]));

            switch (this._personType)
            {
                case EnumPersonType.Customer:
                    correspondenceModel.CustCode = TryParseHelper.TryParseString(row["CustomerId"]);
                    break;

                case EnumPersonType.Supplier:
                    correspondenceModel.SuppCode = TryParseHelper.TryParseString(row["SupplierId"]);
                    break;

                case EnumPersonType.Prospect:
                    correspondenceModel.ProspCode = TryParseHelper.TryParseString(row["ProspCode"]);
                    break;
            }

            return correspondenceModel;
        }

        private string GetTableName()
        {
            // Customers and suppliers share one table; prospects have their own.
            string tableName = (this._personType != EnumPersonType.Prospect) ? "Correspondence" : "ProspectCorrespondence";
            return tableName;
        }

        /// <summary>
        /// Each person type has its own link column here, so filtering on that column alone
        /// separates customers from suppliers. A type outside the three cases yields an empty
        /// string.
        /// </summary>
        private string GetPersonFKFieldName()
        {
            string personFKFieldName = "";
            switch (this._personType)
            {
                case EnumPersonType.Customer:
                    personFKFieldName = "CustomerId";
                    break;

                case EnumPersonType.Supplier:
                    personFKFieldName = "SupplierId";
                    break;

                case EnumPersonType.Prospect:
                    personFKFieldName = "ProspCode";
                    break;
            }

            return personFKFieldName;
        }

        /// <summary>
        /// Builds the INSERT with column and VALUES lists in matching order. For non-prospects it
        /// always writes both CustomerId and SupplierId, and GetParameters supplies the unused one
        /// as null. OUTPUT INSERTED.[Number] returns the new row's generated Number for the scalar
        /// save in SaveCorrespondence.
        /// </summary>
        private string GetNewRecordQuery()
        {
            string newRecordQuery = "INSERT INTO " + GetTableName() + " ([Date], [Time], [Type], [Subject],";

            if (this._personType != EnumPersonType.Prospect)
            {
                newRecordQuery += " CustomerId, SupplierId,";
            }
            else
            {
                newRecordQuery += " ProspCode,";
            }

            newRecordQuery += " Employee, [FileName], [Read], RequestedBy, FlagedUser, FlagPriority, FlaggedItemId, IsText) output INSERTED.[Number] VALUES (@date, @time, @type, @subject,";

            if (this._personType != EnumPersonType.Prospect)
            {
                newRecordQuery += " @custCode, @suppCode,";
            }
            else
            {
                newRecordQuery += " @prospCode,";
            }

            newRecordQuery += " @employee, @fileName, @read, @requestedBy, @flaggedUser, @flagPriority, @flaggedItemID, @isText)";

            return newRecordQuery;
        }

        private string GetExistingRecordQuery()
        {
            string existingRecordQuery = "UPDATE " + GetTableName() + " SET [Date] = @date, [Time] = @time, [Type] = @type, [Subject] = @subject,";

            if (this._personType != EnumPersonType.Prospect)
            {
                existingRecordQuery += " CustomerId = @custCode, SupplierId = @suppCode,";
            }
            else
            {
                existingRecordQuery += " ProspCode = @prospCode,";
            }

            existingRecordQuery += " Employee = @employee, [FileName] = @fileName, [Read] = @read, RequestedBy = @requestedBy, " +
                "FlagedUser = @flaggedUser, FlagPriority = @flagPriority, FlaggedItemId = @flaggedItemID, IsText = @isText WHERE Number = @number";

            return existingRecordQuery;
        }

        /// <summary>
        /// Builds parameters whose names match the placeholders of both query builders. personCode
        /// fills the owner column in place of the model's CustCode, SuppCode or ProspCode.
        /// </summary>
        private List<Parameter> GetParameters(CorrespondenceModel correspondenceModel, string personCode)
        {
            List<Parameter> parameters = new List<Parameter>();

            // A non-empty RecordedDateString overrides RecordedDate and is written back onto the
            // model, so the caller's object changes as a side effect. The string must be exactly
            // eight digits for year, month and day; any other form makes ParseExact throw
            // FormatException before a query runs.
            if (correspondenceModel.RecordedDateString.Length > 0)
            {
                correspondenceModel.RecordedDate = DateTime.ParseExact(correspondenceModel.RecordedDateString, "yyyyMMdd", CultureInfo.InvariantCulture);
            }

            Parameter parameter = new Parameter("date", correspondenceModel.RecordedDate, SqlDbType.Date);
            parameters.Add(parameter);

            // The time follows the same rule with a fourteen-digit year, month, day, hour, minute
            // and second string. It is sent as SqlDbType.DateTime, while the date above is sent as
            // SqlDbType.Date.
            if (correspondenceModel.RecordedTimeString.Length > 0)
            {
                correspondenceModel.RecordedTime = DateTime.ParseExact(correspondenceModel.RecordedTimeString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }

            parameter = new Parameter("time", correspondenceModel.RecordedTime, SqlDbType.DateTime);
            parameters.Add(parameter);
            parameter = new Parameter("type", CorrespondenceTypeHelper.GetCorrespondenceTypeString(correspondenceModel.CorrespondenceType), SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("subject", correspondenceModel.Subject, SqlDbType.VarChar);
            parameters.Add(parameter);

            // A customer save sets custCode to personCode and suppCode to null, and a supplier
            // save does the reverse, so a row saved here links to only one of them. Prospects send
            // only prospCode, which matches their narrower query text.
            switch (this._personType)
            {
                case EnumPersonType.Customer:
                    parameter = new Parameter("custCode", personCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    parameter = new Parameter("suppCode", null, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;

                case EnumPersonType.Supplier:
                    parameter = new Parameter("suppCode", personCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    parameter = new Parameter("custCode", null, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;

                case EnumPersonType.Prospect:
                    parameter = new Parameter("prospCode", personCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;
            }

            parameter = new Parameter("employee", correspondenceModel.Employee, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("fileName", correspondenceModel.FileName, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("read", correspondenceModel.Read, SqlDbType.Bit);
            parameters.Add(parameter);
            parameter = new Parameter("requestedBy", correspondenceModel.RequestedBy, SqlDbType.VarChar);
            parameters.Add(parameter);

            // An empty FlaggedUser means the entry is not flagged, and all three flag fields go to
            // the database as NULL, discarding any FlagPriority or FlaggedItemID on the model. For
            // example, FlaggedUser "" with FlagPriority 2 stores a NULL priority.
            if (correspondenceModel.FlaggedUser.Length > 0)
            {
                parameter = new Parameter("flaggedUser", correspondenceModel.FlaggedUser, SqlDbType.VarChar);
                parameters.Add(parameter);
                parameter = new Parameter("flagPriority", correspondenceModel.FlagPriority, SqlDbType.Int);
                parameters.Add(parameter);
                parameter = new Parameter("flaggedItemId", correspondenceModel.FlaggedItemID, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("flaggedUser", null, SqlDbType.VarChar);
                parameters.Add(parameter);
                parameter = new Parameter("flagPriority", null, SqlDbType.Int);
                parameters.Add(parameter);
                parameter = new Parameter("flaggedItemId", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            parameter = new Parameter("isText", correspondenceModel.IsText, SqlDbType.Bit);
            parameters.Add(parameter);

            // Added only for an existing record, the only case whose query text contains @number.
            if (correspondenceModel.ID != 0)
            {
                parameter = new Parameter("number", correspondenceModel.ID, SqlDbType.Int);
                parameters.Add(parameter);
            }

            return parameters;
        }

        #endregion "Helper Methods"

        #region "Public Methods"

        /// <summary>
        /// Lists the entries linked to personCode. They come newest first by Date, then Time,
        /// unless orderByDate is false, in which case no ORDER BY is added. Rows are mapped only
        /// when the read succeeded, and the status is attached either way.
        /// </summary>
        public CorrespondenceModels GetAllCorrespondence(string personCode, bool orderByDate = true)
        {
            CorrespondenceModels correspondenceModels = new CorrespondenceModels();

            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT * FROM " + GetTableName() + " WHERE " + this.GetPersonFKFieldName() + " = @personCode";

            if (orderByDate)
            {
                query += " ORDER BY [Date] DESC, [Time] DESC";
            }

            Parameter parameter = new Parameter("personCode", personCode, SqlDbType.VarChar);
            parameters.Add(parameter);

            var dataTable = GetRows(query, parameters, out ResponseStatus responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var correspondence = GetInstanceFromRow(row);
                    correspondenceModels.CorrespondenceModelList.Add(correspondence);
                }
            }

            correspondenceModels.Response = responseStatus;
            return correspondenceModels;
        }

        /// <summary>
        /// Fetches one entry by Number within this type's table, with no owner condition.
        /// </summary>
        public CorrespondenceModel GetCorrespondenceRecord(int id)
        {
            CorrespondenceModel correspondenceModel = new CorrespondenceModel();

            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT * FROM " + GetTableName() + " WHERE Number = @id";

            Parameter parameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(parameter);

            var dataTable = GetRows(query, parameters, out ResponseStatus responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                // Exactly one row is required. Otherwise the status is replaced by one whose only
                // set field is the not-found message, and the model stays a default instance.
                if (dataTable.Rows.Count == 1)
                {
                    correspondenceModel = GetInstanceFromRow(dataTable.Rows[0]);
                }
                else
                {
                    responseStatus = new ResponseStatus()
                    {
                        ResponseError = "Correspondence record with id " + id.ToString() + " not found."
                    };
                }
            }

            correspondenceModel.Response = responseStatus;
            return correspondenceModel;
        }

        /// <summary>
        /// An ID of 0 means a new entry and goes through the INSERT with SaveNewRecordIntScalar;
        /// any other ID updates that row through ModifyRows. GetParameters runs first and may
        /// overwrite the model's date and time from their string forms.
        /// </summary>
        public ResponseStatus SaveCorrespondence(CorrespondenceModel correspondenceModel, string personCode)
        {
            List<Parameter> parameters = this.GetParameters(correspondenceModel, personCode);
            string query;

            if (correspondenceModel.ID == 0)
            {
                query = this.GetNewRecordQuery();
                return this.SaveNewRecordIntScalar(query, parameters);
            }

            query = this.GetExistingRecordQuery();
            return this.ModifyRows(query, parameters);
        }

        /// <summary>
        /// Changes only FileName on the row whose Number is id and leaves its other fields alone.
        /// The status from ModifyRows is not passed back to the caller.
        /// </summary>
        public void UpdateCorrespondenceFileName(int id, string fileName)
        {
            string query = "UPDATE " + GetTableName() + " SET FileName = @fileName WHERE Number = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("fileName", fileName, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(parameter);
            ModifyRows(query, parameters);
        }

        /// <summary>
        /// Changes only the flagged item id. The integer is passed with SqlDbType.VarChar, the same
        /// type GetParameters uses for that column. As above, no status is returned.
        /// </summary>
        public void UpdateCorrespondenceFlaggedItemID(int id, int flaggedItemID)
        {
            string query = "UPDATE " + GetTableName() + " SET FlaggedItemID = @flaggedItemID WHERE Number = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("flaggedItemID", flaggedItemID, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(parameter);
            ModifyRows(query, parameters);
        }

        #endregion "Public Methods"
    }
}
