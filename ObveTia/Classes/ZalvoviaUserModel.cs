using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A user account. ID starts at -1, so an unset user does not match an ID of 0.
    /// </summary>
    public class ZalvoviaUserModel
    {
        public ZalvoviaUserModel()
        {
            ID = -1;
            UserName = "";
            FirstName = "";
            Surname = "";
            Response = null;
        }

        public int ID { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for users; the list starts empty and Response stays null.
    /// </summary>
    public class ZalvoviaUserModels
    {
        public ZalvoviaUserModels()
        {
            ZalvoviaUserModelList = new List<ZalvoviaUserModel>();
            Response = null;
        }

        public List<ZalvoviaUserModel> ZalvoviaUserModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
