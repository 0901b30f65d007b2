/*
 * Lists customer categories from Evolution's CliClass table, filtered by branch, and looks up a
 * single category by ID through the SDK's CustomerGroup object. Both return CustomerCategoryModel
 * objects whose Code is the numeric ID as text. A built-in "No category" entry with code "0" is
 * placed first in the list and is returned directly for ID 0, so that ID never reaches the SDK.
 * The private query helper throws when the query fails. Both public methods turn any exception, or
 * a missing SDK connection, into error text on the ResponseStatus attached to their result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;

namespace EvolutionDBContext.Classes
{
    /// <summary>
    /// Class to maintain Evolution Cli Class Table interface
    /// </summary>
    public class EvolutionCustomerCategoryTable : EvolutionTable
    {
        #region Constructors

        public EvolutionCustomerCategoryTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(
            pastelEvoSetting, connectSDK)
        {
        }

        public EvolutionCustomerCategoryTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager)
            : base(pastelEvoSetting, evolutionDBManager)
        {
        }

        #endregion

        #region Methods

        private DataTable GetCustomerCategoryList()
        {
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT IdCliClass, Description FROM CliClass WHERE";
            // Example: with EvoBranchID 5, categories with no branch, branch 0 or branch 5 are
            // returned. With EvoBranchID 0, only those with no branch or branch 0 are returned.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " (CliClass_iBranchID IS NULL OR CliClass_iBranchID = @branchIDOne OR CliClass_iBranchID = @branchIDTwo) ORDER BY IdCliClass";
            }
            else
            {
                query += " (CliClass_iBranchID IS NULL OR CliClass_iBranchID = @branchIDOne) ORDER BY IdCliClass";
            }

            // branchIDOne is fixed at 0 whatever branch is configured, so branch-0 categories are
            // always included.
            var parameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(parameter);
            if (EvolutionSettings.EvoBranchID != 0)
            {
                parameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);
            }

            // A failed connection or query, which leaves the table without columns, is raised as an
            // exception so the caller records it in its status. An empty result is no failure.
            DataTable dataTable = GetRows(query, parameters, out var responseStatus);

            if (!responseStatus.RequestSuccessful && dataTable.Columns.Count == 0)
            {
                throw new Exception(responseStatus.ResponseError);
            }

            // Only the table goes back to the caller. When the table has columns it is returned as
            // data, and the status from GetRows is not passed on.
            return dataTable;
        }

        /// <summary>
        /// Maps an SDK CustomerGroup to the model, turning its integer ID into the string Code.
        /// </summary>
        private CustomerCategoryModel GetInstance(CustomerGroup evolutionCustomerGroup)
        {
            return new CustomerCategoryModel
            {
                Code = evolutionCustomerGroup.ID.ToString(),
                Description = evolutionCustomerGroup.Description
            };
        }

        /// <summary>
        /// Row mapping for the query above. The query selects IdCliClass while this reads
        /// idCliClass; DataRow's column lookup ignores case when no exact match exists, so the two
        /// names match.
        /// </summary>
        private CustomerCategoryModel GetInstanceFromDataRow(DataRow dataRow)
        {
            return new CustomerCategoryModel
            {
                Code = TryParseHelper.TryParseInt(dataRow["idCliClass"])
                    .ToString(),
                Description = TryParseHelper.TryParseString(dataRow["Description"])
            };
        }

        /// <summary>
        /// Entry for customers with no category. Its code "0" matches the ID that
        /// GetCustomerCategoryByID answers without a lookup.
        /// </summary>
        private CustomerCategoryModel GetDefaultNoCategory()
        {
            return new CustomerCategoryModel
            {
                Code = "0",
                Description = "No category"
            };
        }

        /// <summary>
        /// Get all the customer category records from the Evolution
        /// </summary>
        /// <returns>Customer Category model list</returns>
        public CustomerCategoryModels GetAllCustomerCategories()
        {
            var customerCategoryModels = new CustomerCategoryModels();
            var responseStatus = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                // The default entry is added before the query runs. It therefore always comes
                // first and stays in the list even when loading fails.
                customerCategoryModels.CustomerCategoryModelList.Add(GetDefaultNoCategory());
                try
                {
                    CustomerCategoryModel customerCategoryModel;
                    DataTable dataTable = GetCustomerCategoryList();
                    // Unlike the agent list, no rows is not an error here. The result is just the
                    // default entry with a successful status.
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            customerCategoryModel = GetInstanceFromDataRow(dataRow);
                            customerCategoryModels.CustomerCategoryModelList.Add(customerCategoryModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is appended to any existing error text rather than replacing it.
                    // The exceptions caught here include the one GetCustomerCategoryList throws
                    // for a failed query.
                    responseStatus.ResponseError += "Error loading customer categories: " + ex.Message;
                }
            }
            else
            {
                // No default entry is added without a connection, so the returned list is empty.
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerCategoryModels.Response = responseStatus;
            return customerCategoryModels;
        }

        /// <summary>
        /// Get the Customer category record by ID from Evolution
        /// </summary>
        /// <param name="categoryID">Integer category id</param>
        /// <returns>Customer Category model</returns>
        public CustomerCategoryModel GetCustomerCategoryByID(int categoryID)
        {
            CustomerCategoryModel customerCategoryModel = new CustomerCategoryModel();
            ResponseStatus responseStatus = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    // ID 0 is answered locally with the default entry and is never passed to
                    // CustomerGroup.
                    if ( categoryID != 0)
                    {
                        CustomerGroup evolutionCustomerGroup = new CustomerGroup(categoryID);
                        customerCategoryModel = GetInstance(evolutionCustomerGroup);
                    }
                    else
                    {
                        customerCategoryModel = GetDefaultNoCategory();
                    }
                }
                catch (Exception ex)
                {
                    // On failure the model stays the empty instance created above and carries only
                    // the error status.
                    responseStatus.ResponseError = "Error loading customer category: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            customerCategoryModel.Response = responseStatus;
            return customerCategoryModel;
        }


        #endregion
    }
}
