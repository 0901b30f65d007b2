namespace ObveTia.Classes
{
    /// <summary>
    /// Data for starting a new document. There is no constructor, so every reference starts null.
    /// </summary>
    public class NewDocumentModel
    {
        public CustomerModel CustomerInstance { get; set; }
        public SupplierModel SupplierInstance { get; set; }
        public DocumentHeaderModel TemplateDocumentInstance { get; set; }
        public InvoicingDefaultsModel DefaultsInstance { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
