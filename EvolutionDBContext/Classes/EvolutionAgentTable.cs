/*
 * Reads sales agents from the Evolution company and turns them into PastelUserModel objects,
 * either all at once through a SQL query on the agents table or one at a time through the SDK's
 * Agent object. Both public methods first check the SDK connection state held by the base
 * EvolutionTable. They record any failure as text on a ResponseStatus instead of throwing, and
 * attach that status to the result they return. The request counts as successful only when no
 * error text was written, so callers must check Response before trusting the data.
 */
using System;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;

namespace EvolutionDBContext.Classes
{
    /// <summary>
    /// Class to maintain Evolution Agent Table interface
    /// </summary>
    public class EvolutionAgentTable : EvolutionTable
    {
        #region Variables

        /// <summary>
        /// The same message is used for a null table and for a table with no rows, so callers
        /// cannot tell these two cases apart.
        /// </summary>
        private const string NO_AGENTS_ERROR = "No Agents found.";

        #endregion

        #region Constructor

        public EvolutionAgentTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting,
            connectSDK)
        {
        }

        public EvolutionAgentTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager)
            : base(pastelEvoSetting, evolutionDBManager)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps an SDK Agent to the user model. Blocked is the inverse of IsActive, so an active
        /// agent comes back unblocked.
        /// </summary>
        private PastelUserModel GetInstance(Agent evolutionAgent)
        {
            return new PastelUserModel
            {
                ID = evolutionAgent.ID,
                Description = evolutionAgent.DisplayName,
                Blocked = !evolutionAgent.IsActive
            };
        }

        /// <summary>
        /// Row version of GetInstance. It reads the three columns selected in GetAllAgents, so
        /// these names must stay in step with that query.
        /// </summary>
        private PastelUserModel GetInstanceFromDataRow(DataRow dataRow)
        {
            return new PastelUserModel
            {
                ID = TryParseHelper.TryParseInt(dataRow["idAgents"]),
                Description = TryParseHelper.TryParseString(dataRow["cDisplayName"]),
                Blocked = !TryParseHelper.TryParseBool(dataRow["bAgentActive"])
            };
        }

        /// <summary>
        /// Get all the Agent record from the Evolution
        /// </summary>
        /// <returns>Agent model list</returns>
        public PastelUserModels GetAllAgents()
        {
            var pastelUserModels = new PastelUserModels();
            var responseStatus = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    PastelUserModel pastelUserModel;
                    string query =
                        "SELECT idAgents, cDisplayName, bAgentActive FROM _rtblAgents ORDER BY idAgents";
                    // Rows come back ordered by idAgents, and the loop below keeps that order in
                    // the list.
                    DataTable agentDataTable = GetRows(query, null, out var returnResponseStatus);
                    if (agentDataTable != null)
                    {
                        // An empty agent table is reported as an error, not as a successful empty
                        // list.
                        if (agentDataTable.Rows.Count > 0)
                        {
                            foreach (DataRow agentDataRow in agentDataTable.Rows)
                            {
                                pastelUserModel = GetInstanceFromDataRow(agentDataRow);
                                pastelUserModels.PastelUserModelList.Add(pastelUserModel);
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = NO_AGENTS_ERROR;
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = NO_AGENTS_ERROR;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the query or the row mapping end here. Any rows mapped
                    // before the exception stay in the list while the status carries the message.
                    responseStatus.ResponseError = "Error loading Evolution Agents: " + ex.Message;
                }
            }
            else
            {
                // Without an SDK connection no query runs. The base class's connection error text
                // is appended to the shared prefix.
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success depends only on whether one of the branches above wrote error text.
            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            pastelUserModels.Response = responseStatus;
            return pastelUserModels;
        }
        

        /// <summary>
        /// Get the Agent record by ID
        /// </summary>
        /// <param name="id">Integer Agent ID</param>
        /// <returns>Agent model</returns>
        public PastelUserModel GetAgentByID(int id)
        {
            PastelUserModel agentModel = new PastelUserModel();
            ResponseStatus responseStatus = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    // Any exception from loading the agent through the SDK is caught below.
                    // agentModel then stays the empty model created above, with only the error
                    // status set.
                    Agent evolutionAgent = new Agent(id);
                    agentModel = GetInstance(evolutionAgent);
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Evolution Agent: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            agentModel.Response = responseStatus;
            return agentModel;
        }

        #endregion
    }
}
