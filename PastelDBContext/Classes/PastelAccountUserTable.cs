/*
 * Reads account users from the company currently selected in CompanyManager and turns each one
 * into a PastelUserModel with its ID and Description, and with Blocked always set to false. Both
 * public loads follow the same pattern. Each builds an empty result and a ResponseStatus, and acts
 * only if the base constructor reached the company. Any exception is caught into ResponseError,
 * and RequestSuccessful is then set from whether ResponseError is empty. The status is attached to
 * the returned model, so callers always get an object back, even on failure.
 */
using Zalvovia.NovPasSDK;
using ObveTia.Classes;
using System;
using System.Linq;

namespace PastelDBContext.Classes
{
    public class PastelAccountUserTable : PastelTable
    {
        public PastelAccountUserTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }

        #region reads
        private PastelUserModel GetInstance(AccountUser pastelAccountUser)
        {
            return new PastelUserModel()
            {
                ID = pastelAccountUser.ID,
                Description = pastelAccountUser.Description,
                Blocked = false
            };
        }
        #endregion reads

        #region loads
        public PastelUserModels GetAllPastelUsers()
        {
            PastelUserModels pastelUserModels = new PastelUserModels();

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    PastelUserModel pastelUserModel;

                    AccountUserList pastelAccountUsers = new AccountUserList(CompanyManager.CurrentCompany);
                    pastelAccountUsers.LoadAll();

                    // If the company has no users, the list stays empty and no error is set, so
                    // the call still counts as successful.
                    if (pastelAccountUsers.Count > 0)
                    {
                        foreach (AccountUser pastelAccountUser in pastelAccountUsers)
                        {
                            pastelUserModel = GetInstance(pastelAccountUser);
                            pastelUserModels.PastelUserModelList.Add(pastelUserModel);
                        }

                        // OrderBy returns a new sorted sequence, so the list is replaced rather
                        // than sorted in place, and users come back in ascending ID order.
                        pastelUserModels.PastelUserModelList = pastelUserModels.PastelUserModelList.OrderBy(c => c.ID).ToList();
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading Pastel Account Users: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            pastelUserModels.Response = response;

            return pastelUserModels;
        }

        public PastelUserModel GetPastelUserByID(int id)
        {
            PastelUserModel pastelUserModel = new PastelUserModel();

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                try
                {
                    AccountUser pastelAccountUser = AccountUser.GetAccountUserByID(id);
                    if (pastelAccountUser != null)
                    {
                        // A returned user whose ID differs from the one requested is reported the
                        // same way as a null result: as not found.
                        if (pastelAccountUser.ID == id)
                        {
                            pastelUserModel = GetInstance(pastelAccountUser);
                        }
                        else
                        {
                            response.ResponseError = "Pastel Account User with ID '" + id + "' not found.";
                        }
                    }
                    else
                    {
                        response.ResponseError = "Pastel Account User with ID '" + id + "' not found.";
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading Pastel Account User: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            // RequestSuccessful depends only on ResponseError being empty, so every failure path
            // above must leave a non-empty message. On failure the caller still receives the
            // freshly constructed model.
            response.RequestSuccessful = response.ResponseError.Length == 0;

            pastelUserModel.Response = response;

            return pastelUserModel;
        }
        #endregion loads

    }
}
