/*
 * Reads tax rates from the TaxRate table through the base GetRows and turns each row into a
 * TaxRateModel. Both public methods first check EvolutionSDKConnected, then catch any exception.
 * They report problems in a ResponseStatus attached to the returned model instead of throwing, and
 * RequestSuccessful is set from whether ResponseError is empty. The list is limited by branch:
 * rates with no branch, rates on branch 0 and, when EvoBranchID is not 0, rates on that branch.
 */
using SeldeMex.General;
using ObveTia.Classes;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionTaxRateTable : EvolutionTable
    {
        private const string NO_TAX_RATES_ERROR = "No Tax Rates found.";

        /// <summary>
        /// Passes connectSDK to the base; false skips SDK setup.
        /// </summary>
        public EvolutionTaxRateTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        {
        }

        /// <summary>
        /// Shares the caller's manager, so the caller decides when its connection is open and
        /// closed.
        /// </summary>
        public EvolutionTaxRateTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager)
        {
        }

        /// <summary>
        /// Example: with EvoBranchID 3 the WHERE clause becomes (NULL OR = 0 OR = 3), with
        /// branchIDOne = 0 and branchIDTwo = 3. With EvoBranchID 0 only the first two tests and one
        /// parameter are used. At most 99 rows come back, ordered by idTaxRate.
        /// </summary>
        private DataTable GetTaxRateList()
        {
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT TOP 99 idTaxRate, Code, Description, TaxRate As Rate FROM TaxRate WHERE";
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " (TaxRate_iBranchID IS NULL OR TaxRate_iBranchID = @branchIDOne OR TaxRate_iBranchID = @branchIDTwo) ORDER BY idTaxRate";
            }
            else
            {
                query += " (TaxRate_iBranchID IS NULL OR TaxRate_iBranchID = @branchIDOne) ORDER BY idTaxRate";
            }
            Parameter param = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(param);
            // This test must match the one above, so that branchIDTwo is added only when the query
            // text refers to it.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                param = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(param);
            }
            // The ResponseStatus from GetRows is not passed on, so callers judge the result from
            // the row count alone.
            return GetRows(query, parameters, out ResponseStatus response);
        }

        /// <summary>
        /// Looks up a single rate by idTaxRate with no branch filter, so a rate from another branch
        /// is still found.
        /// </summary>
        private DataTable GetTaxRateRecord(int id)
        {
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT idTaxRate, Code, Description, TaxRate As Rate FROM TaxRate WHERE idTaxRate = @id";
            Parameter param = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(param);
            return GetRows(query, parameters, out ResponseStatus response);
        }

        /// <summary>
        /// Reads the column names used in both queries. "Rate" is the alias for the TaxRate column.
        /// </summary>
        private TaxRateModel GetInstanceFromDataRow(DataRow dataRow)
        {
            TaxRateModel taxRateModel = new TaxRateModel()
            {
                TaxRateNumber = TryParseHelper.TryParseInt(dataRow["idTaxRate"]),
                EvoTaxCode = TryParseHelper.TryParseString(dataRow["Code"]),
                TaxRateDescription = TryParseHelper.TryParseString(dataRow["Description"]),
                TaxRatePercentage = TryParseHelper.TryParseDouble(dataRow["Rate"])
            };
            return taxRateModel;
        }

        /// <summary>
        /// Example: when no rows come back, the model holds an empty TaxRateList and
        /// RequestSuccessful is false with "No Tax Rates found.". Rows mapped before an exception
        /// stay in the list.
        /// </summary>
        public TaxRateModels GetAllTaxRates()
        {
            TaxRateModels taxRateModels = new TaxRateModels();
            ResponseStatus response = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    TaxRateModel taxRateModel;
                    DataTable dataTable = GetTaxRateList();
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                taxRateModel = GetInstanceFromDataRow(dataRow);
                                taxRateModels.TaxRateList.Add(taxRateModel);
                            }
                        }
                        else
                        {
                            response.ResponseError = NO_TAX_RATES_ERROR;
                        }
                    }
                    else
                    {
                        response.ResponseError = NO_TAX_RATES_ERROR;
                    }
                }
                catch (Exception ex)
                {
                    // Uses += so the exception text is added after any message already stored in
                    // ResponseError.
                    response.ResponseError += "Error loading Tax Rates: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            taxRateModels.Response = response;
            return taxRateModels;
        }

        /// <summary>
        /// Requires exactly one row. For id 7, zero rows gives "Tax Rate with ID '7' not found."
        /// Whenever an error is set, the returned model is a fresh TaxRateModel with only Response
        /// filled in.
        /// </summary>
        public TaxRateModel GetTaxRateByID(int id)
        {
            TaxRateModel taxRateModel = new TaxRateModel();
            ResponseStatus response = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    DataTable dataTable = GetTaxRateRecord(id);
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count == 1)
                        {
                            taxRateModel = GetInstanceFromDataRow(dataTable.Rows[0]);
                        }
                        else
                        {
                            response.ResponseError = "Tax Rate with ID '" + id.ToString() + "' not found.";
                        }
                    }
                    else
                    {
                        response.ResponseError = "Tax Rate with ID '" + id.ToString() + "' not found.";
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading Tax Rate: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            taxRateModel.Response = response;
            return taxRateModel;
        }
    }
}
