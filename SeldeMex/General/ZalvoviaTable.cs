using System.Collections.Generic;
using System.Data;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.General
{
    /// <summary>
    /// Base of the tables of a dataset's own database, in the manner of XeroTable and
    /// EvolutionTable. Each call opens the connection and closes it again unless KeepConnectionOpen
    /// is set; tables built with a shared ZalvoviaDBManager use one connection.
    /// </summary>
    public class ZalvoviaTable
    {
        public ZalvoviaTable(string dataSetCode)
            : this(new ZalvoviaDataSetsTable().GetZalvoviaDataSetByCode(dataSetCode.Trim().ToUpper()))
        {
        }

        public ZalvoviaTable(ZalvoviaDataSet zalvoviaDataSet)
            : this(zalvoviaDataSet, zalvoviaDataSet != null ? new ZalvoviaDBManager(zalvoviaDataSet) : null)
        {
        }

        public ZalvoviaTable(ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager)
        {
            DataSet = zalvoviaDataSet;
            DBManager = dbManager;
        }

        /// <summary>
        /// An empty string means the connection is open; any other text is the error.
        /// </summary>
        protected string OpenConnection()
        {
            if (DBManager == null)
            {
                return "Zalvovia Database Manager instance not set.";
            }
            return DBManager.OpenConnection() ? "" : DBManager.LastError;
        }

        private void CloseUnlessKeptOpen()
        {
            if (!KeepConnectionOpen)
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// An empty result counts as a failure ("No rows returned.").
        /// </summary>
        protected DataTable GetRows(string query, List<Parameter> parameters, out ResponseStatus response)
        {
            DataTable dataTable = new DataTable();
            response = new ResponseStatus();

            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                dataTable = DBManager.ExecuteQueryDT(query, parameters);
                if (dataTable.Rows.Count > 0)
                {
                    response.RequestSuccessful = true;
                }
                else
                {
                    response.ResponseError = "No rows returned.";
                }
                CloseUnlessKeptOpen();
            }
            else
            {
                response.ResponseError = errorMessage;
            }
            return dataTable;
        }

        /// <summary>
        /// A null or unparseable scalar becomes 0, the same as a failed connection.
        /// </summary>
        protected int GetRowsIntScalar(string query, List<Parameter> parameters)
        {
            int retValue = 0;
            if (OpenConnection().Length == 0)
            {
                retValue = TryParseHelper.TryParseInt(DBManager.ExecuteScalar(query, parameters));
                CloseUnlessKeptOpen();
            }
            return retValue;
        }

        /// <summary>
        /// Success means at least one row was changed.
        /// </summary>
        protected ResponseStatus ModifyRows(string query, List<Parameter> parameters)
        {
            ResponseStatus response = new ResponseStatus();

            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                if (DBManager.ExecuteNonQuery(query, parameters) > 0)
                {
                    response.RequestSuccessful = true;
                }
                else
                {
                    response.ResponseError = "No rows affected.";
                }
                CloseUnlessKeptOpen();
            }
            else
            {
                response.ResponseError = errorMessage;
            }
            return response;
        }

        /// <summary>
        /// Runs an INSERT that outputs the new record's ID (OUTPUT INSERTED.x) and returns it in
        /// NewRecordID; success means a non-zero ID came back.
        /// </summary>
        protected ResponseStatus SaveNewRecordIntScalar(string query, List<Parameter> parameters)
        {
            ResponseStatus response = new ResponseStatus();

            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                response.NewRecordID = TryParseHelper.TryParseInt(DBManager.ExecuteScalar(query, parameters));
                if (response.NewRecordID != 0)
                {
                    response.RequestSuccessful = true;
                }
                else
                {
                    response.ResponseError = DBManager.LastError.Length > 0 ? DBManager.LastError : "No record saved.";
                }
                CloseUnlessKeptOpen();
            }
            else
            {
                response.ResponseError = errorMessage;
            }
            return response;
        }

        public void CloseConnection()
        {
            if (DBManager != null)
            {
                DBManager.CloseConnection();
            }
        }

        public bool KeepConnectionOpen { get; set; }

        protected ZalvoviaDataSet DataSet { get; private set; }

        protected ZalvoviaDBManager DBManager { get; private set; }
    }
}
