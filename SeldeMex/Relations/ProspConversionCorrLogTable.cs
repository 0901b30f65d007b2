/*
 * Stores and reads rows of ProspConversionCorrLogs, each keyed by a conversion operation ID and a
 * source prospect correspondence ID. Each row also holds a destination correspondence ID, the
 * correspondence fields stored with it, and flags for file backup and transfer success.
 * SaveProspConversionCorrLog pairs the fixed INSERT text with a parameter list built from the
 * model and runs them through the inherited ModifyRows. GetProspConversionCorrLog reads one row
 * back by its two key values. Both constructors set the inherited KeepConnectionOpen flag to true.
 */
using SeldeMex.DBModelsRelations;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    public class ProspConversionCorrLogTable : ZalvoviaTable
    {
        /// <summary>
        /// Unlike the person-type tables, this class holds no state of its own; it only passes on
        /// the data set code.
        /// </summary>
        public ProspConversionCorrLogTable(string dataSetCode) : base(dataSetCode)
        {
            KeepConnectionOpen = true;
        }


        public ProspConversionCorrLogTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Date, Time, Type and Read are bracketed because they clash with SQL keywords or type
        /// names; each @ name must match a name built in GetNewRecordParameters, 18 in all.
        /// </summary>
        private string GetNewRecordQuery()
        {
            return "INSERT INTO ProspConversionCorrLogs(ConversionOpID, SourceProspCorrID, DestCorrID, [Date], " +
                "[Time], [Type], Subject, ProspCode, Employee, FileName, [Read], RequestedBy, FlagedUser, " +
                "FlagPriority, FlaggedItemId, IsText, FileBackupSuccess, FileTransferSuccess) VALUES (@conversionOpID, " +
                "@sourceProspCorrID, @destCorrID, @recordDate, @recordTime, @recordType, @subject, @prospCode, @employee, " +
                "@fileName, @read, @requestedBy, @flagedUser, @flagPriority, @flaggedItemId, @isText, @backupSuccess, " +
                "@transferSuccess)";
        }

        /// <summary>
        /// Builds one parameter for each of the 18 placeholders in GetNewRecordQuery, in the same
        /// order as the column list.
        /// </summary>
        private List<Parameter> GetNewRecordParameters(DBProspConversionCorrLog prospConversionCorrLog)
        {
            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter = new Parameter("conversionOpID", prospConversionCorrLog.ConversionOpID, SqlDbType.Int);
            queryParameters.Add(parameter);

            parameter = new Parameter("sourceProspCorrID", prospConversionCorrLog.SourceProspCorrID, SqlDbType.Int);
            queryParameters.Add(parameter);

            parameter = new Parameter("destCorrID", prospConversionCorrLog.DestCorrID, SqlDbType.Int);
            queryParameters.Add(parameter);

            // .Date drops the time of day, so 14:35 on a given day is stored as midnight of that
            // day; the time is sent separately in recordTime as a full DateTime.
            parameter = new Parameter("recordDate", prospConversionCorrLog.Date.Date, SqlDbType.DateTime);
            queryParameters.Add(parameter);

            parameter = new Parameter("recordTime", prospConversionCorrLog.Time, SqlDbType.DateTime);
            queryParameters.Add(parameter);

            parameter = new Parameter("recordType", prospConversionCorrLog.Type, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("subject", prospConversionCorrLog.Subject, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("prospCode", prospConversionCorrLog.ProspCode, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("employee", prospConversionCorrLog.Employee, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("fileName", prospConversionCorrLog.FileName, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("read", prospConversionCorrLog.Read, SqlDbType.Bit);
            queryParameters.Add(parameter);

            parameter = new Parameter("requestedBy", prospConversionCorrLog.RequestedBy, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            // An empty FlagedUser is written as a null parameter value instead of an empty string.
            if (prospConversionCorrLog.FlagedUser.Length > 0)
            {
                parameter = new Parameter("flagedUser", prospConversionCorrLog.FlagedUser, SqlDbType.VarChar);
                queryParameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("flagedUser", null, SqlDbType.VarChar);
                queryParameters.Add(parameter);
            }

            // Only a positive priority is stored; for example, 2 is written as 2, while 0 or a
            // negative value is written as null.
            if (prospConversionCorrLog.FlagPriority > 0)
            {
                parameter = new Parameter("flagPriority", prospConversionCorrLog.FlagPriority, SqlDbType.Int);
                queryParameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("flagPriority", null, SqlDbType.Int);
                queryParameters.Add(parameter);
            }

            // An empty FlaggedItemId is written as null, in the same way as FlagedUser.
            if (prospConversionCorrLog.FlaggedItemId.Length > 0)
            {
                parameter = new Parameter("flaggedItemId", prospConversionCorrLog.FlaggedItemId, SqlDbType.VarChar);
                queryParameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("flaggedItemId", null, SqlDbType.VarChar);
                queryParameters.Add(parameter);
            }

            parameter = new Parameter("isText", prospConversionCorrLog.IsText, SqlDbType.Bit);
            queryParameters.Add(parameter);

            parameter = new Parameter("backupSuccess", prospConversionCorrLog.FileBackupSuccess, SqlDbType.Bit);
            queryParameters.Add(parameter);

            parameter = new Parameter("transferSuccess", prospConversionCorrLog.FileTransferSuccess, SqlDbType.Bit);
            queryParameters.Add(parameter);

            return queryParameters;
        }

        /// <summary>
        /// Maps the same 18 columns that the INSERT writes, by name, onto a new
        /// DBProspConversionCorrLog.
        /// </summary>
        private DBProspConversionCorrLog GetInstanceFromRow(DataRow row)
        {
            return new DBProspConversionCorrLog()
            {
                ConversionOpID = TryParseHelper.TryParseInt(row["ConversionOpID"]),
                SourceProspCorrID = TryParseHelper.TryParseInt(row["SourceProspCorrID"]),
                DestCorrID = TryParseHelper.TryParseInt(row["DestCorrID"]),
                Date = TryParseHelper.TryParseDate(row["Date"]),
                Time = TryParseHelper.TryParseDate(row["Time"]),
                Type = TryParseHelper.TryParseString(row["Type"]),
                Subject = TryParseHelper.TryParseString(row["Subject"]),
                ProspCode = TryParseHelper.TryParseString(row["ProspCode"]),
                Employee = TryParseHelper.TryParseString(row["Employee"]),
                FileName = TryParseHelper.TryParseString(row["FileName"]),
                Read = TryParseHelper.TryParseBool(row["Read"]),
                RequestedBy = TryParseHelper.TryParseString(row["RequestedBy"]),
                FlagedUser = TryParseHelper.TryParseString(row["FlagedUser"]),
                FlagPriority = TryParseHelper.TryParseInt(row["FlagPriority"]),
                FlaggedItemId = TryParseHelper.TryParseString(row["FlaggedItemId"]),
                IsText = TryParseHelper.TryParseBool(row["IsText"]),
                FileBackupSuccess = TryParseHelper.TryParseBool(row["FileBackupSuccess"]),
                FileTransferSuccess = TryParseHelper.TryParseBool(row["FileTransferSuccess"])
            };
        }

        /// <summary>
        /// Example: GetProspConversionCorrLog(12, 40) binds 12 and 40 as Int parameters and returns
        /// the log of correspondence 40 within conversion operation 12.
        /// </summary>
        public DBProspConversionCorrLog GetProspConversionCorrLog(int conversionOpID, int sourceProspCorrID)
        {
            DBProspConversionCorrLog prospConversionCorrLog = new DBProspConversionCorrLog();
            string sqlCmd = "SELECT * FROM ProspConversionCorrLogs " +
                "WHERE ConversionOPId = @conversionOPID AND SourceProspCorrID = @sourceProspCorrID";

            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter = new Parameter("conversionOPID", conversionOpID, SqlDbType.Int);
            queryParameters.Add(parameter);
            parameter = new Parameter("sourceProspCorrID", sourceProspCorrID, SqlDbType.Int);
            queryParameters.Add(parameter);


            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            if (responseStatus.RequestSuccessful && dataTable.Rows.Count > 0)
            {
                // Only the first matching log row is read; with no matching row the blank log
                // object is returned.
                prospConversionCorrLog = GetInstanceFromRow(dataTable.Rows[0]);
            }
            // No ResponseStatus is passed back, so a failed query and a missing row both return
            // the blank log.
            return prospConversionCorrLog;
        }

        /// <summary>
        /// Returns the status of ModifyRows; no generated key is read back, since rows are
        /// identified by the two IDs the caller already holds.
        /// </summary>
        public ResponseStatus SaveProspConversionCorrLog(DBProspConversionCorrLog prospConversionCorrLog)
        {
            List<Parameter> queryParameters = GetNewRecordParameters(prospConversionCorrLog);
            string sqlCmd = GetNewRecordQuery();
            ResponseStatus responseStatus = ModifyRows(sqlCmd, queryParameters);
            return responseStatus;
        }
    }
}
