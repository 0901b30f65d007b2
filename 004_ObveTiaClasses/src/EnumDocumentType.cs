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
        SupplierDebitNote
    }
}
