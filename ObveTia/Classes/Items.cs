using System.Collections.Generic;

namespace ObveTia.Classes
{
    /// <summary>
    /// A rentable or listed item. Text starts empty and numbers start 0; ActiveLease is not set in
    /// the constructor, so it stays null.
    /// </summary>
    public class Item
    {
        public Item()
        {
            Code = "";
            Description = "";
            BranchCity = "";
            BranchColor = 0;
            ItemType = "";
            ShowOnGrid = false;
            CommunalType = 0;
            GenderAllowed = 0;
            SnagListPropertyCategory = 0;
            SnagListPropertyCategoryName = "";
            Response = null;
        }

        public string Code { get; set; }
        public string Description { get; set; }
        public string BranchCity { get; set; }
        public int BranchColor { get; set; }
        public string ItemType { get; set; }
        public bool ShowOnGrid { get; set; }
        public int CommunalType { get; set; }
        public int GenderAllowed { get; set; }
        public int SnagListPropertyCategory { get; set; }
        public string SnagListPropertyCategoryName { get; set; }
        

        // Potentially an active lease for this item (if the item is a property)
        public ActiveLeaseDetails ActiveLease { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }

    /// <summary>
    /// List wrapper for items; the list starts empty and Response stays null.
    /// </summary>
    public class Items
    {
        public Items()
        {
            ItemList = new List<Item>();
            Response = null;
        }

        public List<Item> ItemList { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
