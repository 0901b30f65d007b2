using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A user from the accounting system. ID starts at -1 to mark an unset user.
    /// </summary>
    public class PastelUserModel
    {
        public PastelUserModel()
        {
            ID = -1;
            Description = "";
            Blocked = false;
            Response = null;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public bool Blocked { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for these users; the list starts empty and Response stays null.
    /// </summary>
    public class PastelUserModels
    {
        public PastelUserModels()
        {
            PastelUserModelList = new List<PastelUserModel>();
            Response = null;
        }

        public List<PastelUserModel> PastelUserModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
