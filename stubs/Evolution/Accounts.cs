// Stands in for the Evolution SDK's customer and supplier accounts (the SDK is not served here). They can only be
// loaded or saved over a licensed company connection, which can never be made (DatabaseContext.SetLicense always
// refuses), so loading by code and Save() throw; a blank account only holds what is set on it.
using System;
using System.Collections.Generic;

namespace Pastel.Evolution
{
    public enum AccountAgeingMethod
    {
        Transaction,
        BalanceBroughtForward
    }

    public class Address
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Line4 { get; set; }
        public string Line5 { get; set; }
    }

    /// <summary>Named field values of a record (raw columns or user-defined fields); null when unset.</summary>
    public class FieldValues
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string fieldName]
        {
            get { return _values.TryGetValue(fieldName, out object value) ? value : null; }
            set { _values[fieldName] = value; }
        }
    }

    public class SettlementTerms
    {
        public SettlementTerms(int id)
        {
            throw DatabaseContext.NotConnected();
        }

        public int ID { get; private set; }
    }

    /// <summary>What customers and suppliers share; a document's Account is one of them.</summary>
    public abstract class Account
    {
        public int ID { get; protected set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Telephone { get; set; }
        public string EmailAddress { get; set; }
        public string ContactPerson { get; set; }
        public int GroupID { get; set; }
        public int DefaultTaxRateID { get; set; }
        public TaxRate DefaultTaxRate { get; protected set; }
        public int CurrencyID { get; set; }
        public bool IsOnHold { get; set; }
        public double CreditLimit { get; set; }
        public double AccountBalance { get; protected set; }
        public SettlementTerms DefaultSettlementTerms { get; set; }
        public int AccountTerms { get; set; }
        public Address PostalAddress { get; set; }
        public Address PhysicalAddress { get; set; }
        public FieldValues RawFieldData { get; } = new FieldValues();
        public FieldValues UserFields { get; } = new FieldValues();

        public void Save()
        {
            throw DatabaseContext.NotConnected();
        }
    }

    public class Customer : Account
    {
        public Customer() { }

        public Customer(string code)
        {
            throw DatabaseContext.NotConnected();
        }

        public string CellPhone { get; set; }
        public string Fax { get; set; }
        public int DefaultPriceListID { get; set; }
        public int SalesRepID { get; set; }
        public double SettlementDiscount { get; set; }
        public AccountAgeingMethod AgeingMethod { get; set; }
        public bool PrintStatement { get; set; }
        public bool EmailStatement { get; set; }
        public bool PrintSourceDocument { get; set; }
        public bool EmailSourceDocument { get; set; }
    }

    public class Supplier : Account
    {
        public Supplier() { }

        public Supplier(string code)
        {
            throw DatabaseContext.NotConnected();
        }

        public string Fax1 { get; set; }
        public string Fax2 { get; set; }
        public int BalanceBroughtForward { get; set; }
        public bool PrintRemittance { get; set; }
        public bool EmailRemittance { get; set; }
    }
}
