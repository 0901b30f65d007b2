/*
 * Inserts one ProspConversionLogs row per prospect conversion, recording the source prospect code,
 * the destination person code and type, a timestamp and a user ID. SaveProspConversionLog sends
 * the INSERT through the inherited SaveNewRecordIntScalar. The OUTPUT clause yields the new
 * ConversionOpID, the same column that ProspConversionCorrLogTable uses to key its correspondence
 * logs. Both constructors set KeepConnectionOpen to true.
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
    public class ProspConversionLogTable : ZalvoviaTable
    {
        public ProspConversionLogTable(string dataSetCode) : base(dataSetCode)
        {
            KeepConnectionOpen = true;
        }


        public ProspConversionLogTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
        }
        private string GetNewRecordQuery()
        {
            // OUTPUT INSERTED.[ConversionOpID] returns the generated ID as a single-value result
            // of the same INSERT statement.
            return "INSERT INTO ProspConversionLogs(SourceProspCode, DestPersonCode, DestPersonType, OperationTimeStamp, " +
                                                  "UserID) output INSERTED.[ConversionOpID] VALUES (@prospCode, @personCode, @personType, " +
                                                  "@opTimeStamp, @userID)";
        }

        private List<Parameter> GetNewRecordParameters(DBProspConversionLog prospConversionLog)
        {
            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter = new Parameter("prospCode", prospConversionLog.SourceProspCode, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            parameter = new Parameter("personCode", prospConversionLog.DestPersonCode, SqlDbType.VarChar);
            queryParameters.Add(parameter);

            // The enum is cast to int, so the destination person type is stored as its numeric
            // value.
            parameter = new Parameter("personType", (int)prospConversionLog.DestPersonType, SqlDbType.Int);
            queryParameters.Add(parameter);

            parameter = new Parameter("opTimeStamp", prospConversionLog.OperationTimeStamp, SqlDbType.DateTime);
            queryParameters.Add(parameter);

            parameter = new Parameter("userID", prospConversionLog.UserID, SqlDbType.Int);
            queryParameters.Add(parameter);

            return queryParameters;
        }

        public ResponseStatus SaveProspConversionLog(DBProspConversionLog prospConversionLog)
        {
            List<Parameter> queryParameters = GetNewRecordParameters(prospConversionLog);
            string sqlCmd = GetNewRecordQuery();
            // The scalar-returning save is used because this INSERT yields the new ConversionOpID
            // as its result.
            ResponseStatus responseStatus = SaveNewRecordIntScalar(sqlCmd, queryParameters);
            return responseStatus;

        }

    }
}
