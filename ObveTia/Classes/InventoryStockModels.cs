/*
 * Wraps InventoryStockModel entries in a list created empty, with a ResponseStatus that starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventoryStockModels
    {
        public InventoryStockModels()
        {
            InventoryStockModelList = new List<InventoryStockModel>();
            Response = null;
        }

        public List<InventoryStockModel> InventoryStockModelList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
