using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// Name of a status category for a person; ID starts at 0.
    /// </summary>
    public class PersonStatusDescModel
    {
        public PersonStatusDescModel()
        {
            ID = 0;
            Description = "";
            Response = null;
        }

        public int ID { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for status descriptions; the list starts empty and Response stays null.
    /// </summary>
    public class PersonStatusDescModels
    {
        public PersonStatusDescModels()
        {
            PersonStatusDescModelList = new List<PersonStatusDescModel>();
            Response = null;
        }

        public List<PersonStatusDescModel> PersonStatusDescModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
