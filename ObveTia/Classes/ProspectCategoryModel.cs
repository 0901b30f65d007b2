using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    /// <summary>
    /// Prospect category used as a contact person category. Code defaults to "0", not an empty
    /// string.
    /// </summary>
    public class ProspectCategoryModel : IContactPersonCategory
    {
        public ProspectCategoryModel()
        {
            Code = "0";
            Description = "";
            Response = null;
        }

        public string Code { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
