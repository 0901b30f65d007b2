/*
 * Names one inventory item by code and description and holds its stock per warehouse in a list
 * created empty.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventoryStockModel
    {
        public InventoryStockModel()
        {
            InventoryItemCode = "";
            InventoryItemDesc = "";
            WarehouseStock = new List<WarehouseStockModel>();
        }
        public string InventoryItemCode { get; set; }
        public string InventoryItemDesc { get; set; }
        public List<WarehouseStockModel> WarehouseStock { get; set; }
    }
}
