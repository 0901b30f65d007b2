namespace ObveTia.Classes
{
    /// <summary>
    /// Default values for a new invoice. There is no constructor, so every instance reference
    /// starts null.
    /// </summary>
    public class InvoicingDefaultsModel
    {
        public PastelUserModel PastelUserInstance { get; set; }
        public SalesManModel SalesManInstance { get; set; }
        public CostCodeModel CostCodeInstance { get; set; }
        public MultiStoreModel MultiStoreInstance { get; set; }
        public TaxRateModel TaxRateInstance { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
