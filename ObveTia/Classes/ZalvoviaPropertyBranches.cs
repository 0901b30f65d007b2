using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A property branch. It has no constructor, so City and Country start null, not empty.
    /// </summary>
    public class ZalvoviaPropertyBranch
    {
        public int BranchID { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public int VBColor { get; set; }
        public int GenderAllowed { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for branches; the list starts empty and Response stays null.
    /// </summary>
    public class ZalvoviaPropertyBranches
    {
        public ZalvoviaPropertyBranches()
        {
            BranchList = new List<ZalvoviaPropertyBranch>();
            Response = null;
        }

        public List<ZalvoviaPropertyBranch> BranchList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
