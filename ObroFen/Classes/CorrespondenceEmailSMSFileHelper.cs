using ObveTia.Classes;
using System;
using System.Collections.Generic;

namespace ObroFen.Classes
{
    /// <summary>
    /// Contains methods to parse correspondence email/sms files.
    /// </summary>
    public class CorrespondenceEmailSMSFileHelper
    {
        private string _fileContentsProcessing;

        //Content separator, separates different parts of file - From, To, Subject, Attachments and Body.
        private const string CONTENT_SEPARATOR = "**";

        //Address separator, must be character to avoid confusion with CONTENT_SEPARATOR.
        private const char ADDRESS_SEPARATOR = ';';

        //Attachment file names may be separated by the 'old' separator ',' or the 'new' separator ';'.
        //The 'old' separator is checked first, then the 'new' one; with neither the whole value is one file name.
        private const char ATTACHMENT_SEPARATOR_OLD = ',';

        private const char ATTACHMENT_SEPARATOR_NEW = ';';

        /// <summary>
        /// Set only once the "***" prefix is seen. It decides whether a BCC section is read.
        /// </summary>
        private bool _hasBCCMail = false;

        /// <summary>
        /// The contents are consumed front to back by the getters. Use one instance per file, and
        /// call GetCorrEmailSMSFileModel once.
        /// </summary>
        public CorrespondenceEmailSMSFileHelper(string fileContents)
        {
            _fileContentsProcessing = fileContents;
        }

        /// <summary>
        /// Gets the FromAddress and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private string GetFromAddress()
        {
            string fromAddress = "";

            if (_fileContentsProcessing.Length > 0)
            {
                // Each section ends at the first "**" left in the remaining text. With no
                // separator the section is empty and nothing is consumed.
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get FromAddress as string.
                    fromAddress = _fileContentsProcessing.Substring(0, index);

                    //Remove FromAddress from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(index + 3);
                }
            }
            return fromAddress;
        }

        /// <summary>
        /// Gets the To Address List and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private List<string> GetToAddressList()
        {
            var toAddresses = new List<string>();

            if (_fileContentsProcessing.Length > 0)
            {
                // The To section is cut at the next "**". An empty section gives an empty list but
                // is still consumed.
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get ToAdress as a string.
                    string toAddresslist = _fileContentsProcessing.Substring(0, index);

                    if (toAddresslist.Length > 0)
                    {
                        //To Address may be empty.
                        if (toAddresslist.IndexOf(ADDRESS_SEPARATOR) > -1)
                        {
                            //Split the ToAddress on separator and loop through adding to ToAddressList.
                            var toArray = toAddresslist.Split(ADDRESS_SEPARATOR);
                            for (int i = 0; i < toArray.Length; i++)
                            {
                                toAddresses.Add(toArray[i].Trim());
                            }
                        }
                        else
                        {
                            //No Separator, so just add to list.
                            toAddresses.Add(toAddresslist.Trim());
                        }
                    }
                    //Remove ToAddress from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(index + 3);
                }
            }
            return toAddresses;
        }

        /// <summary>
        /// Gets the CC Address List and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private List<string> GetCCAddressList()
        {
            var ccAddresses = new List<string>();

            if (_fileContentsProcessing.Length > 0)
            {
                // The CC section always follows To, whether or not a BCC section exists.
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get CC Adress list as a string.
                    string ccAddressList = _fileContentsProcessing.Substring(0, index);

                    if (ccAddressList.Length > 0)
                    {
                        //CC Address may be empty.
                        if (ccAddressList.IndexOf(ADDRESS_SEPARATOR) > -1)
                        {
                            //Split the CC Address on separator and loop through adding to CC Address list.
                            var ccArray = ccAddressList.Split(ADDRESS_SEPARATOR);
                            for (int i = 0; i < ccArray.Length; i++)
                            {
                                ccAddresses.Add(ccArray[i].Trim());
                            }
                        }
                        else
                        {
                            //No Separator, so just add to list.
                            ccAddresses.Add(ccAddressList.Trim());
                        }
                    }
                    //Remove CC Address from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(index + 3);
                }
            }
            return ccAddresses;
        }

        /// <summary>
        /// Gets the BCC Address List and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private List<string> GetBCCAddressList()
        {
            var bccAddresses = new List<string>();

            if (_fileContentsProcessing.Length > 0)
            {
                // Only called when the file started with "***". Otherwise this section is not
                // expected in the file.
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get BCC Adress list as a string.
                    string bccAddressList = _fileContentsProcessing.Substring(0, index);

                    if (bccAddressList.Length > 0)
                    {
                        //BCC Address may be empty.
                        if (bccAddressList.IndexOf(ADDRESS_SEPARATOR) > -1)
                        {
                            //Split the BCC Address on separator and loop through adding to BCC Address list.
                            var ccArray = bccAddressList.Split(ADDRESS_SEPARATOR);
                            for (int i = 0; i < ccArray.Length; i++)
                            {
                                bccAddresses.Add(ccArray[i].Trim());
                            }
                        }
                        else
                        {
                            //No Separator, so just add to list.
                            bccAddresses.Add(bccAddressList.Trim());
                        }
                    }
                    //Remove BCC Address from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(index + 3);
                }
            }
            return bccAddresses;
        }

        /// <summary>
        /// Gets the Subject and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private string GetSubject()
        {
            string subject = "";

            if (_fileContentsProcessing.Length > 0)
            {
                // The subject must not contain "**", because the first occurrence ends it.
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get Subject as string.
                    subject = _fileContentsProcessing.Substring(0, index);

                    //Remove Subject from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(index + 3);
                }
            }
            return subject;
        }

        /// <summary>
        /// Gets the Attachment Filename List and removes it from the string for further processing.
        /// </summary>
        /// <returns></returns>
        private List<string> GetAttachmentFileNameList()
        {
            var attachments = new List<string>();

            if (_fileContentsProcessing.Length > 0)
            {
                int index = _fileContentsProcessing.IndexOf(CONTENT_SEPARATOR);
                if (index > -1)
                {
                    //Get Attachments (file names) as a string.
                    string attachmentsList = _fileContentsProcessing.Substring(0, index);

                    if (attachmentsList.Length > 0)
                    {
                        //Attachments may be empty.
                        if (attachmentsList.IndexOf(ATTACHMENT_SEPARATOR_OLD) > -1)
                        {
                            //Split the attachments on separator and loop through adding to attachment list.
                            var attachmentArray = attachmentsList.Split(ATTACHMENT_SEPARATOR_OLD);
                            for (int i = 0; i < attachmentArray.Length; i++)
                            {
                                attachments.Add(attachmentArray[i].Trim());
                            }
                        }
                        else if(attachmentsList.IndexOf(ATTACHMENT_SEPARATOR_NEW) > -1)
                        {
                            //Split the attachments on separator and loop through adding to attachment list.
                            var attachmentArray = attachmentsList.Split(ATTACHMENT_SEPARATOR_NEW);
                            for (int i = 0; i < attachmentArray.Length; i++)
                            {
                                attachments.Add(attachmentArray[i].Trim());

                            }
                        }
                        else
                        {
                            //No Separator, so just add to list.
                            attachments.Add(attachmentsList.Trim());
                        }
                    }
                    //Remove Attachments (file names) from string for further processing.
                    _fileContentsProcessing = _fileContentsProcessing.Substring(Math.Min(index + 3, _fileContentsProcessing.Length));
                }
            }
            return attachments;
        }

        /// <summary>
        /// Gets the Body Text.
        /// </summary>
        /// <returns></returns>
        private string GetBodyText()
        {
            //Get body content.
            string bodyContent = "";

            // The body is whatever remains after all the headers. It may contain "**" freely.
            if (_fileContentsProcessing.Length > 0)
            {
                //Get bodyContent as string.
                bodyContent = _fileContentsProcessing.Substring(0, _fileContentsProcessing.Length);
            }
            return bodyContent;
        }

        /// <summary>
        /// Gets the CorrespondenceEmailSMSFileModel.
        /// </summary>
        /// <returns></returns>
        public CorrespondenceEmailSMSFileModel GetCorrEmailSMSFileModel()
        {
            var corrEmailSMSFile = new CorrespondenceEmailSMSFileModel();

            //Check if there is a BCC Address list - signified by '***' at start.
            if (_fileContentsProcessing.StartsWith("***", StringComparison.Ordinal))
            {
                _hasBCCMail = true;
                _fileContentsProcessing = _fileContentsProcessing.Substring(3);
            }

            // The order matters: each getter removes its section from the front, so reordering
            // these calls would misassign the fields.
            corrEmailSMSFile.FromAddress = GetFromAddress();
            corrEmailSMSFile.ToAddressList = GetToAddressList();
            corrEmailSMSFile.CCAddressList = GetCCAddressList();
            if(_hasBCCMail) corrEmailSMSFile.BCCAddressList = GetBCCAddressList();
            corrEmailSMSFile.Subject = GetSubject();
            corrEmailSMSFile.AttachmentFileNamesList = GetAttachmentFileNameList();
            corrEmailSMSFile.BodyText = GetBodyText();
            // This is a case-sensitive check. A body with "<HTML>" is not flagged as HTML.
            corrEmailSMSFile.HTMLBodyContent = corrEmailSMSFile.BodyText.Contains("<html>");

            //Check that minimum info is available - FromAddress, ToAddress and Subject.
            if (corrEmailSMSFile.FromAddress.Length > 0 && corrEmailSMSFile.ToAddressList.Count > 0 && corrEmailSMSFile.Subject.Length > 0)
            {
                corrEmailSMSFile.Response = new ResponseStatus()
                {
                    RequestSuccessful = true
                };
            }
            else
            {
                corrEmailSMSFile.Response = new ResponseStatus()
                {
                    RequestSuccessful = false,
                    ResponseError = "Error parsing file."
                };
            }
            return corrEmailSMSFile;
        }
    }
}
