/*
 * Base for the Xero table classes: it holds the settings and a database manager. Each query helper
 * opens the connection, runs its statement, and closes the connection again unless
 * KeepConnectionOpen is set.
 */
using SeldeMex.General;
using ObveTia.Classes;
using System.Data;
using System.Collections.Generic;

namespace XeroDBContext.Classes
{
    public class XeroTable
    {
        #region --  Constructors / Destructor --

        public XeroTable(XeroSetting xeroSetting)
        {
            XeroSetting = xeroSetting;
            XeroDBManager = new XeroDBManager(xeroSetting);
        }

        /// <summary>
        /// Lets several tables share one manager and so one connection.
        /// </summary>
        public XeroTable(XeroSetting xeroSetting, XeroDBManager xeroDBManager)
        {
            XeroSetting = xeroSetting;
            XeroDBManager = xeroDBManager;
        }

        #endregion

        #region --  Protected Methods --
        protected string OpenConnection()
        {
            // An empty string means the connection opened; otherwise it holds the manager's last
            // error or a missing-manager message.
            string error = "";
            if (XeroDBManager != null)
            {
                if (!XeroDBManager.OpenConnection())
                {
                    error = XeroDBManager.LastError;
                }
            }
            else
            {
                error = "Xero Database Manager instance not set.";
            }
            return error;
        }
        protected DataTable GetRows(string query, List<Parameter> parameters, 
            out ResponseStatus response)
        {
            DataTable dataTable = new DataTable();
            response = new ResponseStatus();

            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                dataTable = XeroDBManager.ExecuteQueryDT(query, parameters);
                // A query that runs but returns no rows does not count as a success here:
                // RequestSuccessful is not set and the error reads 'No rows returned.'
                if (dataTable.Rows.Count > 0)
                {
                    response.RequestSuccessful = true;
                }
                else
                {
                    response.ResponseError = "No rows returned.";
                }
                if (!KeepConnectionOpen)
                {
                    CloseConnection();
                }
            }
            else
            {
                response.ResponseError = errorMessage;
            }

            // If the connection fails, the empty table created above is returned.
            return dataTable;
        }

        protected int GetRowsIntScalar(string query, List<Parameter> parameters)
        {
            // Returns 0 when the connection fails, the same as a real zero result.
            int retValue = 0;
            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                retValue = TryParseHelper.TryParseInt(XeroDBManager.ExecuteScalar(query, parameters));

                if (!KeepConnectionOpen)
                {
                    CloseConnection();
                }
            }

            return retValue;
        }

        protected ResponseStatus ModifyRows(string query, List<Parameter> parameters)
        {
            ResponseStatus response = new ResponseStatus();

            string errorMessage = OpenConnection();
            if (errorMessage.Length == 0)
            {
                // Success needs at least one affected row; a statement that changes nothing
                // reports 'No rows affected.'
                if (XeroDBManager.ExecuteNonQuery(query, parameters) > 0)
                {
                    response.RequestSuccessful = true;
                }
                else
                {
                    response.ResponseError = "No rows affected.";
                }

                if (!KeepConnectionOpen)
                {
                    CloseConnection();
                }
            }
            else
            {
                response.ResponseError = errorMessage;
            }
            return response;
        }
        #endregion

        #region -- Public Methods --

        public void CloseConnection()
        {
            if (XeroDBManager != null)
            {
                XeroDBManager.CloseConnection();
            }
        }

        public XeroSetting XeroSetting { get; private set; }

        protected XeroDBManager XeroDBManager { get; private set; }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// When true, the query helpers leave the connection open and the caller must call
        /// CloseConnection.
        /// </summary>
        public bool KeepConnectionOpen { get; set; }

        #endregion
    }
}
