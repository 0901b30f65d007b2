using System.Collections.Generic;

namespace ObveTia.Classes
{
    //Used to store information about the Name of the Price Lists
    public class PriceListNameModel
    {
        /// <summary>
        /// ID starts at 0 and Default starts false.
        /// </summary>
        public PriceListNameModel()
        {
            ID = 0;
            Name = "";
            Description = "";
            Default = false;
            Response = null;
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Default { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for price list names; the list starts empty and Response stays null.
    /// </summary>
    public class PriceListNameModels
    {
        public PriceListNameModels()
        {
            PriceListNameModelList = new List<PriceListNameModel>();
            Response = null;
        }

        public List<PriceListNameModel> PriceListNameModelList { get; set; }
        
        public ResponseStatus Response { get; set; }
    }
}
