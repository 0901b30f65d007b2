/*
 * Reads, validates and writes sales analysis code records (the SDK's SalesMan objects) for the
 * current company, mapping them to and from SalesManModel. Lookups check the connection, call the
 * SDK, record the first error text and derive RequestSuccessful from it. SaveSalesMan validates
 * first: a new record must use a code that is not already taken, which it checks through
 * GetSalesManByCode, and an existing record is fetched and matched by code. It then copies the
 * model's description, commission method, five target slots and blocked flag onto the SDK object
 * and saves it.
 */
using Zalvovia.EvvaTixSDK;
using ObveTia.Classes;
using System;

namespace PastelDBContext.Classes
{
    public class PastelSalesManTable : PastelTable
    {
        /// <summary>
        /// Besides bounding code length, this constant also sets how many target amount and target
        /// percentage slots are copied in both directions, which is five.
        /// </summary>
        private const int CODE_FIELD_MAX_LENGTH = 5;
        private const int DESC_FIELD_MAX_LENGTH = 30;

        public PastelSalesManTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected) { }

        private SalesManModel GetInstance(SalesMan pastelSalesMan)
        {
            SalesManModel salesManModel = new SalesManModel
            {
                Code = pastelSalesMan.Code,
                Description = pastelSalesMan.Description,
                Blocked = pastelSalesMan.Blocked
            };
            // ComMethod 0 maps to INCLVAT and any other value maps to EXCLVAT; SaveSalesMan writes
            // back 0 or 1 to match.
            if (pastelSalesMan.ComMethod == 0)
            {
                salesManModel.CommissionMethod = EnumSalesRepCommissionMethod.INCLVAT;
            }
            else
            {
                salesManModel.CommissionMethod = EnumSalesRepCommissionMethod.EXCLVAT;
            }
            // Adds exactly five entries to each target list, padding with zeros when the SDK array
            // is shorter and dropping entries past index 4. For example, a three-element
            // TargetAmount {10, 20, 30} becomes 10, 20, 30, 0, 0.
            for (int i = 0; i < CODE_FIELD_MAX_LENGTH; i++)
            {
                if (i < pastelSalesMan.TargetAmount.Length)
                {
                    salesManModel.TargetAmount.Add(pastelSalesMan.TargetAmount[i]);
                }
                else
                {
                    salesManModel.TargetAmount.Add(0);
                }
                if (i < pastelSalesMan.TargetPercentage.Length)
                {
                    salesManModel.TargetPercentage.Add(pastelSalesMan.TargetPercentage[i]);
                }
                else
                {
                    salesManModel.TargetPercentage.Add(0);
                }
            }
            return salesManModel;
        }

        /// <summary>
        /// Returns an empty string when the code fits and an error message otherwise, and callers
        /// test Length == 0 for success. A five-character code passes and a six-character code
        /// fails.
        /// </summary>
        private string ValidateCode(string code)
        {
            string ret = "";
            if (code.Length > CODE_FIELD_MAX_LENGTH)
            {
                ret = $"The Sales Analysis Code code value exceeds the maximum character limit of {CODE_FIELD_MAX_LENGTH} characters.";
            }
            return ret;
        }

        private string ValidateDescription(string description)
        {
            string ret = "";
            if (description.Length > DESC_FIELD_MAX_LENGTH)
            {
                ret = $"The Sales Analysis Code description value exceeds the maximum character limit of {DESC_FIELD_MAX_LENGTH} characters.";
            }
            return ret;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: code length, description length, then
        /// that the model itself carries no Code, because the key is passed separately in code.
        /// Last, it checks that no record with that code already exists. That check calls
        /// GetSalesManByCode, so a duplicate is detected only when that lookup succeeds.
        /// </summary>
        private string ValidateNewSalesManModel(SalesManModel salesManModel, string code)
        {
            string ret = ValidateCode(code);
            if (ret.Length == 0)
            {
                ret = ValidateDescription(salesManModel.Description);
            }
            if ((ret.Length == 0) && (salesManModel.Code.Length > 0))
            {
                ret = "New Sales Analysis Code model must not contain a code.";
            }
            if ((ret.Length == 0) && (GetSalesManByCode(code).Response.RequestSuccessful))
            {
                ret = $"Sales Analysis Code with code '{code}' already exists.";
            }
            return ret;
        }

        /// <summary>
        /// Unlike the new-record check, the model must carry a Code here; whether the record exists
        /// is checked separately in SaveSalesMan.
        /// </summary>
        private string ValidateExistingSalesManModel(SalesManModel salesManModel, string code)
        {
            string ret = ValidateCode(code);
            if (ret.Length == 0)
            {
                ret = ValidateDescription(salesManModel.Description);
            }
            if ((ret.Length == 0) && (salesManModel.Code.Length == 0))
            {
                ret = "Existing Sales Analysis Code model must contain a code.";
            }
            return ret;
        }

        public SalesManModels GetAllSalesMan()
        {
            SalesManModels salesManModels = new SalesManModels();
            ResponseStatus responseStatus = new ResponseStatus();
            if (CompanyConnected)
            {
                try
                {
                    SalesManModel salesManModel;
                    SalesManList pastelSalesMans = new SalesManList(CompanyManager.CurrentCompany);
                    pastelSalesMans.LoadAll();
                    // Unlike the other list loads, an empty result is reported as an error, so
                    // RequestSuccessful is false when no codes are stored.
                    if (pastelSalesMans.Count > 0)
                    {
                        foreach (SalesMan pastelSalesMan in pastelSalesMans)
                        {
                            salesManModel = GetInstance(pastelSalesMan);
                            salesManModels.SalesManModelList.Add(salesManModel);
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = "No Sales Analysis Codes found.";
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Sales Analysis Codes: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            salesManModels.Response = responseStatus;
            return salesManModels;
        }

        public SalesManModel GetSalesManByCode(string code)
        {
            SalesManModel salesManModel = new SalesManModel();
            ResponseStatus responseStatus = new ResponseStatus();
            if (CompanyConnected)
            {
                try
                {
                    // Overlong codes are rejected before any SDK call, and their validation
                    // message becomes the response error.
                    string ret = ValidateCode(code);
                    if (ret.Length == 0)
                    {
                        // This lookup is not given CurrentCompany, unlike the list load above.
                        SalesMan pastelSalesMan = SalesMan.GetSalesManByCode(code);
                        if (pastelSalesMan != null)
                        {
                            // Matching uses trimmed, lower-cased text, so a record returned for a
                            // different code is treated as not found.
                            if (pastelSalesMan.Code.ToLower().Trim() == code.ToLower().Trim())
                            {
                                salesManModel = GetInstance(pastelSalesMan);
                            }
                            else
                            {
                                responseStatus.ResponseError = $"Sales Analysis Code with code '{code}' not found.";
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = $"Sales Analysis Code with code '{code}' not found.";
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = ret;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Sales Analysis Code: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            salesManModel.Response = responseStatus;
            return salesManModel;
        }

        /// <summary>
        /// Returns only a status, in which RequestSuccessful is true when validation passed and
        /// Save raised no exception. For an existing record, code selects the record and its Code
        /// is left unchanged; for a new record, code becomes the Code.
        /// </summary>
        public ResponseStatus SaveSalesMan(SalesManModel salesManModel, string code, bool newRecord)
        {
            ResponseStatus responseStatus = new ResponseStatus();
            SalesMan pastelSalesMan = null;
            string error;
            if (newRecord)
            {
                error = ValidateNewSalesManModel(salesManModel, code);
            }
            else
            {
                error = ValidateExistingSalesManModel(salesManModel, code);
                if (error.Length == 0)
                {
                    try
                    {
                        // Any exception from the lookup, or a returned record whose code does not
                        // match, ends in the same "does not exist" error.
                        pastelSalesMan = SalesMan.GetSalesManByCode(code);
                        if ((pastelSalesMan != null) && (pastelSalesMan.Code.ToLower().Trim() != code.ToLower().Trim()))
                        {
                            pastelSalesMan = null;
                        }
                    }
                    catch (Exception)
                    {
                        pastelSalesMan = null;
                    }
                    if (pastelSalesMan == null)
                    {
                        error = $"Sales Analysis Code with code '{code}' does not exist.";
                    }
                }
            }
            if (error.Length == 0)
            {
                if (newRecord)
                {
                    // A new record's SDK object is created here. For an existing record,
                    // pastelSalesMan already holds the record fetched above, so it is never null
                    // at this point.
                    pastelSalesMan = SalesMan.NewSalesMan();
                    pastelSalesMan.Code = code;
                }
                pastelSalesMan.Description = salesManModel.Description;
                if (salesManModel.CommissionMethod == EnumSalesRepCommissionMethod.INCLVAT)
                {
                    pastelSalesMan.ComMethod = 0;
                }
                else
                {
                    pastelSalesMan.ComMethod = 1;
                }
                // Fresh five-element arrays replace whatever the record held. Model entries past
                // index 4 are ignored and missing ones become 0, so a model TargetPercentage of
                // {5, 7} is saved as 5, 7, 0, 0, 0.
                pastelSalesMan.TargetAmount = new double[CODE_FIELD_MAX_LENGTH];
                pastelSalesMan.TargetPercentage = new double[CODE_FIELD_MAX_LENGTH];
                for (int i = 0; i < CODE_FIELD_MAX_LENGTH; i++)
                {
                    if (i < salesManModel.TargetAmount.Count)
                    {
                        pastelSalesMan.TargetAmount[i] = salesManModel.TargetAmount[i];
                    } 
                    else
                    {
                        pastelSalesMan.TargetAmount[i] = 0;
                    }
                    if (i < salesManModel.TargetPercentage.Count)
                    {
                        pastelSalesMan.TargetPercentage[i] = salesManModel.TargetPercentage[i];
                    }
                    else
                    {
                        pastelSalesMan.TargetPercentage[i] = 0;
                    }
                }
                pastelSalesMan.Blocked = salesManModel.Blocked;
                // Only Save is guarded here; an exception from it becomes the response error and
                // leaves RequestSuccessful false.
                try
                {
                    pastelSalesMan.Save();
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error saving Sales Analysis Code: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = error;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            return responseStatus;
        }
    }
}
