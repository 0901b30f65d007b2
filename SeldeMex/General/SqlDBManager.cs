/*
 * Runs parameterised SQL over a single SqlConnection held for the manager's lifetime. Each Execute
 * method acts only when the connection is already open. Otherwise it returns its empty default (an
 * empty table, 0 or null) without trying. Queries go through PrepareCommand, which binds the
 * Parameter list to a new command. Exceptions from opening or running are caught and their message
 * stored in LastError rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SeldeMex.General
{
    /// <summary>
    /// Wraps one SQL connection; callers open and close it explicitly and read LastError after a
    /// failed call. The settings, Zalvovia and Evolution DB managers differ only in where their
    /// connection string comes from.
    /// </summary>
    public class SqlDBManager
    {
        private readonly SqlConnection _conn;

        public SqlDBManager(string connectionString)
        {
            _conn = new SqlConnection(connectionString);
            // LastError starts empty and is assigned only on failure, never reset. After a later
            // success it can still hold an older message.
            LastError = "";
        }

        /// <summary>
        /// Protected and static so a subclass can call it inside its base(...) initializer, before
        /// the instance exists.
        /// </summary>
        protected static string BuildConnectionString(string server, string database, string user, string password)
        {
            // The builder quotes values containing separators such as ';', so such a password
            // still yields a valid connection string.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                PersistSecurityInfo = true,
                UserID = user,
                Password = password,
                InitialCatalog = database
            };
            return builder.ConnectionString;
        }

        private SqlCommand PrepareCommand(string query, List<Parameter> parameters)
        {
            SqlCommand command = _conn.CreateCommand();
            command.CommandText = query;
            // A null list means the query has no parameters.
            if (parameters != null)
            {
                foreach (Parameter parameter in parameters)
                {
                    SqlParameter param = command.CreateParameter();
                    param.ParameterName = parameter.Name;
                    // A C# null Value would leave the parameter unsupplied to SQL Server, so it is
                    // sent as DBNull to mean SQL NULL.
                    param.Value = parameter.Value ?? DBNull.Value;
                    param.SqlDbType = parameter.Type;
                    command.Parameters.Add(param);
                }
            }
            return command;
        }

        /// <summary>
        /// Returns true when the connection is already open; a failure's message is kept in LastError.
        /// </summary>
        public bool OpenConnection()
        {
            bool result = true;
            // Skips Open when already open, because SqlConnection.Open throws on an open
            // connection.
            if (_conn.State != ConnectionState.Open)
            {
                try
                {
                    _conn.Open();
                }
                catch (Exception ex)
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
        /// Returns an empty table when the connection is not open or the query fails.
        /// </summary>
        public DataTable ExecuteQueryDT(string query, List<Parameter> parameters = null)
        {
            DataTable dataTable = new DataTable();
            // With no open connection there is no attempt and no LastError entry; the caller just
            // sees an empty table.
            if (_conn.State == ConnectionState.Open)
            {
                try
                {
                    // Fill leaves an already open connection open, so the caller's CloseConnection
                    // still decides when it closes.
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

        public int ExecuteNonQuery(string query, List<Parameter> parameters = null)
        {
            // 0 also means no rows affected, so a failure and an update that matched nothing look
            // alike unless LastError is checked.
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
            // null covers a closed connection, a failed query and a query that returned no row.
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

        public string LastError { get; private set; }
    }
}
