/*
 * Links a person code to a status description ID and a status value ID, with a Default flag and a
 * PersonStatusValueModel that starts null, and a list class that holds such links with a
 * ResponseStatus. PersonStatusValueID and the attached model are separate fields, and nothing in
 * this class keeps them matching.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class PersonStatusValueLinkModel
    {
        public PersonStatusValueLinkModel()
        {
            PersonCode = "";
            PersonStatusDescID = 0;
            PersonStatusValueID = 0;
            Default = false;
            PersonStatusValueModelInstance = null;
        }

        public string PersonCode { get; set; }
        public int PersonStatusDescID { get; set; }
        public int PersonStatusValueID { get; set; }
        public bool Default { get; set; }
        public PersonStatusValueModel PersonStatusValueModelInstance { get; set; }
    }

    public class PersonStatusValueLinkModels
    {
        public PersonStatusValueLinkModels()
        {
            PersonStatusValueLinkModelList = new List<PersonStatusValueLinkModel>();
            Response = null;
        }

        public List<PersonStatusValueLinkModel> PersonStatusValueLinkModelList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
