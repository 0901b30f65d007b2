// Stands in for the Evolution SDK's order documents (the SDK is not served here). They can only be saved or
// processed over a licensed company connection, which can never be made (DatabaseContext.SetLicense always
// refuses), so Save() and Process() throw; a new document only holds what is set on it.
using System;
using System.Collections.Generic;

namespace Pastel.Evolution
{
    public enum TaxMode
    {
        Inclusive
    }

    /// <summary>A document's state as kept in InvNum.DocState (numbering is this stand-in's own).</summary>
    public enum DocumentState
    {
        Available = 1,
        Quote = 2,
        PartiallyProcessed = 3,
        Archived = 4
    }

    public abstract class OrderBase
    {
        public Account Account { get; set; }
        public string MessageLine1 { get; set; }
        public string MessageLine2 { get; set; }
        public string MessageLine3 { get; set; }
        public Address InvoiceTo { get; set; }
        public Address DeliverTo { get; set; }
        public string ExternalOrderNo { get; set; }
        public string OrderNo { get; set; }
        public string Reference { get; protected set; }
        public DateTime InvoiceDate { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string Description { get; set; }
        public TaxMode TaxMode { get; set; }
        public Project Project { get; set; }
        public List<OrderDetail> Detail { get; } = new List<OrderDetail>();

        public void Save() { throw DatabaseContext.NotConnected(); }
        public void Process() { throw DatabaseContext.NotConnected(); }
    }

    public class SalesOrder : OrderBase
    {
        public SalesRepresentative Representative { get; set; }
    }

    public class CreditNote : OrderBase
    {
        public SalesRepresentative Representative { get; set; }
    }

    public class PurchaseOrder : OrderBase { }

    public class ReturnToSupplier : OrderBase { }

    public class OrderDetail
    {
        public InventoryItem InventoryItem { get; set; }
        public Warehouse Warehouse { get; set; }
        public TaxMode TaxMode { get; set; }
        public string Description { get; set; }
        public string Note { get; set; } = "";
        public double Quantity { get; set; }
        public double ToProcess { get; set; }
        public double UnitCostPrice { get; set; }
        public double UnitSellingPrice { get; set; }
        public double TotalTax { get; set; }
        public double TotalToProcessTax { get; set; }
        public TaxRate TaxType { get; set; }
    }
}
