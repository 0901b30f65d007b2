/*
 * Pairs an InventoryModel list, created empty, with a MultiStoreModel list and a Response that
 * both start null, so callers must create or check them.
 */
using ObveTia.Interfaces;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventoryModels
    {
        public InventoryModels()
        {
            InventoryModelList = new List<InventoryModel>();
            MultiStoreModelList = null;
            Response = null;
        }

        public List<InventoryModel> InventoryModelList { get; set; }
        public List<MultiStoreModel> MultiStoreModelList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
