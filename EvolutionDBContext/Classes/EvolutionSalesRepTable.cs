/*
 * Reads and writes Evolution sales representatives as SalesManModel records with a commission
 * method, five targets, five commission values and an on-hold flag. Lists and single lookups are
 * read with SQL. Saving goes through the SDK SalesRepresentative object for Description and
 * OnHold, and then an SQL UPDATE writes the method, targets and commissions by the saved record's
 * ID. SaveSalesRep validates first. A new record must carry no code in the model, and its code
 * must not be found by GetSalesRepByCode. An existing record must carry a code and must load
 * through the SDK. Public results carry a ResponseStatus that succeeds only when no error text was
 * set.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionSalesRepTable : EvolutionTable
    {
        private const string NO_SALES_REPS_ERROR = "No Sales Representatives found.";

        public EvolutionSalesRepTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK) { }

        public EvolutionSalesRepTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager) { }

        #region db methods
        /// <summary>
        /// Lists reps with no branch or branch 0, plus the configured branch's reps when
        /// EvoBranchID is non-zero, ordered by code. branchIDTwo is bound only when the SQL uses
        /// it.
        /// </summary>
        private DataTable GetSalesRepList()
        {
            List<Parameter> aParameterList = new List<Parameter>();
            string SQLCommand = "SELECT Code, Name, Method, Target1, Target2, Target3, Target4, Target5, Commission1, Commission2, Commission3, Commission4, Commission5, Rep_On_Hold FROM SalesRep WHERE";
            if (EvolutionSettings.EvoBranchID != 0)
                SQLCommand += " (SalesRep_iBranchID IS NULL OR SalesRep_iBranchID = @branchIDOne OR SalesRep_iBranchID = @branchIDTwo) ORDER BY Code";
            else
                SQLCommand += " (SalesRep_iBranchID IS NULL OR SalesRep_iBranchID = @branchIDOne) ORDER BY Code";

            Parameter aParameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            aParameterList.Add(aParameter);
            if (EvolutionSettings.EvoBranchID != 0)
            {
                aParameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                aParameterList.Add(aParameter);
            }

            ResponseStatus aResponseStatus;
            return GetRows(SQLCommand, aParameterList, out aResponseStatus);
        }

        /// <summary>
        /// Looks up by exact code with no branch filter, so a rep outside the configured branch is
        /// still found.
        /// </summary>
        private DataTable GetSalesRepRecord(string code)
        {
            List<Parameter> aParameterList = new List<Parameter>();
            string SQLCommand = "SELECT Code, Name, Method, Target1, Target2, Target3, Target4, Target5, Commission1, Commission2, Commission3, Commission4, Commission5, Rep_On_Hold FROM SalesRep WHERE Code = @code";

            Parameter aParameter = new Parameter("code", code, SqlDbType.VarChar);
            aParameterList.Add(aParameter);

            ResponseStatus aResponseStatus;
            return GetRows(SQLCommand, aParameterList, out aResponseStatus);
        }
        #endregion

        #region non-sdk methods
        /// <summary>
        /// Turns one SalesRep row into a model. Both queries select the same columns, so rows from
        /// either can be passed in.
        /// </summary>
        private SalesManModel GetInstanceFromDataRow(DataRow dataRow)
        {
            SalesManModel salesManModel = new SalesManModel
            {
                Code = TryParseHelper.TryParseString(dataRow["Code"]),
                Description = TryParseHelper.TryParseString(dataRow["Name"]),
                TargetAmount = new List<double>(),
                TargetPercentage = new List<double>()
            };

            // Method 1 means target commission amounts, and every other value maps to percentage.
            // A rep read with any method other than 1 is therefore written back as 2 when saved.
            int methodOne = 1;
            int salesRepMethod = TryParseHelper.TryParseInt(dataRow["Method"]);
            if (salesRepMethod == methodOne)
                salesManModel.CommissionMethod = EnumSalesRepCommissionMethod.TargetCommissionAmounts;
            else
                salesManModel.CommissionMethod = EnumSalesRepCommissionMethod.TargetCommissionPercentage;

            // Always fills exactly five entries in each list, with index 0 holding Target1 and
            // Commission1.
            for (int i = 1; i <= 5; i++)
            {
                salesManModel.TargetAmount.Add(TryParseHelper.TryParseDouble(dataRow["Target" + i.ToString()]));
                salesManModel.TargetPercentage.Add(TryParseHelper.TryParseDouble(dataRow["Commission" + i.ToString()]));
            }

            string repOnHold = TryParseHelper.TryParseString(dataRow["Rep_On_Hold"]);
            // Only the exact text Y counts as on hold. Any other value, including a lower-case y,
            // leaves the rep unblocked.
            salesManModel.Blocked = (repOnHold == "Y");

            return salesManModel;
        }

        /// <summary>
        /// Validate that salesManModel is not populated as salesManModel should have no code and code must not exist on database
        /// </summary>
        private string ValidateNewSalesManModel(SalesManModel salesManModel, string code)
        {
            string validationError = "";
            if (salesManModel.Code.Length > 0)
                validationError = "New Sales Representative model must not contain a code.";

            // The existence test relies on GetSalesRepByCode succeeding, and that requires exactly
            // one row with this code.
            if ((validationError.Length == 0) && (GetSalesRepByCode(code).Response.RequestSuccessful == true))
                validationError = "Sales Representative with code '" + code + "' already exists.";

            return validationError;
        }

        /// <summary>
        /// Writes the fields that the SDK save does not set, keyed by idSalesRep. Lists shorter
        /// than five are padded with 0, and entries past the fifth are ignored. Example:
        /// TargetAmount [1000, 2500] and TargetPercentage [2, 3, 4] write target1 to target5 as
        /// 1000, 2500, 0, 0, 0 and commission1 to commission5 as 2, 3, 4, 0, 0.
        /// </summary>
        private void SaveNonSDKFieldValues(int id, SalesManModel salesManModel)
        {
            string SQLCommand = "UPDATE SalesRep SET Method = @method, Target1 = @target1, Target2 = @target2, Target3 = @target3, Target4 = @target4, Target5 = @target5, Commission1 = @commission1, Commission2 = @commission2, Commission3 = @commission3, Commission4 = @commission4, Commission5 = @commission5 WHERE idSalesRep = @id";
            List<Parameter> aParameterList = new List<Parameter>();

            Parameter aParameter;

            // Method is stored as 1 for amounts and 2 for percentage, which matches how
            // GetInstanceFromDataRow reads it back.
            if (salesManModel.CommissionMethod == EnumSalesRepCommissionMethod.TargetCommissionAmounts)
                aParameter = new Parameter("@method", 1, SqlDbType.Int);
            else
                aParameter = new Parameter("@method", 2, SqlDbType.Int);
            aParameterList.Add(aParameter);

            for (int i = 0; i < 5; i++)
            {
                if (i < salesManModel.TargetAmount.Count)
                    aParameter = new Parameter("@target" + (i + 1).ToString(), salesManModel.TargetAmount[i], SqlDbType.Float);
                else
                    aParameter = new Parameter("@target" + (i + 1).ToString(), 0, SqlDbType.Float);
                aParameterList.Add(aParameter);

                if (i < salesManModel.TargetPercentage.Count)
                    aParameter = new Parameter("@commission" + (i + 1).ToString(), salesManModel.TargetPercentage[i], SqlDbType.Float);
                else
                    aParameter = new Parameter("@commission" + (i + 1).ToString(), 0, SqlDbType.Float);
                aParameterList.Add(aParameter);
            }

            aParameter = new Parameter("@id", id, SqlDbType.Int);
            aParameterList.Add(aParameter);

            ModifyRows(SQLCommand, aParameterList);
        }
        #endregion

        /// <summary>
        /// Get List Of Sales Representatives
        /// </summary>
        public SalesManModels GetAllSalesReps()
        {
            SalesManModels SalesManModels = new SalesManModels();
            ResponseStatus aResponseStatus = new ResponseStatus();

            // The list itself is read with SQL, but it is still refused without an SDK connection.
            if (EvolutionSDKConnected == true)
            {
                try
                {
                    SalesManModel salesManModel;

                    DataTable dataTable = GetSalesRepList();
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                salesManModel = GetInstanceFromDataRow(dataRow);
                                SalesManModels.SalesManModelList.Add(salesManModel);
                            }
                        }
                        else
                            aResponseStatus.ResponseError = NO_SALES_REPS_ERROR;
                    }
                    else
                        aResponseStatus.ResponseError = NO_SALES_REPS_ERROR;
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError += "Error loading Sales Representatives: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            SalesManModels.Response = aResponseStatus;
            return SalesManModels;
        }

        public SalesManModel GetSalesRepByCode(string code)
        {
            SalesManModel salesManModel = new SalesManModel();
            ResponseStatus aResponseStatus = new ResponseStatus();

            if (EvolutionSDKConnected == true)
            {
                try
                {
                    DataTable dataTable = GetSalesRepRecord(code);
                    if (dataTable != null)
                    {
                        // Exactly one row is required. Zero rows and several rows with the same
                        // code both report not found.
                        if (dataTable.Rows.Count == 1)
                            salesManModel = GetInstanceFromDataRow(dataTable.Rows[0]);
                        else
                            aResponseStatus.ResponseError = "Sales Representative with code '" + code + "' not found.";
                    }
                    else
                        aResponseStatus.ResponseError = "Sales Representative with code '" + code + "' not found.";
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError = "Error loading Sales Representative: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            salesManModel.Response = aResponseStatus;
            return salesManModel;
        }

        /// <summary>
        /// code is the key that is created or loaded. salesManModel supplies the saved values, and
        /// its own Code is only checked for being empty.
        /// </summary>
        public ResponseStatus SaveSalesRep(SalesManModel salesManModel, string code, bool newRecord)
        {
            SalesRepresentative salesRep = null;
            ResponseStatus aResponseStatus = new ResponseStatus();

            string validationError = "";
            if (newRecord == true)
            {
                validationError = ValidateNewSalesManModel(salesManModel, code);
            }
            else
            {
                //existing record, salesManModel code must be populated and code must already exist in database
                if (salesManModel.Code.Length == 0)
                    validationError = "Existing Sales Representative model must contain a code.";

                if (validationError.Length == 0)
                {
                    try
                    {
                        // Loading through the SDK also serves as the existence check, and the
                        // loaded object is the one updated below.
                        salesRep = new SalesRepresentative(code);
                    }
                    catch (Exception)
                    {
                        validationError = "Sales Representative with code '" + code + "' not found.";
                    }
                }
            }

            if (validationError.Length == 0)
            {
                // For a new record, salesRep is still null at this point, so it is created here
                // with the requested code.
                if (newRecord == true)
                    salesRep = new SalesRepresentative() { Code = code };

                salesRep.Description = salesManModel.Description;
                salesRep.OnHold = salesManModel.Blocked;

                //save record
                try
                {
                    // Save must come first because the SQL update is keyed by ID, which is read
                    // from the object after saving. When ID is 0, the method, targets and
                    // commissions are not written. If the update throws, the SDK save has already
                    // been made and only the error is reported.
                    salesRep.Save();
                    if(salesRep.ID != 0)
                        SaveNonSDKFieldValues(salesRep.ID, salesManModel);
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError = "Error saving Sales Representative: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = validationError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            return aResponseStatus;
        }
    }
}
