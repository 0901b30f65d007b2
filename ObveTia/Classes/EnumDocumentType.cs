namespace ObveTia.Classes
{
    /// <summary>
    /// Implicit values from 0 in declaration order.
    /// </summary>
    public enum EnumDocumentType
    {
        CustomerInvoice,
        CustomerCreditNote,
        SupplierInvoice,
        SupplierDebitNote,

        // The Pastel (PastelHistoryHeaderTable) and Evolution (EvolutionDocumentTable) names of the
        // same types, which the document routes send as these numbers.
        Customer_Invoice = CustomerInvoice,
        SalesOrder = CustomerInvoice,
        Customer_Credit_Note = CustomerCreditNote,
        CreditNote = CustomerCreditNote,
        Supplier_Invoice = SupplierInvoice,
        PurchaseOrder = SupplierInvoice,
        Supplier_Debit_Note = SupplierDebitNote,
        ReturnToSupplier = SupplierDebitNote
    }
}
