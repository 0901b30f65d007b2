/*
 * Holds one warehouse's selling price, exclusive and inclusive of tax, with an item-pricing flag.
 * The constructor starts strings empty, prices at 0 and the flag at false.
 */
namespace ObveTia.Classes
{
    public class WarehouseSellingPriceModel
    {
        //Constructors
        public WarehouseSellingPriceModel()
        {
            WarehouseCode = "";
            WarehouseDesc = "";
            UseItemPricing = false;
            ExclPrice = 0;
            InclPrice = 0;
        }

        //Attributes
        public string WarehouseCode { get; set; }
        public string WarehouseDesc { get; set; }
        public bool UseItemPricing { get; set; }
        public double ExclPrice { get; set; }
        public double InclPrice { get; set; }
    }
}
