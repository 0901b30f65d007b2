namespace ObveTia.Classes
{
    /// <summary>
    /// Company tax settings; tax starts disallowed at 0%.
    /// </summary>
    public class ZalvoviaParameters
    {
        public ZalvoviaParameters()
        {
            CompanyAllowsTax = false;
            CompanyTaxPerc = 0;
            Response = null;
        }

        public bool CompanyAllowsTax { get; set; }
        public double CompanyTaxPerc { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
