/*
 * Books a room contract from an OApp request. The POST action first checks that the requested room
 * is free for the contract's date range, then resolves a customer by one of three routes, and
 * finally passes that customer's code and description to OAppContractManager for the import. Each
 * private helper covers one customer route: looking up an existing customer in the Pastel or
 * Evolution backend, converting a prospect held in a named data set, or importing a brand-new
 * customer into Pastel. Every outcome, failures included, comes back as a ResponseStatus rather
 * than as an HTTP error code.
 */
using EvolutionDBContext.Classes;
using SeldeMex.Classes;
using SeldeMex.Property;
using SeldeMex.Relations;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using PastelDBContext.Classes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Http;

namespace ObroFen.ControllersProperty
{
    /// <summary>
    /// All routes sit under api/oapp and need an authenticated caller.
    /// </summary>
    [RoutePrefix("api/oapp")]
    [Authorize]
    public class ContractController : ApiController
    {
        /// <summary>
        /// Imports the contract's customer details as a new customer, but only when the data set's
        /// third-party interface is Pastel. For any other interface the freshly constructed
        /// ResponseStatus is returned untouched, and the caller's RequestSuccessful check decides
        /// what happens next.
        /// </summary>
        private ResponseStatus CreateNewCustomer(ZalvoviaDataSet zalvoviaDataSet, OAppContractModel OAppContract)
        {
            ResponseStatus response = new ResponseStatus();
            // The data set stores the interface as a number, and the cast maps it onto the enum
            // for the comparison.
            EnumThirdPartyInterface thirdPartyInterface = (EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface;

            if (thirdPartyInterface == EnumThirdPartyInterface.Pastel)
            {
                PastelCustomerTable pastelCustomerTable = new PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                response = pastelCustomerTable.ImportOAppCustomer(OAppContract);
            }

            return response;
        }

        /// <summary>
        /// Converts a prospect into a customer. The prospect is read from the data set named by
        /// ProspectDSCode, which need not be the data set the contract is posted to.
        /// </summary>
        private ResponseStatus ConvertProspect(OAppContractModel OAppContract)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(OAppContract.ProspectDSCode);
            ResponseStatus response = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                ProspectTable prospectTable = new ProspectTable(zalvoviaDataSet);
                ProspectModel prospect = prospectTable.GetProspectByCode(OAppContract.ProspectCode, true, false);

                // The lookup must succeed and must also return exactly the code asked for. If
                // either check fails, the empty ResponseStatus created above is returned and no
                // conversion runs.
                if (prospect.Response.RequestSuccessful &&
                    prospect.Code == OAppContract.ProspectCode)
                {
                    ProspectConverter prospectConverter = new ProspectConverter(prospect, zalvoviaDataSet);
                    response = prospectConverter.ConvertProsectToCustomer();
                }
            }
            else
            {
                response = new ResponseStatus { ResponseError = "Prospect Relations Dataset not found." };
            }

            return response;
        }

        /// <summary>
        /// Reads a customer from whichever accounting backend the data set is linked to. For an
        /// interface other than Pastel or Evolution it returns null, which Post treats the same as
        /// a customer that was not found.
        /// </summary>
        private CustomerModel GetExistingCustomer(ZalvoviaDataSet zalvoviaDataSet, string customerCode)
        {
            CustomerModel customer = null;

            switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.Pastel:
                    PastelCustomerTable pastelCustomerTable = new PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                    customer = pastelCustomerTable.GetCustomerByCode(zalvoviaDataSet, customerCode, false, false, false);
                    break;

                case EnumThirdPartyInterface.Evolution:
                    // Evolution needs its connection settings loaded first. When they can't be
                    // loaded, the result is a customer whose Response holds the settings error.
                    PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionCustomerTable evolutionCustomerTable = new EvolutionCustomerTable(pastelEvoSetting, false, true);
                        customer = evolutionCustomerTable.GetCustomerByCode(zalvoviaDataSet, customerCode, false, false, false);
                        // The Evolution table holds a live connection, so it is closed here once
                        // the single lookup is done.
                        evolutionCustomerTable.CloseConnection();
                    }
                    else
                    {
                        customer = new CustomerModel { Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet) };
                    }
                    break;
            }

            return customer;
        }

        /// <summary>
        /// create a new contract using the OAppContractModel
        /// </summary>
        [HttpPost]
        [Route("{dataSetCode}")]
        public ResponseStatus Post(string dataSetCode, OAppContractModel OAppContract)
        {
            // This is null when the code matches no data set. In that case everything below is
            // skipped and the data-set-not-found response is returned.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response = new ResponseStatus();
            // The flag, customerID and customerDesc are filled by whichever customer branch runs
            // below. All three are required before the contract import.
            bool customerExistsOrCreated = false;
            //Ids needed to create contract
            string customerID = "";
            string customerDesc = "";

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // Both dates must be exactly eight digits in year, month, day order. Otherwise
                    // ParseExact throws a FormatException, which is not caught here.
                    DateTime contractStart = DateTime.ParseExact(OAppContract.ContractStartDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                    DateTime contractEnd = DateTime.ParseExact(OAppContract.ContractEndDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                    ItemTable itemTable = new ItemTable(zalvoviaDataSet);
                    List<string> unavailableItemCodes = itemTable.GetUnavailableItemCodes(contractStart, contractEnd);
                    
                    // The room check runs before any customer is created or converted, so a
                    // request for an already booked room creates no customer. Contains compares
                    // exact strings, so the room code must match the stored item code in case and
                    // spacing.
                    if (!unavailableItemCodes.Contains(OAppContract.RoomCode))
                    {
                        // if an existing customer is supplied, get that customer else create one
                        if (OAppContract.ExistingCustomerCode.Length > 0)
                        {
                            // A non-empty ExistingCustomerCode takes this path, and it must match
                            // a customer in the backend or the request fails with a not-found
                            // message. An empty code falls through to the new-customer path.
                            CustomerModel existingCustomer = GetExistingCustomer(zalvoviaDataSet, OAppContract.ExistingCustomerCode);

                            if (existingCustomer != null && existingCustomer.Code.Length > 0)
                            {
                                customerID = existingCustomer.Code;
                                customerDesc = existingCustomer.Description;
                                customerExistsOrCreated = true;
                            }
                            else
                            {
                                response = new ResponseStatus { ResponseError = "Customer with code '" + OAppContract.ExistingCustomerCode + "' not found." };
                            }
                        }
                        else
                        {
                            ResponseStatus newCustomer;

                            // If ProspectDSCode has been sent (from OApp), convert the prospect
                            if (OAppContract.ProspectCode.Length > 0 && OAppContract.ProspectDSCode.Length > 0)
                            {
                                // Conversion is chosen only when both the prospect code and its
                                // data set code are non-empty. If either is empty, a new customer
                                // is imported from the contract's own details instead.
                                newCustomer = ConvertProspect(OAppContract);
                            }
                            else
                            {
                                newCustomer = CreateNewCustomer(zalvoviaDataSet, OAppContract);
                            }

                            // On success the helper reports the new customer's code and
                            // description through NewRecordCode and NewRecordDesc. Those values
                            // then become the contract's customer.
                            if (newCustomer.RequestSuccessful)
                            {
                                customerID = newCustomer.NewRecordCode;
                                customerDesc = newCustomer.NewRecordDesc;
                                customerExistsOrCreated = true;
                            }
                            else
                            {
                                response = newCustomer;
                            }
                        }

                        // The flag must be set and both strings must be non-empty. Any customer
                        // with an empty code or description therefore never reaches the import.
                        if (customerExistsOrCreated && customerID.Length > 0 && customerDesc.Length > 0)
                        {
                            OAppContractManager oAppContractManager = new OAppContractManager(zalvoviaDataSet, OAppContract, customerID, customerDesc);
                            // ImportContract returns the new contract's id, and zero signals that
                            // the import failed.
                            int contractID = oAppContractManager.ImportContract();

                            if (contractID != 0)
                            {
                                // The success response carries both the customer code and the new
                                // contract id, so the caller can refer to either one.
                                response = new ResponseStatus { NewRecordCode = customerID, NewRecordID = contractID, RequestSuccessful = true }; // Contract successfully imported
                            }
                            else
                            {
                                response = new ResponseStatus { ResponseError = "Contract could not be created." };
                            }
                        }
                    }
                    else
                    {
                        response = new ResponseStatus { ResponseError = "Room '" + OAppContract.RoomCode + "' is no longer available." };
                    }
                }
                else
                {
                    response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return response;
        }
    }
}
