/*
 * Wraps a list of contacts with a status; the list starts empty, never null, while Response starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class AdditionalEmailModels
    {
        public AdditionalEmailModels()
        {
            this.AdditionalModelList = new List<AdditionalEmailModel>();
            this.Response = null;
        }

        public List<AdditionalEmailModel> AdditionalModelList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
