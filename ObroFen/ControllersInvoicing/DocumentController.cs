/*
 * Exposes authorized Web API endpoints under api/documents that list, fetch, prepare and save
 * invoicing documents for a data set identified by code. Each action first resolves the data set
 * and then branches on its third-party interface. The Pastel branch opens tables over the data
 * set's Pastel path, while the Evolution branch first obtains an Evolution setting and goes on
 * only if that setting's response succeeded. GetNewDocument chains the private helpers in a fixed
 * order: contact person, an optional template document, then invoicing defaults. It stops at the
 * first error, and each helper copies a failed lookup's error into the shared NewDocumentModel.
 * Failures are reported in the returned model's Response rather than through HTTP status codes.
 */
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Globalization;
using System.Web.Http;

namespace ObroFen.ControllersInvoicing
{
    /// <summary>
    /// Every route below is relative to this prefix, and the Authorize attribute makes all actions
    /// require an authenticated caller.
    /// </summary>
    [RoutePrefix("api/documents")]
    [Authorize]
    public class DocumentController : ApiController
    {
        /// <summary>
        /// Values 0 and 1 match the integer contactPersonType segment of the GetNewDocument route;
        /// any other number selects neither branch of its switch.
        /// </summary>
        public enum EnumContactPersonType : int { Customer, Supplier }
        //Private Functions
        #region Private Functions
        private bool SetNewDocumentCustomerInstance(NewDocumentModel newDocumentModel, ZalvoviaDataSet zalvoviaDataSet, string customerCode, PastelEvoSetting pastelEvoSetting = null)
        {
            // Loads the customer for the given code from the data set's interface and stores it in
            // the new document model; returns true when an error occurred, so callers can assign
            // the result straight to hasErrors.
            var instance = new CustomerModel();
            bool RequestError = false;
            //Switch the third-party interface
            switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
            {
                // The Pastel branch needs no Evolution setting, since the customer table is opened
                // over the data set's Pastel path.
                case EnumThirdPartyInterface.Pastel:
                    //load customer from Pastel database file
                    var pastelCustomerTable = new PastelDBContext.Classes.PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                    instance = pastelCustomerTable.GetCustomerByCode(zalvoviaDataSet, customerCode, false, false, false);
                    break;
                case EnumThirdPartyInterface.Evolution:
                    // Without a usable setting this branch loads nothing, and the freshly created
                    // model reaches the check below unchanged.
                    if (pastelEvoSetting != null && pastelEvoSetting.Response.RequestSuccessful)
                    {
                        //load customer from Pastel Evolution database
                        var evoCustomerTable = new EvolutionDBContext.Classes.EvolutionCustomerTable(pastelEvoSetting, false, true);
                        instance = evoCustomerTable.GetCustomerByCode(zalvoviaDataSet, customerCode, false, false, false);
                        // The connection is closed right after the single lookup because this
                        // table instance is not used again.
                        evoCustomerTable.CloseConnection();
                    }
                    break;
            }

            //check for error
            if (instance.Response.RequestSuccessful)
            {
                //set reponse to null
                instance.Response = null;
                // Only a successful customer is attached, and its own Response was cleared first
                // so that status travels on the outer model alone.
                newDocumentModel.CustomerInstance = instance;
            }
            else
            {
                //set the response and indicate that an error occured
                newDocumentModel.Response = new ResponseStatus() { ResponseError = instance.Response.ResponseError };
                // Only the error is copied onto the outer model's new ResponseStatus; the true
                // return tells GetNewDocument to skip every later step.
                RequestError = true;
            }

            return RequestError;
        }

        /// <summary>
        /// Mirrors the customer helper for suppliers, with the same true-on-error return, the same
        /// Pastel and Evolution branches and the same guard on the Evolution setting.
        /// </summary>
        private bool SetNewDocumentSupplierInstance(NewDocumentModel newDocumentModel, ZalvoviaDataSet zalvoviaDataSet, string supplierCode, PastelEvoSetting pastelEvoSetting = null)
        {
            var instance = new SupplierModel();
            bool RequestError = false;
            //Switch the third-party interface
            switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.Pastel:
                    //load supplier from Pastel database file
                    var pastelSupplierTable = new PastelDBContext.Classes.PastelSupplierTable(zalvoviaDataSet.PastelPath, false);
                    instance = pastelSupplierTable.GetSupplierByCode(zalvoviaDataSet, supplierCode, false, false);
                    break;
                case EnumThirdPartyInterface.Evolution:
                    if (pastelEvoSetting != null && pastelEvoSetting.Response.RequestSuccessful)
                    {
                        //load supplier from Pastel Evolution database
                        var evoSupplierTable = new EvolutionDBContext.Classes.EvolutionSupplierTable(pastelEvoSetting, false, true);
                        instance = evoSupplierTable.GetSupplierByCode(zalvoviaDataSet, supplierCode, false, false);
                        // Closed straight after the lookup, as in the customer helper.
                        evoSupplierTable.CloseConnection();
                    }
                    break;
            }

            //check for error
            if (instance.Response.RequestSuccessful)
            {
                //set reponse to null
                instance.Response = null;
                // The supplier is attached only on success, with its nested Response already
                // cleared.
                newDocumentModel.SupplierInstance = instance;
            }
            else
            {
                //set the response and indicate that an error occured
                newDocumentModel.Response = new ResponseStatus() { ResponseError = instance.Response.ResponseError };
                // Copies the supplier lookup error to the outer model and reports failure so that
                // the template and defaults steps are skipped.
                RequestError = true;
            }

            return RequestError;
        }

        /// <summary>
        /// Loads an existing document to serve as a template, identified by the person code, its
        /// number and its type, and always requests lines and detail because both flags are passed
        /// as true.
        /// </summary>
        private bool SetNewDocumentTemplateInstance(NewDocumentModel newDocumentModel, ZalvoviaDataSet zalvoviaDataSet, string personCode, EnumDocumentType documentType, string documentNumber, PastelEvoSetting pastelEvoSetting = null)
        {
            var instance = new DocumentHeaderModel();
            bool RequestError = false;
            //Switch the third-party interface
            switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.Pastel:
                    //load Document from Pastel database file
                    var pastelDcoumentHeaderTable = new PastelDBContext.Classes.PastelHistoryHeaderTable(zalvoviaDataSet.PastelPath, true);
                    // Here the Pastel header table is constructed with true, unlike the false used
                    // by the GET and POST actions.
                    instance = pastelDcoumentHeaderTable.GetDocumentByDocNumber(personCode, documentNumber, documentType, true, true);
                    break;
                case EnumThirdPartyInterface.Evolution:
                    // Same guard as in the other helpers: an Evolution data set without a
                    // successful setting leaves the empty header model in place for the check
                    // below.
                    if (pastelEvoSetting != null && pastelEvoSetting.Response.RequestSuccessful)
                    {
                        //load Document from Pastel Evolution database
                        var evoDocumentTable = new EvolutionDBContext.Classes.EvolutionDocumentTable(pastelEvoSetting, false);
                        instance = evoDocumentTable.GetDocumentByDocNumber(personCode, documentNumber, documentType, true, true);
                    }
                    break;
            }

            //check for error
            if (instance.Response.RequestSuccessful)
            {
                //set reponse to null
                instance.Response = null;
                // The template is attached only when the lookup succeeded; otherwise the outer
                // Response carries the lookup's error.
                newDocumentModel.TemplateDocumentInstance = instance;
            }
            else
            {
                //set the response and indicate that an error occured
                newDocumentModel.Response = new ResponseStatus() { ResponseError = instance.Response.ResponseError };
                RequestError = true;
            }

            return RequestError;
        }
        #endregion

        //GET Methods
        #region GET Methods
        [HttpGet]
        [Route("{dataSetCode}/{code}/{documentTypeFilter:int}/{dateStart}/{dateEnd}/{loadLines:bool}/{detailed:bool}/")]
        public DocumentHeaderModels Get(string dataSetCode, string code, EnumDocumentListTypeFilter documentTypeFilter, string dateStart, string dateEnd, bool loadLines, bool detailed)
        {
            // Lists documents for one code between two dates; dateStart and dateEnd must be
            // exactly eight digits in year, month, day order.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            DocumentHeaderModels instance = new DocumentHeaderModels();

            // A missing data set skips date parsing entirely; for a known one, ParseExact with the
            // yyyyMMdd pattern throws FormatException for any other layout, so a segment with
            // dashes fails the request instead of returning an error Response.
            if (zalvoviaDataSet != null)
            {
                //Get the start date 
                DateTime startDate = DateTime.ParseExact(dateStart, "yyyyMMdd", CultureInfo.InvariantCulture);

                //Get the end date
                DateTime endDate = DateTime.ParseExact(dateEnd, "yyyyMMdd", CultureInfo.InvariantCulture);

                //Switch the third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    // documentTypeFilter, loadLines and detailed are passed unchanged to whichever
                    // table serves the interface.
                    case EnumThirdPartyInterface.Pastel:
                        //load Document from Pastel database file
                        var pastelDcoumentHeaderTable = new PastelDBContext.Classes.PastelHistoryHeaderTable(zalvoviaDataSet.PastelPath, false);
                        instance = pastelDcoumentHeaderTable.GetAllDocumentsForCode(code, documentTypeFilter, startDate, endDate, loadLines, detailed);
                        break;
                    case EnumThirdPartyInterface.Evolution:
                        // The Evolution setting is fetched for each request, and if it is
                        // unsuccessful its error becomes the list's Response.
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //load Document from Pastel Evolution database
                            var evoDocumentTable = new EvolutionDBContext.Classes.EvolutionDocumentTable(pastelEvoSetting, true);
                            instance = evoDocumentTable.GetAllDocumentsForCode(code, documentTypeFilter, startDate, endDate, loadLines, detailed);
                        }
                        else
                        {
                            //return error
                            instance.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }

            }
            else
            {
                //set error message
                instance.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // An interface value matching neither case returns the DocumentHeaderModels created
            // above, untouched.
            return instance;
        }

        [HttpGet]
        [Route("{dataSetCode}/{customerCode}/{documentNumber}/{documentType:int}/{loadLines:bool}/{detailed:bool}")]
        public DocumentHeaderModel Get(string dataSetCode, string customerCode, string documentNumber, EnumDocumentType documentType, bool loadLines, bool detailed)
        {
            // Fetches a single document by customer code, document number and type, with the same
            // data-set and interface checks as the list action.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            DocumentHeaderModel instance = new DocumentHeaderModel();

            if (zalvoviaDataSet != null)
            {
                //Switch the third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:
                        //load Document from Pastel database file
                        var pastelDcoumentHeaderTable = new PastelDBContext.Classes.PastelHistoryHeaderTable(zalvoviaDataSet.PastelPath, false);
                        instance = pastelDcoumentHeaderTable.GetDocumentByDocNumber(customerCode, documentNumber, documentType, loadLines, detailed);
                        break;

                    case EnumThirdPartyInterface.Evolution:
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //load Document from Pastel Evolution database
                            var evoDocumentTable = new EvolutionDBContext.Classes.EvolutionDocumentTable(pastelEvoSetting, true);
                            instance = evoDocumentTable.GetDocumentByDocNumber(customerCode, documentNumber, documentType, loadLines, detailed);
                        }
                        else
                        {
                            //return error
                            instance.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }
            }
            else
            {
                //set error message
                instance.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }
            // As in the list action, an interface matching neither case returns the newly
            // constructed model unchanged.
            return instance;
        }

        [ActionName("GetNewDocument")]
        [Route("GetNewDocument/{dataSetCode}/{contactPersonType:int}/{contactPersonCode}/{documentType:int}/{documentNumber}/{pastelUserID:int}/{salesManCode}/{costCode}/{multiStoreCode}/{taxRateNumber:int}/")]
        public NewDocumentModel GetNewDocument(string dataSetCode, int contactPersonType, string contactPersonCode, int documentType, string documentNumber, int pastelUserID, string salesManCode, string costCode, string multiStoreCode, int taxRateNumber)
        {
            // Builds the data a client needs to start a new document: the contact person, an
            // optional template and the invoicing defaults.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            NewDocumentModel instance = new NewDocumentModel();
            // Stays null for Pastel data sets; the helpers and InvoicingDefaultsHelper receive it
            // either way.
            PastelEvoSetting pastelEvoSetting = null;
            // Each step runs only while this stays false, so the first failure leaves its error in
            // instance.Response and the remaining steps are skipped.
            bool hasErrors = false;

            if (zalvoviaDataSet != null)
            {

                //get evolution paths,if necessary
                if (zalvoviaDataSet.ThirdPartyInterface == (int)EnumThirdPartyInterface.Evolution)
                {
                    // Fetched once here and shared by every later lookup, rather than once per
                    // helper.
                    pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                    if (!pastelEvoSetting.Response.RequestSuccessful)
                    {
                        instance.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        hasErrors = true;
                    }
                }

                //load contact person instance
                if (!hasErrors)
                {
                    // A contactPersonType other than 0 or 1 matches no case, so no contact person
                    // is loaded and hasErrors stays false.
                    switch ((EnumContactPersonType)contactPersonType)
                    {
                        case EnumContactPersonType.Customer:
                            hasErrors = SetNewDocumentCustomerInstance(instance, zalvoviaDataSet, contactPersonCode, pastelEvoSetting);
                            break;
                        case EnumContactPersonType.Supplier:
                            hasErrors = SetNewDocumentSupplierInstance(instance, zalvoviaDataSet, contactPersonCode, pastelEvoSetting);
                            break;
                    }

                    //load the template document Instance if the document type is set
                    if (!hasErrors)
                    {
                        // A template is loaded only for a non-negative documentType and a number
                        // that is not the word none after trimming and lowercasing; for example, a
                        // documentType of -1 or a number of ' None ' each skips the template.
                        if (documentType >= 0 && documentNumber.Trim().ToLower() != "none")
                        {
                            // The contact person code also serves as the template's person code,
                            // so the template is looked up under that same customer or supplier.
                            hasErrors = SetNewDocumentTemplateInstance(instance, zalvoviaDataSet, contactPersonCode, (EnumDocumentType)documentType, documentNumber, pastelEvoSetting);
                        }

                        //fill the the new document defaults
                        if (!hasErrors)
                        {
                            //create a new instance of the defaults helper
                            InvoicingDefaultsHelper defaultsHelper = new InvoicingDefaultsHelper(zalvoviaDataSet, pastelEvoSetting, true);

                            //load the invoicing defaults for the selected filter parameters
                            defaultsHelper.LoadInvoicingDefaults(pastelUserID, salesManCode, costCode, multiStoreCode, taxRateNumber);

                            //check for error
                            if (defaultsHelper.InvoicingDefaultsInstance.Response.RequestSuccessful)
                            {
                                //set the defaults model in the new document model instance
                                instance.DefaultsInstance = defaultsHelper.InvoicingDefaultsInstance;
                                // Cleared for the same reason as in the helpers: the outer
                                // Response set next is the one that reports success.
                                instance.DefaultsInstance.Response = null;

                                //set request status to true
                                instance.Response = new ResponseStatus() { RequestSuccessful = true };
                            }
                            else
                            {
                                //set the response and indicate that an error occured
                                instance.Response = new ResponseStatus() { ResponseError = defaultsHelper.InvoicingDefaultsInstance.Response.ResponseError };
                            }
                        }
                    }
                }
            }
            else
            {
                //set error message
                instance.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // Only the path that completes the defaults step sets RequestSuccessful to true; an
            // earlier failure returns the error from the setting or from a helper.
            return instance;
        }
        #endregion
        //Post Methods
        #region Post Methods
        [HttpPost]
        [Route("{dataSetCode}/{userID:int}/{saveOnly:bool}")]
        public ResponseStatus Post(string dataSetCode, int userID, bool saveOnly, DocumentHeaderModel documentModel)
        {
            // Saves a document posted in the request body under the given user ID.
            var zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus instance = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                //Switch Third-party interface
                switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
                {
                    case EnumThirdPartyInterface.Pastel:
                        //Save document in Pastel database file
                        var pastelDocumentHeaderTable = new PastelDBContext.Classes.PastelHistoryHeaderTable(zalvoviaDataSet.PastelPath, false);
                        // The Pastel update takes no saveOnly argument, so that flag affects only
                        // Evolution data sets.
                        instance = pastelDocumentHeaderTable.UpdateDocument(documentModel, userID);
                        break;

                    case EnumThirdPartyInterface.Evolution:
                        var pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
                        if (pastelEvoSetting.Response.RequestSuccessful)
                        {
                            //save document in Pastel Evolution database
                            var evoDocumentTable = new EvolutionDBContext.Classes.EvolutionDocumentTable(pastelEvoSetting, true);
                            instance = evoDocumentTable.UpdateDocument(documentModel, userID, saveOnly);
                        }
                        else
                        {
                            //set the error response
                            instance = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
                        }
                        break;
                }
            }
            else
            {
                //set the error response
                instance = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            // The returned ResponseStatus comes directly from the table's update or from the error
            // helpers; an interface matching neither case returns the new, unset ResponseStatus.
            return instance;
        }
        #endregion
    }
}
