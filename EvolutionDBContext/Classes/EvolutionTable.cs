/*
 * Base class for table classes that read an Evolution database by two routes: the SDK's static
 * DatabaseContext, set up by ConnectEvolutionSDK, and an EvolutionDBManager that runs SQL text
 * with parameters. A constructor either sets up the SDK or marks it connected without touching it,
 * and subclasses check EvolutionSDKConnected before doing any work. GetRows, GetRowsIntScalar and
 * ModifyRows each open the manager's connection, run one command and close it again unless
 * KeepConnectionOpen is true. Connection problems come back as strings rather than exceptions:
 * OpenConnection returns the message, and the helpers copy it into a ResponseStatus.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionTable
    {
        /// <summary>
        /// Subclasses put this prefix in front of EvolutionSDKConnectionError when
        /// EvolutionSDKConnected is false.
        /// </summary>
        protected const string EVOLUTION_SDK_CONNECTION_ERROR = "Evolution SDK could not be initialized: ";
        /// <summary>
        /// Used when UseDefaultEvoCommon is set; that common database is then reached with the
        /// company server's name, user and password.
        /// </summary>
        private const string EVOLUTION_DEFAULT_COMMON_DB_NAME = "EvolutionCommon";
        private const string EVOLUTION_SERIAL = "YOUR_EVOLUTION_SERIAL";
        private const string EVOLUTION_AUTH_KEY = "YOUR_EVOLUTION_AUTH_KEY";

        /// <summary>
        /// With connectSDK false the SDK is not set up, yet EvolutionSDKConnected is set to true,
        /// so subclass methods go ahead. The manager is built from the settings either way.
        /// </summary>
        public EvolutionTable(PastelEvoSetting pastelEvoSetting, bool connectSDK)
        {
            EvolutionSettings = pastelEvoSetting;

            if (connectSDK)
            {
                EvolutionSDKConnected = ConnectEvolutionSDK();
            }
            else
            {
                EvolutionSDKConnected = true;
            }
            EvolutionDBManager = new EvolutionDBManager(EvolutionSettings);
        }

        /// <summary>
        /// Takes an existing manager so that several table objects can share one connection. The
        /// SDK is not set up here and EvolutionSDKConnected is set to true.
        /// </summary>
        public EvolutionTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager)
        {
            EvolutionSettings = pastelEvoSetting;
            EvolutionSDKConnected = true;
            EvolutionDBManager = evolutionDBManager;
        }

        /// <summary>
        /// The steps run in order: common database, licence, company database, then branch context.
        /// An exception at any step ends the sequence, stores its message in
        /// EvolutionSDKConnectionError and returns false. Nothing here undoes the steps that
        /// already ran.
        /// </summary>
        protected bool ConnectEvolutionSDK()
        {
            bool returnVal = false;
            try
            {
                if (EvolutionSettings.UseDefaultEvoCommon)
                {
                    DatabaseContext.CreateCommonDBConnection(EvolutionSettings.ServerName, EVOLUTION_DEFAULT_COMMON_DB_NAME, EvolutionSettings.ServerUser, EvolutionSettings.ServerPass, false);
                }
                else
                {
                    DatabaseContext.CreateCommonDBConnection(EvolutionSettings.CommonServerName, EvolutionSettings.CommonDBName, EvolutionSettings.CommonServerUser, EvolutionSettings.CommonServerPass, false);
                }

                DatabaseContext.SetLicense(EVOLUTION_SERIAL, EVOLUTION_AUTH_KEY);

                DatabaseContext.CreateConnection(EvolutionSettings.ServerName, EvolutionSettings.EvolutionDBName, EvolutionSettings.ServerUser, EvolutionSettings.ServerPass, false);
                // Subclasses treat branch ID 0 as meaning no branch.
                DatabaseContext.SetBranchContext(EvolutionSettings.EvoBranchID);

                returnVal = true;
            }
            catch (Exception ex)
            {
                EvolutionSDKConnectionError = ex.Message;
            }
            return returnVal;
        }

        /// <summary>
        /// Returns an empty string on success. Otherwise it returns the manager's LastError, or a
        /// fixed message when no manager is set. Callers test Length == 0.
        /// </summary>
        protected string OpenConnection()
        {
            string returnVal = "";
            if (EvolutionDBManager != null)
            {
                if (EvolutionDBManager.OpenConnection() == false)
                {
                    returnVal = EvolutionDBManager.LastError;
                }
            }
            else
            {
                returnVal = "Evolution Database Manager instance not set.";
            }
            return returnVal;
        }

        /// <summary>
        /// A query that runs but finds no rows still returns the empty table, with "No rows
        /// returned." and RequestSuccessful not set to true. When the connection fails, the new
        /// empty DataTable is returned.
        /// </summary>
        protected DataTable GetRows(string query, List<Parameter> parameters, out ResponseStatus response)
        {
            DataTable rows = new DataTable();
            response = new ResponseStatus();
            string conError = OpenConnection();
            if (conError.Length == 0)
            {
                rows = EvolutionDBManager.ExecuteQueryDT(query, parameters);
                if (rows.Rows.Count > 0)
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
                response.ResponseError = conError;
            }
            return rows;
        }

        /// <summary>
        /// Returns 0 when the connection cannot be opened and reports no error, so a caller sees
        /// the same value as a real scalar of 0.
        /// </summary>
        protected int GetRowsIntScalar(string query, List<Parameter> parameters)
        {
            int returnVal = 0;
            string conError = OpenConnection();
            if (conError.Length == 0)
            {
                returnVal = TryParseHelper.TryParseInt(EvolutionDBManager.ExecuteScalar(query, parameters));
                if (!KeepConnectionOpen)
                {
                    CloseConnection();
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Success means at least one row was affected. An UPDATE that matches nothing reports "No
        /// rows affected."
        /// </summary>
        protected ResponseStatus ModifyRows(string query, List<Parameter> parameters)
        {
            ResponseStatus response = new ResponseStatus();
            string conError = OpenConnection();
            if (conError.Length == 0)
            {
                if (EvolutionDBManager.ExecuteNonQuery(query, parameters) > 0)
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
                response.ResponseError = conError;
            }
            return response;
        }

        public bool EvolutionSDKConnected { get; set; }
        public string EvolutionSDKConnectionError { get; set; }
        public PastelEvoSetting EvolutionSettings { get; private set; }
        protected EvolutionDBManager EvolutionDBManager { get; private set; }
        /// <summary>
        /// Does nothing when no manager is set. Call it after work done with KeepConnectionOpen
        /// true.
        /// </summary>
        public void CloseConnection()
        {
            if (EvolutionDBManager != null)
            {
                EvolutionDBManager.CloseConnection();
            }
        }
        /// <summary>
        /// When true, the helpers leave the manager's connection open between calls, and the caller
        /// must close it with CloseConnection.
        /// </summary>
        public bool KeepConnectionOpen { get; set; }
    }
}
