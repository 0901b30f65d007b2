/*
 * Wraps a list of items with a status; the list starts empty rather than null, and Response starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class AvailableItems
    {
        public AvailableItems()
        {
            this.ItemList = new List<Item>();
            this.Response = null;
        }

        public List<Item> ItemList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
