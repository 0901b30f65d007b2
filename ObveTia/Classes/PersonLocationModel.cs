using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A location with a type; ID and LocationType start at 0.
    /// </summary>
    public class PersonLocationModel
    {
        public PersonLocationModel()
        {
            ID = 0;
            Description = "";
            LocationType = 0;
            Response = null;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public int LocationType { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for locations; the list starts empty and Response stays null.
    /// </summary>
    public class PersonLocationModels
    {
        public PersonLocationModels()
        {
            PersonLocationModelList = new List<PersonLocationModel>();
            Response = null;
        }

        public List<PersonLocationModel> PersonLocationModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
