/*
 * Lists InventorySellingPriceModel entries alongside price list names; the price list starts
 * empty, while the name list and Response start null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class InventorySellingPriceModels
    {
        public InventorySellingPriceModels()
        {
            InventorySellingPriceList = new List<InventorySellingPriceModel>();
            PriceListNameList = null;
            Response = null;
        }

        public List<InventorySellingPriceModel> InventorySellingPriceList { get; set; }
        public List<PriceListNameModel> PriceListNameList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
