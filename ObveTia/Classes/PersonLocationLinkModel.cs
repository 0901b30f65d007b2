/*
 * Links a person code to two location IDs, with a PersonLocationModel for each location that
 * starts null, and a list class that holds such links with a ResponseStatus. The IDs and the model
 * objects are set separately, and nothing here keeps LocationOneID matching LocationOneModel, or
 * LocationTwoID matching LocationTwoModel.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class PersonLocationLinkModel
    {
        public PersonLocationLinkModel()
        {
            ID = 0;
            PersonCode = "";
            LocationOneID = 0;
            LocationTwoID = 0;
            LocationOneModel = null;
            LocationTwoModel = null;
        }

        public int ID { get; set; }
        public string PersonCode { get; set; }
        public int LocationOneID { get; set; }
        public int LocationTwoID { get; set; }
        public PersonLocationModel LocationOneModel { get; set; }
        public PersonLocationModel LocationTwoModel { get; set; }
    }

    public class PersonLocationLinkModels
    {
        public PersonLocationLinkModels()
        {
            PersonLocationLinkModelList = new List<PersonLocationLinkModel>();
            Response = null;
        }

        public List<PersonLocationLinkModel> PersonLocationLinkModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
