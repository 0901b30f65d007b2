/*
 * Reads and writes task reminder rows in a Schedule table, turning each result row into a
 * ScheduledTaskModel and each model back into a list of named SQL parameters. Both read methods
 * run the same SELECT, which left-joins each Schedule row to customer or supplier correspondence
 * and to prospect correspondence on the same correspondence number. Every result row then passes
 * through GetInstanceFromRow, which fills the model and calls CheckDates. Saving runs CheckDates,
 * then GetParameters, which also writes client-supplied date strings and fresh timestamps back
 * into the model, and then picks an INSERT or an UPDATE by whether the model's ID is zero. The
 * parameter names built in GetParameters must match the placeholders in both query texts.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SeldeMex.Relations
{
    /// <summary>
    /// Manages schedule records in the ZalvoviaDB
    /// </summary>
    public class ScheduleTable : SeldeMex.General.ZalvoviaTable
    {
        /// <summary>
        /// Initializa a new instance of the <see cref="ScheduleTable"/> class.
        /// </summary>
        /// <param name="dataSetCode">The data set code.</param>
        public ScheduleTable(string dataSetCode)
            : base(dataSetCode)
        {
            // Both constructors set the inherited KeepConnectionOpen flag to true, so an instance
            // behaves the same whichever form of data set it was built from.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Initializa a new instance of the <see cref="ScheduleTable"/> class.
        /// </summary>
        /// <param name="zalvoviaDataSet">The zalvovia data set.</param>
        public ScheduleTable(ZalvoviaDataSet zalvoviaDataSet)
            : base(zalvoviaDataSet)
        {
            // Same setting as the other constructor; keep the two in step if either one changes.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Gets the instance from row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        public ScheduledTaskModel GetInstanceFromRow(DataRow row)
        {
            // Maps one joined row to a model: Code becomes ID and the Date column becomes
            // RemindDate. The column names are the Schedule columns plus the aliases from the
            // SELECT in the two read methods, so the row must come from that query shape; a row
            // lacking any named column makes the DataRow indexer throw.
            ScheduledTaskModel scheduledTaskModel = new ScheduledTaskModel()
            {
                ID = TryParseHelper.TryParseInt(row["Code"]),
                Description = TryParseHelper.TryParseString(row["Description"]),
                RemindDate = TryParseHelper.TryParseDate(row["Date"]),
                TaskStarted = TryParseHelper.TryParseBool(row["Start"]),
                Cell = TryParseHelper.TryParseString(row["Cell"]),
                ContactPersonDesc = TryParseHelper.TryParseString(row["Contact"]),
                PersonDesc = TryParseHelper.TryParseString(row["CustSupp"]),
                Telephone = TryParseHelper.TryParseString(row["Tel"]),
                ZalvoviaUserID = TryParseHelper.TryParseInt(row["UserId"]),
                CorrespondenceID = TryParseHelper.TryParseInt(row["CorNumber"]),
                TimeStart = TryParseHelper.TryParseDate(row["TimeStart"]),
                TimeEnd = TryParseHelper.TryParseDate(row["TimeEnd"]),
                Originated = TryParseHelper.TryParseString(row["Originated"]),
                WorkDoneBy = TryParseHelper.TryParseString(row["WorkDoneBy"]),
                CompletedNoteFileName = TryParseHelper.TryParseString(row["FileName"]),
                RequestedBy = TryParseHelper.TryParseString(row["RequestedBy"]),
                LinkedToProspect = TryParseHelper.TryParseBool(row["LinkedToProspect"]),
                Subject = TryParseHelper.TryParseString(row["Subject"]),
                StatusTextValue = TryParseHelper.TryParseString(row["Status"]),
                BeforeOption = TryParseHelper.TryParseString(row["BeforeOption"]),
                BeforeQty = TryParseHelper.TryParseInt(row["BeforeQuantity"]),
                RepeatOption = TryParseHelper.TryParseString(row["RepeatOption"]),
                RepeatQty = TryParseHelper.TryParseInt(row["RepeatQuantity"]),
                CompletedNoteInFile = TryParseHelper.TryParseBool(row["CompletedNoteInFile"]),
                CompletedNote = TryParseHelper.TryParseString(row["CompletedNote"]),
                TaskDueDate = TryParseHelper.TryParseDate(row["TaskDueDate"]),
                TaskDateStarted = TryParseHelper.TryParseDate(row["TaskDateStarted"]),
                TaskDateCompleted = TryParseHelper.TryParseDate(row["TaskDateCompleted"]),
                CreatedTimeStamp = TryParseHelper.TryParseDate(row["CreatedTimeStamp"]),
                UpdatedTimeStamp = TryParseHelper.TryParseDate(row["UpdatedTimeStamp"])
            };

            // A correspondence number of zero means no link, so the joined correspondence columns
            // are ignored and LinkedCorrespondenceInstance keeps whatever the new model holds.
            if (scheduledTaskModel.CorrespondenceID != 0)
            {
                // The linked instance is filled with only a type, a subject and codes, not with a
                // full correspondence record.
                scheduledTaskModel.LinkedCorrespondenceInstance = new CorrespondenceModel();
                // Both joins match on the same CorNumber, so one row can carry values from both
                // tables, and the LinkedToProspect flag decides which set is read. Example:
                // CorNumber 57 with LinkedToProspect false reads CType, CSubject, CCustId and
                // CSuppId; with it true, PCType, PCSubject and ProspCode are read instead.
                if (!scheduledTaskModel.LinkedToProspect)
                {
                    // The type text goes through CorrespondenceTypeHelper to become the model's
                    // correspondence type value.
                    scheduledTaskModel.LinkedCorrespondenceInstance.CorrespondenceType =
                        CorrespondenceTypeHelper.GetCorrespondenceType(TryParseHelper.TryParseString(row["CType"]));
                    scheduledTaskModel.LinkedCorrespondenceInstance.Subject = TryParseHelper.TryParseString(row["CSubject"]);
                    scheduledTaskModel.LinkedCorrespondenceInstance.CustCode = TryParseHelper.TryParseString(row["CCustId"]);
                    scheduledTaskModel.LinkedCorrespondenceInstance.SuppCode = TryParseHelper.TryParseString(row["CSuppId"]);
                }
                else
                {
                    // The prospect branch sets ProspCode in place of CustCode and SuppCode, which
                    // stay at what a new CorrespondenceModel holds.
                    scheduledTaskModel.LinkedCorrespondenceInstance.CorrespondenceType =
                        CorrespondenceTypeHelper.GetCorrespondenceType(TryParseHelper.TryParseString(row["PCType"]));
                    scheduledTaskModel.LinkedCorrespondenceInstance.Subject = TryParseHelper.TryParseString(row["PCSubject"]);
                    scheduledTaskModel.LinkedCorrespondenceInstance.ProspCode = TryParseHelper.TryParseString(row["ProspCode"]);
                }
            }
            // Runs after every field is read, so any date left at year 1 is replaced before the
            // model leaves this method and callers of the read methods never see that value.
            CheckDates(scheduledTaskModel);
            return scheduledTaskModel;
        }

        /// <summary>
        /// Replaces each date field still holding the year-1 default with a value taken from the
        /// clock. Date-only fields get today at midnight, the two time-of-day fields get the fixed
        /// base day carrying the current hour, minute and second, and the two timestamps get the
        /// full current moment. Fields already set are left alone, so a second call changes
        /// nothing.
        /// </summary>
        private void CheckDates(ScheduledTaskModel scheduleTaskModel)
        {
            // Midnight of 1 January year 1, the value default(DateTime) holds; each test compares
            // .Date, so a year-1 value with any time part still counts as unset.
            DateTime defaultDate = new DateTime(1, 1, 1).Date;
            // Read once so that every field filled in one call gets the same instant.
            DateTime currentTime = DateTime.Now;

            if (scheduleTaskModel.RemindDate.Date == defaultDate) { scheduleTaskModel.RemindDate = currentTime.Date; }
            // Example: with TimeStart unset and the clock at 14:05:30, TimeStart becomes the fixed
            // base day at 14:05:30; only its time part carries meaning, matching how GetParameters
            // stores times.
            if (scheduleTaskModel.TimeStart.Date == defaultDate) { scheduleTaskModel.TimeStart = new DateTime(1899, 12, 30, currentTime.Hour, currentTime.Minute, currentTime.Second); }
            if (scheduleTaskModel.TimeEnd.Date == defaultDate) { scheduleTaskModel.TimeEnd = new DateTime(1899, 12, 30, currentTime.Hour, currentTime.Minute, currentTime.Second); }
            if (scheduleTaskModel.TaskDueDate.Date == defaultDate) { scheduleTaskModel.TaskDueDate = currentTime.Date; }
            if (scheduleTaskModel.TaskDateStarted.Date == defaultDate) { scheduleTaskModel.TaskDateStarted = currentTime.Date; }
            if (scheduleTaskModel.TaskDateCompleted.Date == defaultDate) { scheduleTaskModel.TaskDateCompleted = currentTime.Date; }
            // Unlike the date-only fields, the timestamps keep the current time of day.
            if (scheduleTaskModel.CreatedTimeStamp.Date == defaultDate) { scheduleTaskModel.CreatedTimeStamp = currentTime; }
            if (scheduleTaskModel.UpdatedTimeStamp.Date == defaultDate) { scheduleTaskModel.UpdatedTimeStamp = currentTime; }
        }

        private string GetNewRecordQuery()
        {
            return "INSERT INTO Schedule " +
                    "(Description, [Date], Start, Cell, Contact, CustSupp, Tel, UserId, CorNumber, TimeStart, TimeEnd, Originated, " +
                    "WorkDoneBy, FileName, RequestedBy, LinkedToProspect, Subject, Status, BeforeOption, BeforeQuantity, RepeatOption, " +
                    "RepeatQuantity, CompletedNoteInFile, CompletedNote, TaskDueDate, TaskDateStarted, TaskDateCompleted, CreatedTimeStamp, UpdatedTimeStamp) " +
                    "output INSERTED.[Code] " +
                    "VALUES (@desc, @remindDate, @start, @cell, @contact, @custSupp, @tel, @userId, @corNumber, @timeStart, @timeEnd, " +
                    "@originated, @workDoneBy, @fileName, @requestedBy, @linkedToProsp, @subject, @status, @beforeOption, @beforeQty, @repeatOption, " +
                    "@repeatQty, @completedNoteInFile, @completedNote, @taskDueDate, @taskDateStarted, @taskDateCompleted, @createdTimeStamp, @updatedTimeStamp)";
        }

        private string GetExistingRecordQuery()
        {
            return "UPDATE Schedule " +
                    "SET Description = @desc, [Date] = @remindDate, Start = @start, Cell = @cell, Contact = @contact, " +
                    "CustSupp = @custSupp, Tel = @tel, UserId = @userId, CorNumber = @corNumber, TimeStart = @timeStart, TimeEnd = @timeEnd, " +
                    "Originated = @originated, WorkDoneBy = @workDoneBy, FileName = @fileName, RequestedBy = @requestedBy, LinkedToProspect = @linkedToProsp, Subject = @subject, Status" +
                    " = @status, BeforeOption = @beforeOption, BeforeQuantity = @beforeQty, RepeatOption = @repeatOption, RepeatQuantity = @repeatQty, CompletedNoteInFile = @completedNoteInFile, " +
                    "CompletedNote = @completedNote, TaskDueDate = @taskDueDate, TaskDateStarted = @taskDateStarted, TaskDateCompleted = @taskDateCompleted, CreatedTimeStamp = @createdTimeStamp, UpdatedTimeStamp = @updatedTimeStamp " +
                    "WHERE Code = @id";
        }

        /// <summary>
        /// Builds the named parameters for both queries in one pass and changes the model as it
        /// goes. It copies parsed client strings into the date fields, clears the file name and
        /// sets CompletedNoteInFile for new records, stamps CreatedTimeStamp for new ones and
        /// always stamps UpdatedTimeStamp. The caller's model therefore holds the saved values
        /// afterwards. Each *String property is read through Length, so each must be non-null
        /// before this is called.
        /// </summary>
        private List<Parameter> GetParameters(ScheduledTaskModel scheduledTaskModel)
        {
            List<Parameter> parameters = new List<Parameter>();

            // Save record parameters.
            Parameter desc = new Parameter("desc", scheduledTaskModel.Description, SqlDbType.VarChar);
            parameters.Add(desc);

            // Retrieve remind date from string if set from client.
            if (scheduledTaskModel.RemindDateString.Length > 0)
            {
                // A non-empty string takes priority over the date already on the model, including
                // one that CheckDates has just filled in.
                scheduledTaskModel.RemindDate = DateHelper.GetDateFromString(scheduledTaskModel.RemindDateString);
            }

            // Save record parameters.
            Parameter remindDate = new Parameter("remindDate", scheduledTaskModel.RemindDate.Date, SqlDbType.Date);
            // The remind date is sent through .Date as a Date parameter, so a value carrying 09:30
            // is stored as the same day with no time.
            parameters.Add(remindDate);

            // Save record parameters.
            Parameter start = new Parameter("start", scheduledTaskModel.TaskStarted, SqlDbType.Bit);
            parameters.Add(start);

            // Save record parameters.
            Parameter cell = new Parameter("cell", scheduledTaskModel.Cell, SqlDbType.VarChar);
            parameters.Add(cell);

            // Save record parameters.
            Parameter contact = new Parameter("contact", scheduledTaskModel.ContactPersonDesc, SqlDbType.VarChar);
            parameters.Add(contact);

            // Save record parameters.
            Parameter custSupp = new Parameter("custSupp", scheduledTaskModel.PersonDesc, SqlDbType.VarChar);
            parameters.Add(custSupp);

            // Save record parameters.
            Parameter tel = new Parameter("tel", scheduledTaskModel.Telephone, SqlDbType.VarChar);
            parameters.Add(tel);

            // Save record parameters.
            Parameter userId = new Parameter("userId", scheduledTaskModel.ZalvoviaUserID, SqlDbType.Int);
            parameters.Add(userId);

            // Save record parameters.
            Parameter corNumber = new Parameter("corNumber", scheduledTaskModel.CorrespondenceID, SqlDbType.Int);
            parameters.Add(corNumber);

            // Retrieve datetime from string if set from client.
            if (scheduledTaskModel.TimeStartString.Length > 0)
            {
                // Time fields use the date-time parser rather than the date-only one, because
                // their time of day is what gets kept.
                scheduledTaskModel.TimeStart = DateHelper.GetDateTimeFromString(scheduledTaskModel.TimeStartString);
            }

            // Save record parameters.
            Parameter timeStart = new Parameter("timeStart", new DateTime(1899, 12, 30, scheduledTaskModel.TimeStart.Hour, scheduledTaskModel.TimeStart.Minute, scheduledTaskModel.TimeStart.Second), SqlDbType.DateTime);
            // Only the hour, minute and second survive: the date part is swapped for the fixed
            // base day and milliseconds are dropped. Example: a parsed TimeStart of some day at
            // 16:45:12.500 is stored as the base day at 16:45:12.
            parameters.Add(timeStart);

            // Retrieve datetime from string if set from client.
            if (scheduledTaskModel.TimeEndString.Length > 0)
            {
                scheduledTaskModel.TimeEnd = DateHelper.GetDateTimeFromString(scheduledTaskModel.TimeEndString);
            }

            // Save record parameters.
            Parameter timeEnd = new Parameter("timeEnd", new DateTime(1899, 12, 30, scheduledTaskModel.TimeEnd.Hour, scheduledTaskModel.TimeEnd.Minute, scheduledTaskModel.TimeEnd.Second), SqlDbType.DateTime);
            // TimeEnd follows the same pattern, so start and end values differ only by time of
            // day.
            parameters.Add(timeEnd);

            // Save record parameters.
            Parameter originated = new Parameter("originated", scheduledTaskModel.Originated, SqlDbType.VarChar);
            parameters.Add(originated);

            // Save record parameters.
            Parameter workDoneBy = new Parameter("workDoneBy", scheduledTaskModel.WorkDoneBy, SqlDbType.VarChar);
            parameters.Add(workDoneBy);

            // If creating new record clear the filename as the ticket doesnt exist yet.
            if (scheduledTaskModel.ID == 0)
            {
                // An ID of zero marks a record not yet saved; its file name is blanked whatever
                // the client sent.
                scheduledTaskModel.CompletedNoteFileName = "";
            }

            // Save record parameters.
            Parameter fileName = new Parameter("fileName", scheduledTaskModel.CompletedNoteFileName, SqlDbType.VarChar);
            parameters.Add(fileName);

            // Save record parameters.
            Parameter requestedBy = new Parameter("requestedBy", scheduledTaskModel.RequestedBy, SqlDbType.VarChar);
            parameters.Add(requestedBy);

            // Save record parameters.
            Parameter linkedToProsp = new Parameter("linkedToProsp", scheduledTaskModel.LinkedToProspect, SqlDbType.Bit);
            parameters.Add(linkedToProsp);

            // Save record parameters.
            Parameter subject = new Parameter("subject", scheduledTaskModel.Subject, SqlDbType.VarChar);
            parameters.Add(subject);

            // Save record parameters.
            Parameter status = new Parameter("status", scheduledTaskModel.StatusTextValue, SqlDbType.VarChar);
            parameters.Add(status);

            // Save record parameters.
            Parameter beforeOption = new Parameter("beforeOption", scheduledTaskModel.BeforeOption, SqlDbType.VarChar);
            parameters.Add(beforeOption);

            // Save record parameters.
            Parameter beforeQty = new Parameter("beforeQty", scheduledTaskModel.BeforeQty, SqlDbType.Int);
            parameters.Add(beforeQty);

            // Save record parameters.
            Parameter repeatOption = new Parameter("repeatOption", scheduledTaskModel.RepeatOption, SqlDbType.VarChar);
            parameters.Add(repeatOption);

            // Save record parameters.
            Parameter repeatQty = new Parameter("repeatQty", scheduledTaskModel.RepeatQty, SqlDbType.Int);
            parameters.Add(repeatQty);

            // If creating new record set the boolean as the ticket doesnt exist yet.
            if (scheduledTaskModel.ID == 0)
            {
                // A new record always starts with CompletedNoteInFile true, overriding the
                // client's value.
                scheduledTaskModel.CompletedNoteInFile = true;
            }

            // Save record parameters.
            Parameter completedNoteInFile = new Parameter("completedNoteInFile", scheduledTaskModel.CompletedNoteInFile, SqlDbType.Bit);
            parameters.Add(completedNoteInFile);

            // Save record parameters.
            Parameter completedNote = new Parameter("completedNote", scheduledTaskModel.CompletedNote, SqlDbType.VarChar);
            parameters.Add(completedNote);

            // Retrieve task due date from from string if set from client.
            if (scheduledTaskModel.TaskDueDateString.Length > 0)
            {
                scheduledTaskModel.TaskDueDate = DateHelper.GetDateFromString(scheduledTaskModel.TaskDueDateString);
            }

            // Save record parameters.
            Parameter taskDueDate = new Parameter("taskDueDate", scheduledTaskModel.TaskDueDate.Date, SqlDbType.Date);
            // The due date follows the remind-date pattern of a parsed string if given, then
            // reduced to midnight for a Date parameter. It is also the column the read methods
            // filter and sort on.
            parameters.Add(taskDueDate);

            // Retrieve task date Started from string if set from client.
            if (scheduledTaskModel.TaskDateStartedString.Length > 0)
            {
                scheduledTaskModel.TaskDateStarted = DateHelper.GetDateFromString(scheduledTaskModel.TaskDateStartedString);
            }

            // Save record parameters.
            Parameter taskDateStarted = new Parameter("taskDateStarted", scheduledTaskModel.TaskDateStarted.Date, SqlDbType.Date);
            // The started date follows the same parse-then-truncate pattern as the due date.
            parameters.Add(taskDateStarted);

            // Retrieve task date completed from string if set from client.
            if (scheduledTaskModel.TaskDateCompletedString.Length > 0)
            {
                scheduledTaskModel.TaskDateCompleted = DateHelper.GetDateFromString(scheduledTaskModel.TaskDateCompletedString);
            }

            // Save record parameters.
            Parameter taskDateCompleted = new Parameter("taskDateCompleted", scheduledTaskModel.TaskDateCompleted.Date, SqlDbType.Date);
            // The completed date is handled the same way; CheckDates has already replaced a year-1
            // value with today, so a new record goes out with today's date here unless a string
            // supplies another.
            parameters.Add(taskDateCompleted);

            // Add parameters for creating and updated records.
            if (scheduledTaskModel.ID == 0)
            {
                // Add the created timestamp to the model.
                scheduledTaskModel.CreatedTimeStamp = DateTime.Now;
            }
            else
            {
                // If the created timestamp string if more than 0 (the instance didnt create the scheduledTaskModel instance) retrieve it from string if set from client.
                if (scheduledTaskModel.CreatedTimeStampString.Length > 0)
                {
                    // For an existing record the creation time comes from the client string when
                    // present; otherwise the value already on the model is kept, which is the
                    // current moment if CheckDates found it unset.
                    scheduledTaskModel.CreatedTimeStamp = DateHelper.GetDateTimeFromString(scheduledTaskModel.CreatedTimeStampString);
                }
            }

            // Save record parameters - Add and sets for both creating and updating records.
            Parameter createdTimeStamp = new Parameter("createdTimeStamp", scheduledTaskModel.CreatedTimeStamp, SqlDbType.DateTime);
            // Sent for both saves because both the INSERT and the UPDATE write CreatedTimeStamp.
            parameters.Add(createdTimeStamp);

            // Save record parameters.
            scheduledTaskModel.UpdatedTimeStamp = System.DateTime.Now;
            // UpdatedTimeStamp is always the time of this call, replacing anything the client
            // sent.
            Parameter updatedTimeStamp = new Parameter("updatedTimeStamp", scheduledTaskModel.UpdatedTimeStamp, SqlDbType.DateTime);
            parameters.Add(updatedTimeStamp);

            // The id parameter is added last and only for an existing record, since only the
            // UPDATE text names @id.
            if (scheduledTaskModel.ID != 0)
            {
                Parameter attIdParam = new Parameter("id", scheduledTaskModel.ID, SqlDbType.Int);
                parameters.Add(attIdParam);
            }

            return parameters;
        }

        /// <summary>
        /// Gets the scheduled tasks by the user ID.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <param name="dateStartFilter">The date start filter.</param>
        /// <param name="dateEndFilter">The date end filter.</param>
        /// <param name="taskStatusFilter">The task status filter.</param>
        /// <returns></returns>
        public ScheduledTaskModels GetScheduledTasksByUserID(int userID, string dateStartFilter = "", string dateEndFilter = "", EnumScheduledTaskStatus taskStatusFilter = EnumScheduledTaskStatus.None)
        {
            ScheduledTaskModels scheduledTaskModels = new ScheduledTaskModels();
            List<Parameter> parameters = new List<Parameter>();
            // A single SELECT with two left joins on the same CorNumber, so each Schedule row
            // comes back with the aliased correspondence columns that GetInstanceFromRow reads;
            // where a join finds no match those columns are null.
            string query = "SELECT S.*, C.Type As CType, C.Subject As CSubject, C.CustomerId As CCustId, C.SupplierId As CSuppId, PC.Type As PCType, PC.Subject As PCSubject, PC.ProspCode FROM " +
                           "((Schedule S LEFT JOIN Correspondence C ON C.Number = S.CorNumber) LEFT JOIN ProspectCorrespondence PC ON PC.Number = S.CorNumber) WHERE S.UserId = @userId";

            Parameter userIDParam = new Parameter("userId", userID, SqlDbType.Int);
            parameters.Add(userIDParam);

            // Date Start filter.
            if (!string.IsNullOrEmpty(dateStartFilter) && dateStartFilter != "none")
            {
                // An empty filter or the text "none" leaves this bound open; otherwise the string
                // is parsed by DateHelper.GetDateFromString and bound as a DateTime. Both bounds
                // are inclusive on TaskDueDate. Example: a start of "none" and a set end returns
                // every task due on or before the end day.
                query += " AND S.TaskDueDate >= @dateStart";

                DateTime dateStart = DateHelper.GetDateFromString(dateStartFilter);
                Parameter _start = new Parameter("dateStart", dateStart, SqlDbType.DateTime);
                parameters.Add(_start);
            }

            // Date End filter.
            if (!string.IsNullOrEmpty(dateEndFilter) && dateEndFilter != "none")
            {
                // The end bound is built the same way as the start bound and can be used alone or
                // with it.
                query += " AND S.TaskDueDate <= @dateEnd";

                DateTime _endDate = DateHelper.GetDateFromString(dateEndFilter);
                Parameter _end = new Parameter("dateEnd", _endDate, SqlDbType.DateTime);
                parameters.Add(_end);
            }

            // Sorting by due date then Code gives a fixed order, which the in-memory status filter
            // below repeats.
            query += " ORDER BY S.TaskDueDate, S.Code";

            DataTable _dataTable;
            ResponseStatus _responseStatus;

            _dataTable = GetRows(query, parameters, out _responseStatus);
            // When the query fails, the list stays empty and the failing status from GetRows is
            // still returned in Response.
            if (_responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in _dataTable.Rows)
                {
                    ScheduledTaskModel _scheduledTaskModel = GetInstanceFromRow(row);
                    scheduledTaskModels.ScheduledTaskModelList.Add(_scheduledTaskModel);
                }

            }

            // Status is not part of the SQL; rows are filtered here by each model's GetTaskStatus,
            // after CheckDates has filled unset dates, and re-sorted by TaskDueDate then ID, the
            // same order the query used. A filter of None skips this step.
            if (scheduledTaskModels.ScheduledTaskModelList.Count > 0 && taskStatusFilter != EnumScheduledTaskStatus.None)
            {
                scheduledTaskModels.ScheduledTaskModelList = scheduledTaskModels.ScheduledTaskModelList.Where(c => c.GetTaskStatus() == taskStatusFilter).OrderBy(c => c.TaskDueDate).ThenBy(c => c.ID).ToList();
            }

            // Response carries the GetRows status even when the status filter leaves no rows.
            scheduledTaskModels.Response = _responseStatus;
            return scheduledTaskModels;
        }

        /// <summary>
        /// Gets the scheduled task by its identifier.
        /// </summary>
        /// <param name="id">The schedule record identifier.</param>
        /// <returns></returns>
        public ScheduledTaskModel GetScheduledTaskByID(int id)
        {
            // Starts as an empty model so that it can still carry an error response when no row is
            // found.
            ScheduledTaskModel scheduledTaskModel = new ScheduledTaskModel();
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT S.*, C.Type As CType, C.Subject As CSubject, C.CustomerId As CCustId, C.SupplierId As CSuppId, PC.Type As PCType, PC.Subject As PCSubject, PC.ProspCode FROM " +
                           "((Schedule S LEFT JOIN Correspondence C ON C.Number = S.CorNumber) LEFT JOIN ProspectCorrespondence PC ON PC.Number = S.CorNumber) WHERE S.Code = @id";

            Parameter IDParam = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(IDParam);

            DataTable _dataTable;
            ResponseStatus _responseStatus;

            _dataTable = GetRows(query, parameters, out _responseStatus);
            if (_responseStatus.RequestSuccessful)
            {
                // Exactly one row is expected for a Code. Example: id 999 with no matching row
                // gives a blank model whose Response reads "Schedule record with id 999 not
                // found."
                if (_dataTable.Rows.Count == 1)
                {
                    scheduledTaskModel = GetInstanceFromRow(_dataTable.Rows[0]);
                }
                else
                {
                    _responseStatus = new ResponseStatus()
                    {
                        ResponseError = "Schedule record with id " + id.ToString() + " not found."
                    };
                }
            }
            else
            {
                // A failed query is reported with the same not-found message, and the status
                // returned by GetRows is replaced, so its own details are not passed on.
                _responseStatus = new ResponseStatus()
                {
                    ResponseError = "Schedule record with id " + id.ToString() + " not found."
                };
            }

            // The response is attached in every case, so callers check Response on the returned
            // model rather than testing it for null.
            scheduledTaskModel.Response = _responseStatus;
            return scheduledTaskModel;
        }

        /// <summary>
        /// Saves the scheduled task record.
        /// </summary>
        /// <param name="scheduledTaskModel">The scheduled task model.</param>
        /// <returns></returns>
        public ResponseStatus SaveScheduledTask(ScheduledTaskModel scheduledTaskModel)
        {
            // Unset dates are filled first so that every date parameter has a value; GetParameters
            // may then override them from client strings.
            CheckDates(scheduledTaskModel);

            // One parameter list serves either query, because the id parameter appears in it only
            // when ID is nonzero.
            List<Parameter> parameters = GetParameters(scheduledTaskModel);

            string recordQuery;
            // ID 0 means the record is not yet saved, so the INSERT runs and its OUTPUT clause
            // yields the new Code for the scalar call.
            if (scheduledTaskModel.ID == 0)
            {
                recordQuery = GetNewRecordQuery();
                return SaveNewRecordIntScalar(recordQuery, parameters);
            }
            
            recordQuery = GetExistingRecordQuery();
            // Any nonzero ID runs the UPDATE, which matches the row on Code.
            return ModifyRows(recordQuery, parameters);
        }
    }
}
