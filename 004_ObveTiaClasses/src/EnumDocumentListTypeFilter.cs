namespace ObveTia.Classes
{
    /// <summary>
    /// Implicit values from 0; appending keeps existing codes stable.
    /// </summary>
    public enum EnumDocumentListTypeFilter
    {
        CustomerInvoicesOnly,
        CustomerCreditNotesOnly,
        AllCustomerDocuments,
        SupplierInvoicesOnly,
        SupplierDebitNotesOnly,
        AllSupplierDocuments
    }
}
