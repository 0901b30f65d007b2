/*
 * Holds a supplier's accounting settings: categories, tax flags and codes, settlement and payment
 * terms, credit limit, statement and document delivery choices, and current balance. Several of
 * these settings are held as ints rather than flags or enums.
 */
namespace ObveTia.Classes
{
    public class SupplierAccountingInfo
    {
        public int Category { get; set; }
        public int CategoryEvo { get; set; }
        public string Contact { get; set; }
        public bool TaxExempt { get; set; }
        public int SettlementTerms { get; set; }
        public bool Blocked { get; set; }
        public bool Exclusive { get; set; }
        public int Statements { get; set; }
        public bool OpenItem { get; set; }
        public int CurrencyCode { get; set; }
        public int PaymentTerms { get; set; }
        public int CreditLimit { get; set; }
        public bool MonthOrDay { get; set; }
        public int StatPrintOrEmail { get; set; }
        public int DocPrintOrEmail { get; set; }
        public string Freight { get; set; }
        public string Ship { get; set; }
        public int TaxCode { get; set; }
        public int EvoTaxCode { get; set; }
        public double CurrentBalance { get; set; }
        /// <summary>
        /// This is an int, not a bool, so it can carry more than two values.
        /// </summary>
        public int SoleProprietor { get; set; }
        public string Passport { get; set; }
        public string PaymentTermPeriod { get; set; }

        /// <summary>
        /// Every number starts at zero, every flag starts false and every string starts empty,
        /// except PaymentTermPeriod.
        /// </summary>
        public SupplierAccountingInfo()
        {
            Category = 0;
            CategoryEvo = 0;
            Contact = "";
            TaxExempt = false;
            SettlementTerms = 0;
            Blocked = false;
            Exclusive = false;
            Statements = 0;
            OpenItem = false;
            CurrencyCode = 0;
            PaymentTerms = 0;
            CreditLimit = 0;
            MonthOrDay = false;
            StatPrintOrEmail = 0;
            DocPrintOrEmail = 0;
            Freight = "";
            Ship = "";
            TaxCode = 0;
            EvoTaxCode = 0;
            CurrentBalance = 0;
            SoleProprietor = 0;
            Passport = "";
            // Starts as the text 0 rather than an empty string, so a check for emptiness on a new
            // instance finds a value.
            PaymentTermPeriod = "0";
        }

    }
}
