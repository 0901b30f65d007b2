/*
 * Holds one price for an inventory item in one warehouse and price list, keeping item-level and
 * warehouse-level prices side by side, each exclusive and inclusive. A plural class lists such
 * prices with a ResponseStatus. New prices start with empty codes and names, zero IDs, prices and
 * position, and UseItemPricing set to true.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventoryItemSellingPriceModel
    {
        public InventoryItemSellingPriceModel()
        {
            InventoryItemCode = "";
            WarehouseCode = "";
            PriceListNameID = 0;
            PriceListName = "";
            PriceListDesc = "";
            // Defaults to true, while all four prices default to zero.
            UseItemPricing = true;
            ItemPriceExcl = 0;
            ItemPriceIncl = 0;
            WarehousePriceExcl = 0;
            WarehousePriceIncl = 0;
            PriceListPosition = 0;

        }

        public string InventoryItemCode { get; set; }
        public string WarehouseCode { get; set; }
        public int PriceListNameID { get; set; }
        public string PriceListName { get; set; }
        public string PriceListDesc { get; set; }
        public bool UseItemPricing { get; set; }
        public double ItemPriceExcl { get; set; }
        public double ItemPriceIncl { get; set; }
        public double WarehousePriceExcl { get; set; }
        public double WarehousePriceIncl { get; set; }
        public int PriceListPosition { get; set; }
    }

    public class InventoryItemSellingPriceModels
    {
        public InventoryItemSellingPriceModels()
        {
            InventoryItemSellingPrices = new List<InventoryItemSellingPriceModel>();
            // Response starts null, so callers must check it before reading its fields.
            Response = null;
        }

        public List<InventoryItemSellingPriceModel> InventoryItemSellingPrices { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
