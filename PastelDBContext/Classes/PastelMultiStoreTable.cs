/*
 * Reads multistore records from the SDK for the current company and maps each one onto a
 * MultiStoreModel carrying its code, description and blocked flag. Both public methods build a
 * fresh ResponseStatus and record one error text: no connection, not found, or an exception
 * message. They then set RequestSuccessful from whether that text is empty and attach the status
 * to the model they return. GetInstance is the mapping step both paths share.
 */
using Zalvovia.EvvaTixSDK;
using ObveTia.Classes;
using System;

namespace PastelDBContext.Classes
{
    public class PastelMultiStoreTable : PastelTable
    {
        public PastelMultiStoreTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected) { }

        /// <summary>
        /// Copies only the three fields the model exposes, with StoreCode becoming Code; every
        /// other store field is left behind.
        /// </summary>
        private MultiStoreModel GetInstance(MultiStore pastelMultiStore)
        {
            MultiStoreModel multiStoreModel = new MultiStoreModel
            {
                Code = pastelMultiStore.StoreCode,
                Description = pastelMultiStore.Description,
                Blocked = pastelMultiStore.Blocked
            };
            return multiStoreModel;
        }

        public MultiStoreModels GetAllMultiStores()
        {
            MultiStoreModels multiStoreModels = new MultiStoreModels();
            ResponseStatus responseStatus = new ResponseStatus();
            // CompanyConnected is checked before CompanyManager.CurrentCompany is touched; when it
            // is false the caller gets an empty list with CompanyError as the response error.
            if (CompanyConnected)
            {
                try
                {
                    MultiStoreModel multiStoreModel;
                    MultiStoreList pastelMultiStores = new MultiStoreList(CompanyManager.CurrentCompany);
                    pastelMultiStores.LoadAll();
                    // An empty store list is not an error here, so the caller gets an empty
                    // MultiStoreModelList with RequestSuccessful true.
                    if (pastelMultiStores.Count > 0)
                    {
                        foreach (MultiStore pastelMultiStore in pastelMultiStores)
                        {
                            multiStoreModel = GetInstance(pastelMultiStore);
                            multiStoreModels.MultiStoreModelList.Add(multiStoreModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Stores added before the exception stay in the list, so a failed response can
                    // still carry partial results.
                    responseStatus.ResponseError = "Error loading Multistores: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            multiStoreModels.Response = responseStatus;
            return multiStoreModels;
        }

        public MultiStoreModel GetMultiStoreByCode(string code)
        {
            MultiStoreModel multiStoreModel = new MultiStoreModel();
            ResponseStatus responseStatus = new ResponseStatus();
            if (CompanyConnected)
            {
                try
                {
                    MultiStore pastelMultiStore = MultiStore.GetStore(CompanyManager.CurrentCompany, code);
                    if (pastelMultiStore != null)
                    {
                        // The returned store is compared again after trimming and lower-casing.
                        // Code "AB" therefore matches a stored "ab ", while a store returned for
                        // some other code is reported as not found.
                        if (pastelMultiStore.StoreCode.Trim().ToLower() == code.Trim().ToLower())
                        {
                            multiStoreModel = GetInstance(pastelMultiStore);
                        }
                        else
                        {
                            responseStatus.ResponseError = $"Multistore with code '{code}' not found.";
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = $"Multistore with code '{code}' not found.";
                    }                    
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading Multistore: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = CompanyError;
            }
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            multiStoreModel.Response = responseStatus;
            return multiStoreModel;
        }
    }
}
