/*
 * Wraps a list of correspondence entries with a status; the list starts empty, never null, and
 * Response starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CorrespondenceModels
    {
        public CorrespondenceModels()
        {
            this.CorrespondenceModelList = new List<CorrespondenceModel>();
            this.Response = null;
        }

        public List<CorrespondenceModel> CorrespondenceModelList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
