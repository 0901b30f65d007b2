/*
 * Describes one rate: a code, a description, an amount, a tax code and two separate tax flags, one
 * for the rate and one for the company. Every number starts at zero and both flags start false.
 */
namespace ObveTia.Classes
{
    public class Rate
    {

        public string Code { get; set; }
        public string Description { get; set; }
        public double RateAmount { get; set; }
        public bool RateAllowsTax { get; set; }
        public bool CompanyAllowsTax { get; set; }
        public int TaxCode { get; set; }
        public ResponseStatus Response { get; set; }

        public Rate()
        {
            Code = "";
            Description = "";
            RateAmount = 0;
            RateAllowsTax = false;
            TaxCode = 0;
            CompanyAllowsTax = false;
            Response = null;
        }
    }
}
