/*
 * Holds one warehouse's stock on hand, on purchase order and on sales order. Quantities are
 * doubles, so fractional amounts fit. The constructor starts strings empty and quantities at 0.
 */
namespace ObveTia.Classes
{
    public class WarehouseStockModel
    {
        //Constructors
        public WarehouseStockModel()
        {
            WarehouseCode = "";
            WarehouseDesc = "";
            QtyOnHand = 0;
            QtyOnPurchaseOrder = 0;
            QtyOnSalesOrder = 0;
        }

        //Attributes
        public string WarehouseCode { get; set; }
        public string WarehouseDesc { get; set; }
        public double QtyOnHand { get; set; }
        public double QtyOnPurchaseOrder { get; set; }
        public double QtyOnSalesOrder { get; set; }
    }
}
