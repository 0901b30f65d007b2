/*
 * Reads price list names from _etblPriceListName and maps each row to a PriceListNameModel. It
 * returns either all names visible to the configured branch or a single name by ID. Private
 * helpers build parameterised queries and run them through the inherited GetRows, discarding its
 * status. The public methods check EvolutionSDKConnected, convert the rows and report failures
 * through ResponseStatus instead of throwing. RequestSuccessful is set from whether any error text
 * was recorded.
 */
using ObveTia.Classes;
using SeldeMex.General;
using System;
using System.Data;
using System.Collections.Generic;

namespace EvolutionDBContext.Classes
{
    public class EvolutionPriceListNameTable : EvolutionTable
    {
        #region Constants

        /// <summary>
        /// Shared by the null-table and zero-row cases of GetAllPriceListNames.
        /// </summary>
        private const string NO_PRICE_LIST_NAMES_ERROR = "No Price List Names found.";

        #endregion
                
        #region Constructors

        public EvolutionPriceListNameTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        { 
            
        }

        /// <summary>
        /// Takes an existing EvolutionDBManager for the base instead of the SDK flag; nothing else
        /// differs from the other constructor.
        /// </summary>
        public EvolutionPriceListNameTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager)
        {
             
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns every name with no branch or branch 0, plus names for EvoBranchID when it is
        /// non-zero, sorted by cName. The WHERE keyword is already in the base string, so both
        /// appended conditions must begin with a space.
        /// </summary>
        private DataTable GetPriceListNameData()
        {
            List<Parameter> paramList = new List<Parameter>();
            string priceListNamesQuery = "SELECT IDPriceListName, cName, cDescription, bDefault FROM _etblPriceListName WHERE";

            if (EvolutionSettings.EvoBranchID != 0)
            {
                priceListNamesQuery += " (_etblPriceListName_iBranchID IS NULL OR _etblPriceListName_iBranchID = @branchIDOne OR _etblPriceListName_iBranchID = @branchIDTwo) ORDER BY cName";
            }
            else
            {
                priceListNamesQuery += " (_etblPriceListName_iBranchID IS NULL OR _etblPriceListName_iBranchID = @branchIDOne) ORDER BY cName";
            }

            Parameter branchIDOneParam = new Parameter("branchIDOne", 0, System.Data.SqlDbType.Int);
            paramList.Add(branchIDOneParam);

            // branchIDTwo is bound only when the query above references it, so the two EvoBranchID
            // checks must agree.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                Parameter branchIDTwoParam = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, System.Data.SqlDbType.Int);
                paramList.Add(branchIDTwoParam);
            }

            ResponseStatus rs;
            return GetRows(priceListNamesQuery, paramList, out rs);
        }

        /// <summary>
        /// Looks up one row by IDPriceListName with no branch filter, so a name outside the
        /// configured branch can still be read by its ID.
        /// </summary>
        private DataTable GetPriceListNameRecord(int id)
        {
            List<Parameter> paramList = new List<Parameter>();
            string priceListNamesQuery = "SELECT IDPriceListName, cName, cDescription, bDefault FROM _etblPriceListName WHERE IDPriceListName = @id";

            Parameter idParam = new Parameter("id", id, System.Data.SqlDbType.Int);
            paramList.Add(idParam);
            
            ResponseStatus rs;
            return GetRows(priceListNamesQuery, paramList, out rs);
        }

        /// <summary>
        /// Both query helpers select the same four columns, so this mapper serves both; the column
        /// names here must match that list.
        /// </summary>
        private PriceListNameModel GetInstanceFromDataRow(System.Data.DataRow dataRow)
        {
            PriceListNameModel record = new PriceListNameModel()
            {
                ID = SeldeMex.General.TryParseHelper.TryParseInt(dataRow["IDPriceListName"]),
                Name = SeldeMex.General.TryParseHelper.TryParseString(dataRow["cName"]),
                Description = SeldeMex.General.TryParseHelper.TryParseString(dataRow["cDescription"]),
                Default = SeldeMex.General.TryParseHelper.TryParseBool(dataRow["bDefault"])
            };

            return record;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lists names in cName order. A null or empty result gives NO_PRICE_LIST_NAMES_ERROR with
        /// an empty list.
        /// </summary>
        public PriceListNameModels GetAllPriceListNames()
        {
            PriceListNameModels records = new PriceListNameModels();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    PriceListNameModel record;
                        
                    DataTable dataTable = GetPriceListNameData();

                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow row in dataTable.Rows)
                            {
                                record = GetInstanceFromDataRow(row);
                                records.PriceListNameModelList.Add(record);
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = NO_PRICE_LIST_NAMES_ERROR;
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = NO_PRICE_LIST_NAMES_ERROR;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError += "Error loading Price List Names: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            records.Response = responseStatus;
            return records;
        }

        /// <summary>
        /// Succeeds only when exactly one row matches. Zero rows, a null table and more than one
        /// row all report the ID as not found, and the returned model is then the empty one created
        /// first. For example, an ID of 7 with no row gives the error "Price List Name with ID '7'
        /// not found."
        /// </summary>
        public PriceListNameModel GetPriceListNameByID(int id)
        {
            PriceListNameModel record = new PriceListNameModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    DataTable dataTable = GetPriceListNameRecord(id);

                    if (dataTable != null)
                    {
                        if(dataTable.Rows.Count == 1)
                        {
                            record = GetInstanceFromDataRow(dataTable.Rows[0]);
                        }
                        else
                        {
                            responseStatus.ResponseError = "Price List Name with ID '" + id.ToString() + "' not found.";
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = "Price List Name with ID '" + id.ToString() + "' not found.";
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Price List Name: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // RequestSuccessful depends only on the error text being empty, so every failure path
            // above must set ResponseError.
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            record.Response = responseStatus;
            return record;
        }

        #endregion
    }
}
