/*
 * Gives one inventory item's exclusive and inclusive selling price, plus per-warehouse prices in a
 * list the constructor creates empty; strings start empty and prices zero.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventorySellingPriceModel
    {
        public InventorySellingPriceModel()
        {
            InventoryItemCode = "";
            InventoryItemDesc = "";
            ExclPrice = 0;
            InclPrice = 0;
            WarehouseSellingPrices = new List<WarehouseSellingPriceModel>();
        }

        public string InventoryItemCode { get; set; }
        public string InventoryItemDesc { get; set; }
        public double ExclPrice { get; set; }
        public double InclPrice { get; set; }

        public List<WarehouseSellingPriceModel> WarehouseSellingPrices { get; set; }
    }
}
