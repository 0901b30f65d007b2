/*
 * Wraps DocumentHeaderModel entries in a list created empty, with a ResponseStatus that starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class DocumentHeaderModels
    {
        public DocumentHeaderModels()
        {
            DocumentHeaderModelList = new List<DocumentHeaderModel>();
            Response = null;
        }

        public List<DocumentHeaderModel> DocumentHeaderModelList { get; set; }
        public ResponseStatus Response { get; set; }
    }


}
