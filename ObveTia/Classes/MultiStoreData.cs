using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// Warehouse record with a code, a description and a blocked flag; it starts unblocked.
    /// </summary>
    public class MultiStoreModel
    {
        public MultiStoreModel()
        {
            Code = "";
            Description = "";
            Blocked = false;
            Response = null;
        }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Blocked { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for warehouses; the list starts empty and Response stays null.
    /// </summary>
    public class MultiStoreModels
    {
        public MultiStoreModels()
        {
            MultiStoreModelList = new List<MultiStoreModel>();
            Response = null;
        }

        public List<MultiStoreModel> MultiStoreModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
