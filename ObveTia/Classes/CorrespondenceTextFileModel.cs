/*
 * Pairs a correspondence record with the text of its file and a user list. The record and the list
 * start null, FileContents starts as "" and Response starts null.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CorrespondenceTextFileModel
    {
        public CorrespondenceTextFileModel()
        {
            this.CorrespondenceRecord = null;
            this.FileContents = "";
            this.ZalvoviaUsers = null;
            this.Response = null;
        }

        public CorrespondenceModel CorrespondenceRecord { get; set; }
        public String FileContents { get; set; }
        public List<ZalvoviaUserModel> ZalvoviaUsers { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
