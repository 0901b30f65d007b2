/*
 * Holds one inventory item's master data: codes, description, barcode, discount and tax types,
 * several flags and, in the Evo-prefixed fields, warehouse tracking, quantities on hand, on
 * purchase order and on sales order, and a default inclusive selling price. The constructor gives
 * strings empty values and numbers zero. AllowTax and SalesCommission start true, while every
 * other flag starts false.
 */
using ObveTia.Interfaces;

namespace ObveTia.Classes
{
    public class InventoryModel
    {
        public InventoryModel()
        {
            Category = "";
            Code = "";
            Description = "";
            Barcode = "";
            DiscountType = 0;
            Blocked = false;
            Fixed = false;
            ShowQty = false;
            Physical = false;
            UnitSize = "";
            SalesTaxType = 0;
            PurchTaxType = 0;
            AllowTax = true;
            SalesCommission = true;
            SerialItem = false;
            EvoWarehouseTracked = false;
            EvoQtyOnHand = 0;
            EvoQtyOnPurchaseOrder = 0;
            EvoQtyOnSalesOrder = 0;
            EvoDefaultInclSellingPrice = 0;
            Response = null;
        }

        public string Category { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Barcode { get; set; }
        public int DiscountType { get; set; }
        public bool Blocked { get; set; }
        public bool Fixed { get; set; }
        public bool ShowQty { get; set; }
        public bool Physical { get; set; }
        public string UnitSize { get; set; }
        public int SalesTaxType { get; set; }
        public int PurchTaxType { get; set; }
        public bool AllowTax { get; set; }
        public bool SalesCommission { get; set; }
        public bool SerialItem { get; set; }
        public bool EvoWarehouseTracked { get; set; }
        /// <summary>
        /// The quantities are doubles, so fractional amounts can be stored.
        /// </summary>
        public double EvoQtyOnHand { get; set; }
        public double EvoQtyOnPurchaseOrder { get; set; }
        public double EvoQtyOnSalesOrder { get; set; }
        public double EvoDefaultInclSellingPrice { get; set; }
        
        /// <summary>
        /// Starts null in the constructor, so a freshly built item carries no status.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
