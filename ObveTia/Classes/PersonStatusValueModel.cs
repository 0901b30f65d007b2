using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A status value, with its colour stored as an int, that belongs to one status description.
    /// </summary>
    public class PersonStatusValueModel
    {
        public PersonStatusValueModel()
        {
            ID = 0;
            Description = "";
            Color = 0;
            PersonStatusDescID = 0;
            Response = null;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public int Color { get; set; }
        public int PersonStatusDescID { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for status values; the list starts empty and Response stays null.
    /// </summary>
    public class PersonStatusValueModels
    {
        public PersonStatusValueModels()
        {
            PersonStatusValueModelList = new List<PersonStatusValueModel>();
            Response = null;
        }

        public List<PersonStatusValueModel> PersonStatusValueModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
