/*
 * Wraps a single SqlConnection to a SQL Server database that is built from the Xero settings.
 * Callers must call OpenConnection before any Execute method and CloseConnection afterwards. The
 * Execute methods do nothing on a closed connection and return an empty table, 0 or null. Errors
 * do not throw; their message is stored in LastError, which is never cleared, so it may hold the
 * text of an earlier failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SeldeMex.General;
using ObveTia.Classes;

namespace XeroDBContext.Classes
{
    public class XeroDBManager
    {
        private readonly XeroSetting _xeroSetting;
        private readonly SqlConnection _conn;
        public XeroDBManager(XeroSetting xeroSetting)
        {
            _xeroSetting = xeroSetting;
            _conn = new SqlConnection(GenerateConnectionString());
            LastError = "";
        }

        #region Private Methods

        /// <summary>
        /// Uses SQL Server authentication with the stored user and password. PersistSecurityInfo
        /// set to true keeps the password in the connection's ConnectionString after the connection
        /// opens.
        /// </summary>
        private string GenerateConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = _xeroSetting.ServerName,
                PersistSecurityInfo = true,
                UserID = _xeroSetting.ServerUser,
                Password = _xeroSetting.ServerPass,
                InitialCatalog = _xeroSetting.DatabaseName
            };
            return builder.ConnectionString;
        }

        /// <summary>
        /// Binds each Parameter by name, value and SqlDbType. A null list gives a command with no
        /// parameters, so the query must not refer to any.
        /// </summary>
        private SqlCommand PrepareCommand(string query, List<Parameter> parameters)
        {
            SqlCommand command = _conn.CreateCommand();
            command.CommandText = query;
            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    SqlParameter param = command.CreateParameter();
                    param.ParameterName = parameter.Name;
                    param.Value = parameter.Value;
                    param.SqlDbType = parameter.Type;
                    command.Parameters.Add(param);
                }
            }
            return command;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true at once if the connection is already open. Only SqlException is caught and
        /// recorded in LastError; any other exception from Open reaches the caller.
        /// </summary>
        public bool OpenConnection()
        {
            bool result = true;
            if (_conn.State != ConnectionState.Open)
            {
                try
                {
                    _conn.Open();
                }
                catch (SqlException ex)
                {
                    LastError = ex.Message;
                    result = false;
                }
            }
            return result;
        }

        public void CloseConnection()
        {
            if (_conn.State != ConnectionState.Closed)
            {
                _conn.Close();
            }
        }

        /// <summary>
        /// SqlDataAdapter.Fill leaves an already open connection open, so the connection's state is
        /// unchanged. On failure the table returned may be empty or hold only the rows read before
        /// the error.
        /// </summary>
        public DataTable ExecuteQueryDT(string query, List<Parameter> parameters = null)
        {
            DataTable dataTable = new DataTable();
            if (_conn.State == ConnectionState.Open)
            {
                try
                {
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(PrepareCommand(query, parameters));
                    dataAdapter.Fill(dataTable);
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
            return dataTable;
        }

        /// <summary>
        /// A failure also returns 0, so a caller cannot tell it apart from a statement that
        /// affected no rows without checking LastError.
        /// </summary>
        public int ExecuteNonQuery(string query, List<Parameter> parameters = null)
        {
            int result = 0;
            if (_conn.State == ConnectionState.Open)
            {
                try
                {
                    result = PrepareCommand(query, parameters).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
            return result;
        }

        public object ExecuteScalar(string query, List<Parameter> parameters = null)
        {
            object result = null;
            if (_conn.State == ConnectionState.Open)
            {
                try
                {
                    result = PrepareCommand(query, parameters).ExecuteScalar();
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// Set only by failures and kept until the next failure overwrites it.
        /// </summary>
        public string LastError { get; private set; }

        #endregion Public Methods
    }
}
