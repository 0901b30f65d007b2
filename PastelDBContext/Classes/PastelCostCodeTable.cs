/*
 * Reads and writes cost codes through the NovPasSDK, turning each SDK CostCode into a
 * CostCodeModel and reporting outcomes in a ResponseStatus. RequestSuccessful is set only when no
 * error text was recorded on any branch. Reads need CompanyConnected, and they catch SDK
 * exceptions into the error text instead of throwing them. SaveCostCode runs a validation chain
 * before touching the SDK. The new-record chain reuses GetCostCodeByJobCode to reject duplicates,
 * while the existing-record chain is followed by a direct SDK lookup that supplies the object to
 * update.
 */
using ObveTia.Classes;
using System;
using Zalvovia.NovPasSDK;

namespace PastelDBContext.Classes
{
    public class PastelCostCodeTable : PastelTable
    {
        /// <summary>
        /// These limits are enforced before any SDK call: a 6-character code such as "ABCDE1" is
        /// rejected while 5 characters pass, and a 31-character description is rejected while 30
        /// pass.
        /// </summary>
        private const int CODE_FIELD_MAX_LENGTH = 5;
        private const int DESC_FIELD_MAX_LENGTH = 30;

        public PastelCostCodeTable(
            string companyDataPath,
            bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }
        /// <summary>
        /// Copies only the code, description and blocked flag; Response is left for the caller to
        /// set.
        /// </summary>
        private CostCodeModel GetInstance(CostCode pastelCostCode)
        {
            return new CostCodeModel
            {
                Code = pastelCostCode.JobCode,
                Description = pastelCostCode.JCDesc,
                Blocked = pastelCostCode.Blocked
            };
        }
        /// <summary>
        /// Returns an empty string when the code fits and an error message otherwise; callers treat
        /// empty as valid, so an empty code passes here.
        /// </summary>
        private string ValidateCode(string code)
        {
            string validationResponse = "";

            if (code.Length > CODE_FIELD_MAX_LENGTH)
            {
                validationResponse = "The Cost Code code value exceeds the maximum character limit of " + CODE_FIELD_MAX_LENGTH.ToString() + " characters.";
            }

            return validationResponse;
        }
        private string ValidateDescription(string description)
        {
            string validationResponse = "";

            if (description.Length > DESC_FIELD_MAX_LENGTH)
            {
                validationResponse = "The Cost Code description value exceeds the maximum character limit of " + DESC_FIELD_MAX_LENGTH.ToString() + " characters.";
            }

            return validationResponse;
        }
        /// <summary>
        /// Each check runs only while no message exists yet, so only the first failure is reported.
        /// The code to create is passed separately from the model, and the model's own Code must be
        /// empty.
        /// </summary>
        private string ValidateNewCostCodeModel(CostCodeModel costCodeModel, string code)
        {
            string validationResponse = ValidateCode(code);
            
            // Check the description field.
            if (validationResponse.Length == 0)
            {
                validationResponse = ValidateDescription(costCodeModel.Description);
            }

            // This is a new cost code so we want to ensure the model code is not populated.
            if (validationResponse.Length == 0 && costCodeModel.Code.Length > 0)
            {
                validationResponse = "New Cost Code model must not contain a code.";
            }

            // Check that the cost code does not already exist.
            if (validationResponse.Length == 0)
            {
                // A successful lookup means a record with this code already exists; any lookup
                // failure, including not found, lets creation continue.
                if (GetCostCodeByJobCode(code).Response.RequestSuccessful)
                {
                    validationResponse = "Cost Code with code '" + code + "' already exists.";
                }
            }

            return validationResponse;
        }
        /// <summary>
        /// Existence is not checked here; SaveCostCode does that afterwards with its own SDK
        /// lookup, which uses the code argument rather than the model's Code.
        /// </summary>
        private string ValidateExistingCostCodeModel(CostCodeModel costCodeModel, string code)
        {
            string validationResponse = ValidateCode(code);

            // Check the description field.
            if (validationResponse.Length == 0)
            {
                validationResponse = ValidateDescription(costCodeModel.Description);
            }

            // This is an existing cost code so we want to ensure the model code is populated.
            if (validationResponse.Length == 0 && costCodeModel.Code.Length == 0)
            {
                validationResponse = "Existing Cost Code model must contain a code.";
            }

            return validationResponse;
        }
        /// <summary>
        /// An empty SDK list is reported as a failure, and on an exception any models added before
        /// it stay in the returned collection alongside the error.
        /// </summary>
        public CostCodeModels GetAllCostCodes()
        {
            CostCodeModels costCodeModelCollection = new CostCodeModels();
            ResponseStatus responseStatus = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    CostCodeList costCodes = new CostCodeList(CompanyManager.CurrentCompany);
                    costCodes.LoadAll();

                    if (costCodes.Count > 0)
                    {
                        foreach (var pastelCostCode in costCodes)
                        {
                            CostCodeModel costCodeModel = GetInstance(pastelCostCode);
                            costCodeModelCollection.CostCodeModelList.Add(costCodeModel);
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = "No Cost Codes found.";
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Cost Codes: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            costCodeModelCollection.Response = responseStatus;

            return costCodeModelCollection;
        }
        /// <summary>
        /// On any failure the returned model is a fresh, unpopulated instance that carries only the
        /// error in Response.
        /// </summary>
        public CostCodeModel GetCostCodeByJobCode(string jobCode)
        {
            CostCodeModel costCodeModel = new CostCodeModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    string validationResponse = ValidateCode(jobCode);
                    if (validationResponse.Length == 0)
                    {
                        CostCode pastelCostCode = CostCode.GetCostCodeByJobCode(jobCode);
                        if (pastelCostCode != null)
                        {
                            // The SDK result is accepted only if its code matches the request
                            // ignoring case and surrounding spaces, so a request for "ab1 "
                            // matches a stored "AB1"; any other returned record is reported as not
                            // found.
                            if (pastelCostCode.JobCode.ToLower().Trim() == jobCode.ToLower().Trim())
                            {
                                costCodeModel = GetInstance(pastelCostCode);
                            }
                            else
                            {
                                responseStatus.ResponseError = "Cost Code with code '" + jobCode + "' not found.";
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = "Cost Code with code '" + jobCode + "' not found.";
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = validationResponse;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Cost Code: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            costCodeModel.Response = responseStatus;

            return costCodeModel;
        }
        /// <summary>
        /// For a new record the code argument becomes the JobCode; for an existing one it
        /// identifies the record to update. Only the description and blocked flag are written from
        /// the model.
        /// </summary>
        public ResponseStatus SaveCostCode(CostCodeModel costCodeModel, string code, bool newRecord)
        {
            ResponseStatus responseStatus = new ResponseStatus();
            CostCode pastelCostCode = null;

            string validationResponse;
            if (newRecord)
            {
                validationResponse = ValidateNewCostCodeModel(costCodeModel, code);
            }
            else
            {
                validationResponse = ValidateExistingCostCodeModel(costCodeModel, code);
                if (validationResponse.Length == 0)
                {
                    try
                    {
                        // Uses the same case- and space-insensitive match as GetCostCodeByJobCode,
                        // and both a mismatch and an exception end as "does not exist".
                        pastelCostCode = Zalvovia.NovPasSDK.CostCode.GetCostCodeByJobCode(code);
                        if (pastelCostCode != null && pastelCostCode.JobCode.ToLower().Trim() != code.ToLower().Trim())
                        {
                            pastelCostCode = null;
                        }
                    }
                    catch (Exception)
                    {
                        pastelCostCode = null;
                    }

                    if (pastelCostCode == null)
                    {
                        validationResponse = "Cost Code with code '" + code + "' does not exist.";
                    }
                }
            }

            // Past validation, pastelCostCode cannot be null: either the existing-record lookup
            // found it or a new one is created just below.
            if (validationResponse.Length == 0)
            {
                if (newRecord)
                {
                    pastelCostCode = CostCode.NewCostCode();
                    pastelCostCode.JobCode = code;
                }

                pastelCostCode.JCDesc = costCodeModel.Description;
                pastelCostCode.Blocked = costCodeModel.Blocked;

                try
                {
                    // A save failure is returned as error text rather than thrown.
                    pastelCostCode.Save();
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error saving Cost Code: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = validationResponse;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;

            return responseStatus;
        }
    }
}
