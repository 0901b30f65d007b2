/*
 * Lists six document list filters, numbered 0 to 5 by position. The first three cover customer
 * invoices, customer credit notes, or both. The last three cover supplier invoices, supplier debit
 * notes, or both.
 */
namespace ObveTia.Classes
{
    public enum EnumDocumentListTypeFilter
    {
        CustomerInvoicesOnly,
        CustomerCreditNotesOnly,
        AllCustomerDocuments,
        SupplierInvoicesOnly,
        SupplierDebitNotesOnly,
        AllSupplierDocuments,

        // The Pastel and Evolution document tables' names of the same filters, which the route
        // sends as these numbers.
        Customer_Invoices = CustomerInvoicesOnly,
        /// <summary>
        /// Each base filter has two aliases with the same number, so SalesOrder and
        /// Customer_Invoices both equal 0 and compare equal to CustomerInvoicesOnly.
        /// </summary>
        SalesOrder = CustomerInvoicesOnly,
        Customer_Credit_Notes = CustomerCreditNotesOnly,
        CreditNote = CustomerCreditNotesOnly,
        All_Customer_Source_Documents = AllCustomerDocuments,
        CustomerAny = AllCustomerDocuments,
        Supplier_Invoices = SupplierInvoicesOnly,
        PurchaseOrder = SupplierInvoicesOnly,
        Supplier_Debit_Notes = SupplierDebitNotesOnly,
        ReturnToSupplier = SupplierDebitNotesOnly,
        All_Supplier_Source_Documents = AllSupplierDocuments,
        SupplierAny = AllSupplierDocuments
    }
}
