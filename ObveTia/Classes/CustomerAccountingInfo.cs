/*
 * Holds a customer's accounting settings as plain properties with no logic: category, tax, price
 * list, credit, payment terms, and where statements and documents go. The constructor sets every
 * number to zero, every flag to false and every string to empty. An unset field therefore looks
 * the same as a real zero code, and callers cannot tell the two apart.
 */
using System;

namespace ObveTia.Classes
{
    public class CustomerAccountingInfo
    {
        public CustomerAccountingInfo()
        {
            this.Category = 0;
            this.CategoryEvo = 0;
            this.Contact = "";
            this.TaxExempt = false;
            this.SettlementTerms = 0;
            this.PriceList = 0;
            this.SalesAnalysisCode = "";
            this.Blocked = false;
            this.Discount = 0;
            this.Exclusive = false;
            this.Statements = 0;
            this.OpenItem = false;
            this.CustomerCategory = 0;
            this.CurrencyCode = 0;
            this.PaymentTerms = 0;
            // CreditLimit is a whole-number Int32, while CurrentBalance and Discount are Double.
            // Comparing balance with limit promotes the limit to double, and a limit cannot hold
            // cents.
            this.CreditLimit = 0;
            this.MonthOrDay = false;
            // StatPrintOrEmail and DocPrintOrEmail are integer codes rather than flags, and
            // nothing here names their values.
            this.StatPrintOrEmail = 0;
            this.DocPrintOrEmail = 0;
            this.ContactDocs = "";
            this.EmailDocs = "";
            this.ContactStmt = "";
            this.EmailStmt = "";
            this.Freight = "";
            this.Ship = "";
            this.TaxCode = 0;
            this.EvoTaxCode = 0;
            this.TaxRefNo = "";
            this.CurrentBalance = 0.0;
            this.SoleProprietor = 0;
            this.Passport = "";
            this.PaymentTermPeriod = "";
        }

        public Int32 Category { get; set; }
        public Int32 CategoryEvo { get; set; }
        public String Contact { get; set; }
        public Boolean TaxExempt { get; set; }
        public Int32 SettlementTerms { get; set; }
        public Int32 PriceList { get; set; }
        public String SalesAnalysisCode { get; set; }
        public Boolean Blocked { get; set; }
        public Double Discount { get; set; }
        public Boolean Exclusive { get; set; }
        public Int32 Statements { get; set; }
        public Boolean OpenItem { get; set; }
        public Int32 CustomerCategory { get; set; }
        public Int32 CurrencyCode { get; set; }
        public Int32 PaymentTerms { get; set; }
        public Int32 CreditLimit { get; set; }
        /// <summary>
        /// MonthOrDay is a bool, so only two choices fit; nothing here defines which one true
        /// stands for.
        /// </summary>
        public Boolean MonthOrDay { get; set; }
        public Int32 StatPrintOrEmail { get; set; }
        public Int32 DocPrintOrEmail { get; set; }
        public String ContactDocs { get; set; }
        public String EmailDocs { get; set; }
        public String ContactStmt { get; set; }
        public String EmailStmt { get; set; }
        public String Freight { get; set; }
        public String Ship { get; set; }
        public Int32 TaxCode { get; set; }
        public Int32 EvoTaxCode { get; set; }
        public String TaxRefNo { get; set; }
        public Double CurrentBalance { get; set; }
        public Int32 SoleProprietor { get; set; }
        public String Passport { get; set; }
        public String PaymentTermPeriod { get; set; }
    }
}
