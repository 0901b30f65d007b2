/*
 * Gathers the parts of one email or SMS linked to a correspondence record: a sender and recipient
 * addresses, a subject, body text, attachment file names and a user list.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CorrespondenceEmailSMSFileModel
    {
        public CorrespondenceEmailSMSFileModel()
        {
            // The record and every list start null rather than empty, so callers must check for
            // null before iterating or adding.
            this.CorrespondenceRecord = null;
            this.ToAddressList = null;
            this.CCAddressList = null;
            this.BCCAddressList = null;
            this.Subject = "";
            this.AttachmentFileNamesList = null;
            this.BodyText = "";
            this.HTMLBodyContent = false;
            this.ZalvoviaUsers = null;
            this.Response = null;
        }

        public CorrespondenceModel CorrespondenceRecord { get; set; }
        /// <summary>
        /// FromAddress is not set by the constructor, so it starts null while Subject and BodyText
        /// start as "".
        /// </summary>
        public String FromAddress { get; set; }
        public List<String> ToAddressList { get; set; }
        public List<String> CCAddressList { get; set; }
        public List<String> BCCAddressList { get; set; }
        public String Subject { get; set; }
        public List<String> AttachmentFileNamesList { get; set; }
        public String BodyText { get; set; }
        public Boolean HTMLBodyContent { get; set; }
        public List<ZalvoviaUserModel> ZalvoviaUsers { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
