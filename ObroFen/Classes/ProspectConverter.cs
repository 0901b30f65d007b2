/*
 * Turns a prospect into a customer and moves the prospect's related data across.
 * ConvertProsectToCustomer drives the whole sequence: it confirms the "Zalvovia" user exists,
 * imports the prospect as a customer (only Pastel Accounting is handled), saves customer details,
 * copies contacts and writes a conversion log. Only if that log gets an ID does it go on to
 * transfer correspondence records and files, remap flagged-note references and delete the
 * prospect. The customer code, the log ID and a shared customer correspondence table are held in
 * fields set along the way, so the private steps depend on running in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeldeMex.Relations;
using SeldeMex.DBModelsRelations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.General;
using PastelDBContext.Classes;

namespace ObroFen.Classes
{
    public class ProspectConverter
    {
        private const string RELATIONS_ZALVOVIA_USER_NAME = "Zalvovia";
        /// <summary>
        /// Filled in the constructor, before any conversion step runs. It stays an empty list when
        /// the lookup fails or the prospect has no contacts.
        /// </summary>
        private List<AdditionalEmailModel> _prospectContacts;
        /// <summary>
        /// Created in ConvertProsectToCustomer and shared by SaveCustomerCorrRecord and
        /// FinalizeProcess. It is closed at the end of ConvertProsectToCustomer, so those methods
        /// must only run inside that call.
        /// </summary>
        private CorrespondenceTable _customerCorrTable;
        private ZalvoviaDataSet _relationsDataSet;
        private ZalvoviaUserModel _relationsUser;
        private ProspectModel _prospect;
        /// <summary>
        /// Stays 0 until SaveProspConversionLog succeeds. A value of 0 stops correspondence
        /// transfer and prospect deletion, and the value ties every correspondence log row to this
        /// conversion.
        /// </summary>
        private int _conversionLogID;
        /// <summary>
        /// Empty until ImportCustomer returns the new customer code. Every customer-side save and
        /// every copied file name uses it.
        /// </summary>
        private string _custCode;

        public ProspectConverter(ProspectModel prospect, ZalvoviaDataSet relationsDataSet)
        {
            _prospectContacts = new List<AdditionalEmailModel>();
            _relationsDataSet = relationsDataSet;
            _prospect = prospect;
            _conversionLogID = 0;
            _custCode = "";
            // Contacts are read here, so contacts added to the prospect after construction are not
            // transferred.
            LoadProspectContactList();
        }

        private void LoadProspectContactList()
        {
            AdditionalEmailTable contactTable = new AdditionalEmailTable(EnumPersonType.Prospect, _relationsDataSet);
            AdditionalEmailModels contactList = contactTable.GetAllContactPersons(_prospect.Code);
            if (contactList.Response.RequestSuccessful && contactList.AdditionalModelList.Count > 0)
            {
                _prospectContacts = contactList.AdditionalModelList;
            }
        }

        private void LoadRelationsZalvoviaUser()
        {
            ZalvoviaUserTableRelations userTable = new ZalvoviaUserTableRelations(_relationsDataSet) { KeepConnectionOpen = false };
            _relationsUser = userTable.GetZalvoviaUserByUserName(RELATIONS_ZALVOVIA_USER_NAME);
        }

        /// <summary>
        /// Only Pastel Accounting is handled. For any other interface the method returns a new
        /// ResponseStatus untouched, and ConvertProsectToCustomer continues only if that status
        /// reports success and carries a non-empty NewRecordCode.
        /// </summary>
        private ResponseStatus ImportCustomer()
        {
            ResponseStatus output = new ResponseStatus();
            switch ((EnumThirdPartyInterface)_relationsDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelCustomerTable pastelCustomerTable = new PastelCustomerTable(_relationsDataSet.PastelPath, false);
                    output = pastelCustomerTable.ImportFromProspect(_prospect);
                    break;
            }
            return output;
        }

        /// <summary>
        /// Loads any existing details for the new customer code. When there are none, a new record
        /// is started with today's date and the Zalvovia user's ID as the first contact. Prospect
        /// values are copied only when the prospect details belong to this prospect, that is, when
        /// ProspCode matches.
        /// </summary>
        private void SaveCustomerDetails()
        {
            CustomerTableRelations customerTable = new CustomerTableRelations(_relationsDataSet);
            ProspectDetailsRelations prospectDetails = _prospect.ProspectDetailsInstance;

            CustomerDetailsRelations customerDetails;
            CustomerModel customer = new CustomerModel { Code = _custCode };
            customerTable.LoadSingleCustomerDetails(customer);
            if (customer.CustomerDetailsRelationsInstance == null)
            {
                customerDetails = new CustomerDetailsRelations
                {
                    CustCode = _custCode,
                    FirstContactDate = DateTime.Now.Date,
                    FirstContactUserID = _relationsUser.ID
                };
            }
            else
            {
                customerDetails = customer.CustomerDetailsRelationsInstance;
            }

            if (prospectDetails != null && prospectDetails.ProspCode == _prospect.Code)
            {
                // The ID number is cleared first and then taken from the prospect only when it is
                // non-empty and IDNumberExists reports false for it. An ID number already in use
                // therefore leaves this customer with an empty one, even if the customer had one
                // before.
                customerDetails.IDNumber = "";
                if (prospectDetails.IDNumber.Length > 0 && !customerTable.IDNumberExists(prospectDetails.IDNumber, _custCode))
                {
                    customerDetails.IDNumber = prospectDetails.IDNumber;
                }

                customerDetails.Website = _prospect.ProspectDetailsInstance.Website;

                customerDetails.EmailSMSOption = _prospect.ProspectDetailsInstance.EmailSMSOption;

                //merge flagged users
                if (prospectDetails.FlaggedUser.Length > 0)
                {
                    // Both lists are split on commas and trimmed, prospect names missing from the
                    // customer list are added once each, and the result is sorted. For example,
                    // prospect "bob, amy" and customer "amy,carl" give "amy,bob,carl".
                    List<string> flaggedUsers = prospectDetails.FlaggedUser.Split(',').Select(c => c.Trim()).ToList();
                    List<string> existingFlaggedUsers = new List<string>();
                    if (customerDetails.FlaggedUser.Length > 0)
                    {
                        existingFlaggedUsers = customerDetails.FlaggedUser.Split(',').Select(c => c.Trim()).ToList();
                    }
                    if (flaggedUsers.Count > 0)
                    {
                        foreach (string user in flaggedUsers)
                        {
                            if (!existingFlaggedUsers.Contains(user))
                            {
                                existingFlaggedUsers.Add(user);
                            }
                        }
                    }
                    if (existingFlaggedUsers.Count > 0)
                    {
                        existingFlaggedUsers.Sort();
                        customerDetails.FlaggedUser = string.Join(",", existingFlaggedUsers);
                    }
                }
            }

            // Runs whether or not prospect details were applied, so the customer always gets at
            // least the first-contact details.
            customerTable.SaveCustomerDetails(_custCode, customerDetails);
            customerTable.CloseConnection();
        }

        /// <summary>
        /// The log's new record ID becomes _conversionLogID. If the save fails, the ID stays 0 and
        /// ConvertProsectToCustomer skips correspondence transfer and prospect deletion.
        /// </summary>
        private void SaveProspConversionLog()
        {
            DBProspConversionLog conversionLog = new DBProspConversionLog
            {
                SourceProspCode = _prospect.Code,
                DestPersonCode = _custCode,
                DestPersonType = EnumPersonType.Customer,
                OperationTimeStamp = DateTime.Now,
                UserID = _relationsUser.ID
            };

            ProspConversionLogTable convLogTable = new ProspConversionLogTable(_relationsDataSet);
            ResponseStatus response = convLogTable.SaveProspConversionLog(conversionLog);

            if (response.RequestSuccessful)
            {
                _conversionLogID = response.NewRecordID;
            }

        }

        /// <summary>
        /// For each prospect record, a customer record is saved first so that its new ID can name
        /// the copied file. Blank records have no file. Email attachments are handled only after
        /// the main file copies successfully, and the original is moved to backup only after that
        /// copy. Every record is logged with both outcome flags, whatever happened.
        /// </summary>
        private void TransferCorrespondence()
        {
            CorrespondenceTable prospectCorrTable = new CorrespondenceTable(EnumPersonType.Prospect, _relationsDataSet) { KeepConnectionOpen = false };
            CorrespondenceModels prospectCorr = prospectCorrTable.GetAllCorrespondence(_prospect.Code, false);
            if (prospectCorr.Response.RequestSuccessful && prospectCorr.CorrespondenceModelList.Count > 0)
            {
                // The backup folder is created once per conversion, before the loop, and every
                // moved file and attachment goes into it.
                string backupPath = CheckBackupFolders();

                foreach (CorrespondenceModel prospectCorrRecord in prospectCorr.CorrespondenceModelList)
                {
                    bool backupSuccess = false;
                    bool copySuccess = false;
                    int newCorrRecordID = SaveCustomerCorrRecord(prospectCorrRecord);
                    if (prospectCorrRecord.CorrespondenceType != EnumCorrespondenceType.Blank)
                    {
                        copySuccess = CopyCorrespondenceFile(prospectCorrRecord.FileName, _custCode, newCorrRecordID);
                        if (copySuccess)
                        {
                            if (prospectCorrRecord.CorrespondenceType == EnumCorrespondenceType.Email)
                            {
                                // Must run before BackupProspectCorrFile, because it reads the
                                // email file from the Mail folder to find attachment names, and
                                // the backup step moves that file away.
                                CopyEmailAttachments(prospectCorrRecord.FileName, prospectCorrRecord.ID, newCorrRecordID, backupPath);
                            }

                            backupSuccess = BackupProspectCorrFile(prospectCorrRecord.FileName, backupPath);
                        }
                    }

                    //log prospect correspondence details
                    LogProspCorrConversion(prospectCorrRecord, newCorrRecordID, backupSuccess, copySuccess);
                }

                // Removes the per-conversion backup folder when nothing was moved into it.
                CheckBackupFolderFiles(backupPath);
            }
        }

        private string CheckBackupFolders()
        {
            // The folder is CorrespondencePath + "Mail\\ProspectBackup\\" + prospect code + a
            // 14-digit yyyyMMddHHmmss stamp + "\\". A code of P001 gives a folder named P001
            // followed directly by the stamp, inside ProspectBackup.
            string backupPath = _relationsDataSet.CorrespondencePath + "Mail\\ProspectBackup\\";
            if (!System.IO.Directory.Exists(backupPath))
            {
                System.IO.Directory.CreateDirectory(backupPath);
            }
            backupPath += _prospect.Code + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "\\";
            if (!System.IO.Directory.Exists(backupPath))
            {
                System.IO.Directory.CreateDirectory(backupPath);
            }
            return backupPath;
        }

        private void CheckBackupFolderFiles(string backupPath)
        {
            // The trailing backslash is removed before listing. The folder is deleted only when it
            // holds no files, and Directory.Delete without the recursive flag throws if the folder
            // still has subfolders.
            backupPath = backupPath.Substring(0, backupPath.Length - 1);
            if (System.IO.Directory.GetFiles(backupPath).Count() == 0)
            {
                System.IO.Directory.Delete(backupPath);
            }
        }

        /// <summary>
        /// Copies the prospect record's fields to a new customer record and returns the new ID,
        /// which is 0 when the save fails. For InternalSupport notes, "Flagged Prospect Note" in
        /// the subject becomes "Flagged Customer Note", and FlaggedItemID is kept, or set to
        /// "CustSup" when empty. A kept FlaggedItemID still holds a prospect-side record ID until
        /// FixCustCorrFlagNotes remaps it.
        /// </summary>
        private int SaveCustomerCorrRecord(CorrespondenceModel prospectCorr)
        {
            CorrespondenceModel record = new CorrespondenceModel();
            string subject = prospectCorr.Subject;
            int newCorrRecordID = 0;
            string newCorrFileName = "";

            record.RecordedDate = prospectCorr.RecordedDate;
            record.RecordedTime = prospectCorr.RecordedTime;
            record.CustCode = _custCode;
            record.Employee = prospectCorr.Employee;
            record.Read = prospectCorr.Read;
            record.RequestedBy = prospectCorr.RequestedBy;
            record.FlaggedUser = prospectCorr.FlaggedUser;
            record.FlagPriority = prospectCorr.FlagPriority;
            record.CorrespondenceType = prospectCorr.CorrespondenceType;

            if (prospectCorr.CorrespondenceType == EnumCorrespondenceType.InternalSupport)
            {
                if (subject.Contains("Flagged Prospect Note"))
                {
                    subject = subject.Replace("Flagged Prospect Note", "Flagged Customer Note");
                }

                if (prospectCorr.FlaggedItemID.Length > 0)
                {
                    record.FlaggedItemID = prospectCorr.FlaggedItemID;
                }
                else
                {
                    record.FlaggedItemID = "CustSup";
                }
            }

            record.Subject = subject;
            record.IsText = prospectCorr.IsText;
            ResponseStatus response = _customerCorrTable.SaveCorrespondence(record, _custCode);

            if (response.RequestSuccessful)
            {
                newCorrRecordID = response.NewRecordID;
                if (record.CorrespondenceType != EnumCorrespondenceType.Blank)
                {
                    // Non-blank records take the name <newID><custCode> plus the source file's
                    // extension, the same name CopyCorrespondenceFile builds, or .txt when the
                    // source has none.
                    string extension = System.IO.Path.GetExtension(prospectCorr.FileName);
                    newCorrFileName = newCorrRecordID.ToString() + _custCode + (extension.Length > 0 ? extension : ".txt");
                }
                else
                {
                    newCorrFileName = prospectCorr.FileName;
                }
            }
            _customerCorrTable.UpdateCorrespondenceFileName(newCorrRecordID, newCorrFileName);

            return newCorrRecordID;
        }

        /// <summary>
        /// The target name is new ID + person code + source extension, so record 57 for customer
        /// C100 copied from "12P001.eml" becomes "57C100.eml". A missing source returns false.
        /// File.Copy here does not overwrite, so an existing target throws, and the exception is
        /// not caught in this method. Success is judged by the target existing afterwards.
        /// </summary>
        private bool CopyCorrespondenceFile(string sourceFileName, string personCode, int newCorrRecordID)
        {
            string sourceFilePath = _relationsDataSet.CorrespondencePath + "Mail\\" + sourceFileName;
            bool copySuccess = false;
            if (System.IO.File.Exists(sourceFilePath))
            {
                string copyFileName = newCorrRecordID.ToString() + personCode + System.IO.Path.GetExtension(sourceFilePath);
                string copyFilePath = _relationsDataSet.CorrespondencePath + "Mail\\" + copyFileName;
                System.IO.File.Copy(sourceFilePath, copyFilePath);
                copySuccess = System.IO.File.Exists(copyFilePath);
            }

            return copySuccess;
        }

        /// <summary>
        /// Attachments are stored as "PROSP" + prospect record ID + name. Each one found is copied
        /// to new ID + name and then moved into the backup folder. For example, prospect record 12
        /// with "a.pdf" gives "PROSP12a.pdf" copied to "57a.pdf", and the original moved to
        /// backupPath + "PROSP12a.pdf".
        /// </summary>
        private void CopyEmailAttachments(string sourceFileName, int prospCorrRecordID, int newCorrRecordID, string backupPath)
        {
            string mailPath = _relationsDataSet.CorrespondencePath + "Mail\\";
            string attachmentPath = _relationsDataSet.CorrespondencePath + "Mail\\Attachments\\";

            FileHelper fileHelper = new FileHelper(mailPath, sourceFileName);
            string emailFileContent = fileHelper.GetCorrTextFileContents();

            // An empty LastError means the read succeeded. A missing email file skips attachments
            // without any error being recorded.
            if (fileHelper.LastError.Length == 0)
            {
                CorrespondenceEmailSMSFileHelper fileContents = new CorrespondenceEmailSMSFileHelper(emailFileContent);
                CorrespondenceEmailSMSFileModel emailFileModel = fileContents.GetCorrEmailSMSFileModel();
                if (emailFileModel.Response.RequestSuccessful && emailFileModel.AttachmentFileNamesList.Count > 0)
                {
                    foreach (string attachFileName in emailFileModel.AttachmentFileNamesList)
                    {
                        string prospAttachmentPath = attachmentPath + "PROSP" + prospCorrRecordID.ToString() + attachFileName;
                        if (System.IO.File.Exists(prospAttachmentPath))
                        {
                            string newAttachmentPath = attachmentPath + newCorrRecordID.ToString() + attachFileName;
                            System.IO.File.Copy(prospAttachmentPath, newAttachmentPath);

                            string backupAttachmentPath = backupPath + "PROSP" + prospCorrRecordID.ToString() + attachFileName;
                            System.IO.File.Move(prospAttachmentPath, backupAttachmentPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves rather than copies, so after a successful backup the prospect's file is no longer
        /// in the Mail folder. A missing source returns false.
        /// </summary>
        private bool BackupProspectCorrFile(string sourceFileName, string backupPath)
        {
            string sourceFilePath = _relationsDataSet.CorrespondencePath + "Mail\\" + sourceFileName;

            string destFilePath = backupPath + sourceFileName;
            bool backupSuccess = false;
            if (System.IO.File.Exists(sourceFilePath))
            {
                System.IO.File.Move(sourceFilePath, destFilePath);
                backupSuccess = System.IO.File.Exists(destFilePath);
            }

            return backupSuccess;
        }

        /// <summary>
        /// Writes one log row that links the prospect record ID to its new customer record ID under
        /// _conversionLogID, which is the row GetNewCorrIDFromLog reads later. The row stores the
        /// prospect's original subject and FlaggedItemID, not the reworded ones.
        /// </summary>
        private void LogProspCorrConversion(CorrespondenceModel prospectCorr, int newCorrRecordID, bool backupSuccess, bool copySuccess)
        {
            ProspConversionCorrLogTable corrLogTable = new ProspConversionCorrLogTable(_relationsDataSet) { KeepConnectionOpen = false };

            DBProspConversionCorrLog corrLog = new DBProspConversionCorrLog
            {
                ConversionOpID = _conversionLogID,
                SourceProspCorrID = prospectCorr.ID,
                DestCorrID = newCorrRecordID,
                Date = prospectCorr.RecordedDate,
                Time = prospectCorr.RecordedTime,
                Type = CorrespondenceTypeHelper.GetCorrespondenceTypeString(prospectCorr.CorrespondenceType),
                Subject = prospectCorr.Subject,
                ProspCode = prospectCorr.ProspCode,
                Employee = prospectCorr.Employee,
                FileName = prospectCorr.FileName,
                Read = prospectCorr.Read,
                RequestedBy = prospectCorr.RequestedBy,
                FlagedUser = prospectCorr.FlaggedUser,
                FlagPriority = prospectCorr.FlagPriority,
                FlaggedItemId = prospectCorr.FlaggedItemID,
                IsText = prospectCorr.IsText,
                FileBackupSuccess = backupSuccess,
                FileTransferSuccess = copySuccess
            };
            corrLogTable.SaveProspConversionCorrLog(corrLog);
        }

        /// <summary>
        /// Re-reads the customer's correspondence, now including the transferred records, so that
        /// their flag references can be remapped.
        /// </summary>
        private void FinalizeProcess()
        {
            CorrespondenceModels prospectCorr1 = _customerCorrTable.GetAllCorrespondence(_custCode, false);
            if (prospectCorr1.Response.RequestSuccessful && prospectCorr1.CorrespondenceModelList.Count > 0)
            {
                FixCustCorrFlagNotes(prospectCorr1.CorrespondenceModelList);
            }
        }

        /// <summary>
        /// InternalSupport records whose FlaggedItemID is non-empty and not "CustSup" still point
        /// at a prospect record ID, which is mapped through the log to the new customer record ID.
        /// For example, a note flagging prospect record 12 that was logged as new record 57 gets
        /// FlaggedItemID 57. Values that TryParseInt turns into 0, and IDs with no logged
        /// destination, are left unchanged.
        /// </summary>
        private void FixCustCorrFlagNotes(List<CorrespondenceModel> customerCorrList)
        {
            foreach (CorrespondenceModel prospectCorrRecord in customerCorrList)
            {
                if (prospectCorrRecord.CorrespondenceType == EnumCorrespondenceType.InternalSupport && prospectCorrRecord.FlaggedItemID.Length > 0 && prospectCorrRecord.FlaggedItemID != "CustSup")
                {
                    int flaggedItemID = TryParseHelper.TryParseInt(prospectCorrRecord.FlaggedItemID);
                    if (flaggedItemID != 0)
                    {
                        int newCorrRecordID = GetNewCorrIDFromLog(flaggedItemID);
                        if (newCorrRecordID != 0)
                        {
                            _customerCorrTable.UpdateCorrespondenceFlaggedItemID(prospectCorrRecord.ID, newCorrRecordID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the log row for this conversion and source prospect record and returns its
        /// DestCorrID, or 0 when that is 0.
        /// </summary>
        private int GetNewCorrIDFromLog(int flaggedItemID)
        {
            int newRecordID = 0;
            ProspConversionCorrLogTable logTable = new ProspConversionCorrLogTable(_relationsDataSet);
            DBProspConversionCorrLog record = logTable.GetProspConversionCorrLog(_conversionLogID, flaggedItemID);
            if (record.DestCorrID != 0)
            {
                newRecordID = record.DestCorrID;
            }
            return newRecordID;
        }

        /// <summary>
        /// The result of the delete is not checked.
        /// </summary>
        private void DeleteProspect()
        {
            ProspectTable prospectTable = new ProspectTable(_relationsDataSet);

            prospectTable.DeleteProspect(_prospect.Code);
        }

        /// <summary>
        /// Saves each prospect contact that CustomerContactExists does not match. A prospect
        /// default contact stays default only when the customer has no default yet, and only the
        /// first such contact does. Each saved contact is added to the comparison list, so a later
        /// identical prospect contact is skipped. Save results are not checked.
        /// </summary>
        private void TransferAdditionalContacts()
        {
            if (_prospectContacts.Count > 0)
            {
                AdditionalEmailTable contactTable = new AdditionalEmailTable(EnumPersonType.Customer, _relationsDataSet);

                List<AdditionalEmailModel> customerAdditionalPersons = new List<AdditionalEmailModel>();
                AdditionalEmailModels existingContacts = contactTable.GetAllContactPersons(_custCode);
                if (existingContacts.Response.RequestSuccessful && existingContacts.AdditionalModelList.Count > 0)
                {
                    customerAdditionalPersons = existingContacts.AdditionalModelList;
                }

                bool canSaveDefault = !(customerAdditionalPersons.Any(c => c.Default));
                foreach (AdditionalEmailModel prospectContact in _prospectContacts)
                {
                    if (!CustomerContactExists(prospectContact, customerAdditionalPersons))
                    {
                        AdditionalEmailModel customerContact = new AdditionalEmailModel
                        {
                            CustCode = _custCode,
                            EmailAddress = prospectContact.EmailAddress,
                            PersonDesc = prospectContact.PersonDesc,
                            Position = prospectContact.Position,
                            Cell = prospectContact.Cell,
                            Remarks = prospectContact.Remarks
                        };
                        if (prospectContact.Default && canSaveDefault)
                        {
                            customerContact.Default = true;
                            canSaveDefault = false;
                        }
                        else
                        {
                            customerContact.Default = false;
                        }
                        customerContact.IdNumber = prospectContact.IdNumber;
                        customerContact.Telephone = prospectContact.Telephone;
                        customerContact.Fax = prospectContact.Fax;
                        customerContact.Address1 = prospectContact.Address1;
                        customerContact.Address2 = prospectContact.Address2;
                        customerContact.Address3 = prospectContact.Address3;
                        customerContact.Address4 = prospectContact.Address4;
                        customerContact.Address5 = prospectContact.Address5;

                        contactTable.SaveContactPerson(customerContact);
                        customerAdditionalPersons.Add(customerContact);
                    }
                }
            }
        }

        /// <summary>
        /// A match requires all eight compared fields to be equal: email, description, position,
        /// cell, remarks, ID number, telephone and fax. Addresses and the Default flag are not
        /// compared, so contacts that differ only in those count as existing. recordFieldLength
        /// must equal the number of comparisons below.
        /// </summary>
        private bool CustomerContactExists(AdditionalEmailModel prospectContact, List<AdditionalEmailModel> customerContacts)
        {
            int recordFieldLength = 8;
            int recordedFields;
            bool recordExists = false;

            if (customerContacts.Count > 0)
            {
                foreach (AdditionalEmailModel customerRecord in customerContacts)
                {
                    recordedFields = 0;

                    if (prospectContact.EmailAddress == customerRecord.EmailAddress) { recordedFields++; }
                    if (prospectContact.PersonDesc == customerRecord.PersonDesc) { recordedFields++; }
                    if (prospectContact.Position == customerRecord.Position) { recordedFields++; }
                    if (prospectContact.Cell == customerRecord.Cell) { recordedFields++; }
                    if (prospectContact.Remarks == customerRecord.Remarks) { recordedFields++; }
                    if (prospectContact.IdNumber == customerRecord.IdNumber) { recordedFields++; }
                    if (prospectContact.Telephone == customerRecord.Telephone) { recordedFields++; }
                    if (prospectContact.Fax == customerRecord.Fax) { recordedFields++; }

                    if (recordedFields == recordFieldLength)
                    {
                        recordExists = true;
                        break;
                    }
                }
            }

            return recordExists;
        }

        /// <summary>
        /// Returns the import's response, or a response with ResponseError set when the inputs or
        /// the Zalvovia user are missing. The steps after the import do not change that response,
        /// so its success reflects only the import.
        /// </summary>
        public ResponseStatus ConvertProsectToCustomer()
        {
            ResponseStatus response = new ResponseStatus();
            if (_prospect != null && _relationsDataSet != null)
            {
                LoadRelationsZalvoviaUser();

                // Conversion needs the "Zalvovia" user, whose ID is stamped on the details and
                // logs.
                if (_relationsUser.Response.RequestSuccessful && _relationsUser.UserName == RELATIONS_ZALVOVIA_USER_NAME)
                {
                    _customerCorrTable = new CorrespondenceTable(EnumPersonType.Customer, _relationsDataSet);
                    response = ImportCustomer();

                    // The import must report success and return a new customer code, because every
                    // later step writes under that code.
                    if (response.RequestSuccessful && response.NewRecordCode.Length > 0)
                    {
                        _custCode = response.NewRecordCode;
                        SaveCustomerDetails();
                        TransferAdditionalContacts();
                        SaveProspConversionLog();
                        if (_conversionLogID != 0)
                        {
                            TransferCorrespondence();
                            FinalizeProcess();
                            // The prospect is deleted only once the conversion log is saved and
                            // its correspondence has been transferred.
                            DeleteProspect();
                        }
                    }
                    // Closed whether or not the import succeeded, since the table was opened
                    // before the import ran.
                    _customerCorrTable.CloseConnection();
                }
                else
                {
                    response.ResponseError = "Zalvovia User not found in Prospect dataset.";
                }
            }
            else
            {
                response.ResponseError = "Prospect information not set.";
            }

            return response;
        }
    }
}
