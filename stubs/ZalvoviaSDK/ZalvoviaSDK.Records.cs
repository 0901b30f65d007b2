// Stands in for the Zalvovia Pastel SDK (Zalvovia.NovPasSDK / Zalvovia.EvvaTixSDK; not served by any package
// registry). The record types of namespace Zalvovia.NovPasSDK, each kept as a JSON array in one file of the company
// data folder (README.md). The types both SDK names use are written once as generic cores (XxxCore<TSelf>), so a
// static lookup called through either name returns that name's own type; both read the same files.
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Relations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvovia.NovPasSDK
{
    #region cores shared by both SDK names

    /// <summary>AccountUsers.json. NextNumber: the next document number per document type (index = type - 1).</summary>
    public abstract class AccountUserCore<TSelf> : PasRecord where TSelf : AccountUserCore<TSelf>, new()
    {
        internal override string FileName => "AccountUsers.json";
        internal override string Key => ID.ToString();
        internal override void Fix()
        {
            NextNumber = PasStore.Pad(NextNumber, 12, "");
            for (int i = 0; i < NextNumber.Length; i++)
                if (NextNumber[i].Trim().Length == 0) NextNumber[i] = "000001";
            base.Fix();
        }

        public int ID { get; set; }
        public string Description { get; set; } = "";
        public string[] NextNumber { get; set; }

        public static TSelf GetAccountUserByID(int id) => PasStore.Find<TSelf>(id.ToString());
        public void Update() => Save();
    }

    /// <summary>A delivery address; kept inside its customer in Customers.json. Blank CustDelivCode = the default one.</summary>
    public abstract class DeliveryAddressCore
    {
        [Newtonsoft.Json.JsonIgnore] public string CustomerCode { get; set; } = "";
        public string CustDelivCode { get; set; } = "";
        public string Contact { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string Cell { get; set; } = "";
        public string Fax { get; set; } = "";
        public string Email { get; set; } = "";
        public string SalesmanCode { get; set; } = "";
        public string DelAddress01 { get; set; } = "";
        public string DelAddress02 { get; set; } = "";
        public string DelAddress03 { get; set; } = "";
        public string DelAddress04 { get; set; } = "";
        public string DelAddress05 { get; set; } = "";
    }

    /// <summary>Customers.json; Balance is the current balance, DeliveryAddresses the customer's addresses.</summary>
    public abstract class CustomerCore<TSelf, TAddress> : PasRecord
        where TSelf : CustomerCore<TSelf, TAddress>, new() where TAddress : DeliveryAddressCore, new()
    {
        internal override string FileName => "Customers.json";
        internal override string Key => Code;
        internal override void Fix()
        {
            base.Fix();
            DeliveryAddresses = DeliveryAddresses ?? new List<TAddress>();
            DeliveryAddresses.RemoveAll(a => a == null);
            foreach (TAddress address in DeliveryAddresses)
            {
                PasStore.Clean(address);
                address.CustomerCode = Code;
            }
        }

        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
        public int Category { get; set; }
        public bool Blocked { get; set; }
        public string CurrencyCode { get; set; } = "";
        public string ExemptRef { get; set; } = "";
        public int CreditLimit { get; set; }
        public int StatPrintOrEmail { get; set; }
        public int DocPrintOrEmail { get; set; }
        public double Balance { get; set; }
        public string PostalAddress1 { get; set; } = "";
        public string PostalAddress2 { get; set; } = "";
        public string PostalAddress3 { get; set; } = "";
        public string PostalAddress4 { get; set; } = "";
        public string PostalAddress5 { get; set; } = "";
        public string UserDefined01 { get; set; } = "";
        public string UserDefined02 { get; set; } = "";
        public string UserDefined03 { get; set; } = "";
        public string UserDefined04 { get; set; } = "";
        public string UserDefined05 { get; set; } = "";
        public List<TAddress> DeliveryAddresses { get; set; } = new List<TAddress>();

        public double GetCurrentBalance() => Balance;

        public static TSelf GetCustomerByNumber(string code) => PasStore.Find<TSelf>(code);

        /// <summary>A new customer comes with its default (blank-code) delivery address.</summary>
        public static TSelf NewCustomer()
        {
            TSelf customer = new TSelf { IsNew = true };
            customer.DeliveryAddresses.Add(new TAddress());
            return customer;
        }
    }

    /// <summary>Suppliers.json.</summary>
    public abstract class SupplierCore<TSelf> : PasRecord where TSelf : SupplierCore<TSelf>, new()
    {
        internal override string FileName => "Suppliers.json";
        internal override string Key => Code;

        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
        public int Category { get; set; }
        public bool Blocked { get; set; }
        public string CurrencyCode { get; set; } = "";
        public int CreditLimit { get; set; }
        public int StatPrintOrEmail { get; set; }
        public int DocPrintOrEmail { get; set; }
        public string Contact { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string Cellphone { get; set; } = "";
        public string Fax { get; set; } = "";
        public string Email { get; set; } = "";
        public string PostalAddress1 { get; set; } = "";
        public string PostalAddress2 { get; set; } = "";
        public string PostalAddress3 { get; set; } = "";
        public string PostalAddress4 { get; set; } = "";
        public string PostalAddress5 { get; set; } = "";
        public string DeliveryAddress1 { get; set; } = "";
        public string DeliveryAddress2 { get; set; } = "";
        public string DeliveryAddress3 { get; set; } = "";
        public string DeliveryAddress4 { get; set; } = "";
        public string DeliveryAddress5 { get; set; } = "";
        public string UserDefined01 { get; set; } = "";
        public string UserDefined02 { get; set; } = "";
        public string UserDefined03 { get; set; } = "";
        public string UserDefined04 { get; set; } = "";
        public string UserDefined05 { get; set; } = "";

        public static TSelf GetSupplierByNumber(string code) => PasStore.Find<TSelf>(code);
    }

    /// <summary>Inventory.json.</summary>
    public abstract class InventoryCore<TSelf> : PasRecord where TSelf : InventoryCore<TSelf>, new()
    {
        internal override string FileName => "Inventory.json";
        internal override string Key => Code;

        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
        public string Category { get; set; } = "";
        public string Barcode { get; set; } = "";
        public string Unit { get; set; } = "";
        public int DiscountType { get; set; }
        public int SalesTaxType { get; set; }
        public int PurchasesTaxType { get; set; }
        public bool Blocked { get; set; }
        public bool Fixed { get; set; }
        public bool ShowQty { get; set; }
        public bool Physical { get; set; }
        public bool AllowTax { get; set; }
        public bool SalesCommission { get; set; }
        public bool SerialItem { get; set; }

        public static TSelf GetInventoryByCode(string code) => PasStore.Find<TSelf>(code);
    }

    /// <summary>CostCodes.json.</summary>
    public abstract class CostCodeCore<TSelf> : PasRecord where TSelf : CostCodeCore<TSelf>, new()
    {
        internal override string FileName => "CostCodes.json";
        internal override string Key => JobCode;

        public string JobCode { get; set; } = "";
        public string JCDesc { get; set; } = "";
        public bool Blocked { get; set; }

        public static TSelf GetCostCodeByJobCode(string jobCode) => PasStore.Find<TSelf>(jobCode);
        public static TSelf NewCostCode() => new TSelf { IsNew = true };
    }

    /// <summary>TaxRates.json: one entry per tax type {Number, Description, Percentage}; Number defaults to position + 1.</summary>
    public class TaxParameters
    {
        internal const int Slots = 30;

        internal sealed class TaxRate
        {
            public int Number { get; set; }
            public string Description { get; set; } = "";
            public double Percentage { get; set; }
        }

        internal static TaxRate[] LoadRates(Company company)
        {
            TaxRate[] slots = new TaxRate[Slots];
            List<TaxRate> rates = PasStore.ReadObject<List<TaxRate>>(company, "TaxRates.json") ?? new List<TaxRate>();
            for (int i = 0; i < rates.Count; i++)
            {
                int number = rates[i] == null ? 0 : rates[i].Number > 0 ? rates[i].Number : i + 1;
                if (number >= 1 && number <= Slots) slots[number - 1] = rates[i];
            }
            return slots.Select(r => r ?? new TaxRate()).ToArray();
        }

        public TaxParameters(Company company)
        {
            TaxPercentage = LoadRates(company).Select(r => r.Percentage).ToArray();
        }

        public double[] TaxPercentage { get; }
    }

    #endregion

    #region the NovPasSDK names

    public class AccountUser : AccountUserCore<AccountUser> { }
    public class DeliveryAddress : DeliveryAddressCore { }
    public class Customer : CustomerCore<Customer, DeliveryAddress> { }
    public class Supplier : SupplierCore<Supplier> { }
    public class Inventory : InventoryCore<Inventory> { }
    public class CostCode : CostCodeCore<CostCode> { }

    public class TaxDescription
    {
        public TaxDescription(Company company)
        {
            TaxDesc = TaxParameters.LoadRates(company).Select(r => r.Description ?? "").ToArray();
        }

        public string[] TaxDesc { get; }
    }

    /// <summary>CustomerCategories.json.</summary>
    public class CustomerCategory : PasRecord
    {
        internal override string FileName => "CustomerCategories.json";
        internal override string Key => CustCategoryCode.ToString();

        public short CustCategoryCode { get; set; }
        public string CustCategoryDesc { get; set; } = "";

        public static CustomerCategory GetCustomerCategoryByCode(short code) => PasStore.Find<CustomerCategory>(code.ToString());
    }

    /// <summary>InventoryLinks.json: which items are stocked in which store.</summary>
    public class InventoryLink : PasRecord
    {
        internal override string FileName => "InventoryLinks.json";
        internal override string Key => ItemCode + "|" + StoreCode;

        public string ItemCode { get; set; } = "";
        public string StoreCode { get; set; } = "";
    }

    public class InventoryLinkList
    {
        public InventoryLinkList(Company company) { InventoryLinks = PasStore.Load<InventoryLink>(company); }
        public List<InventoryLink> InventoryLinks { get; }
    }

    public class AccountUserList : PasList<AccountUser> { public AccountUserList(Company company) : base(company) { } }
    public class CustomerCategoryList : PasList<CustomerCategory> { public CustomerCategoryList(Company company) : base(company) { } }
    public class InventoryList : PasList<Inventory> { public InventoryList(Company company) : base(company) { } }
    public class CostCodeList : PasList<CostCode> { public CostCodeList(Company company) : base(company) { } }

    /// <summary>Every customer's delivery addresses, CustomerCode filled in.</summary>
    public class DeliveryAddressList : List<DeliveryAddress>
    {
        private readonly Company _company;
        public DeliveryAddressList(Company company) { _company = company; }
        public void LoadAll()
        {
            Clear();
            AddRange(PasStore.Load<Customer>(_company).SelectMany(c => c.DeliveryAddresses));
        }
    }

    public class CustomerInfo
    {
        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
    }

    public class CustomerInfoList : List<CustomerInfo>
    {
        public static CustomerInfoList GetCustomerListOrderedByCode()
        {
            CustomerInfoList list = new CustomerInfoList();
            list.AddRange(PasStore.Load<Customer>().OrderBy(c => c.Code.Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(c => new CustomerInfo { Code = c.Code, Description = c.Description }));
            return list;
        }

        /// <summary>The customer whose upper-cased, trimmed code is the given one, or null.</summary>
        public CustomerInfo FindCustomerInfo(string upperCode) => Find(c => c.Code.Trim().ToUpperInvariant() == upperCode);
    }

    /// <summary>Customers by code: filter, category filter (Customer.Category), paging.</summary>
    public class CustomerList : PasList<Customer>
    {
        public CustomerList(Company company) : base(company) { }
        public bool LastPage { get; private set; }

        public void LoadAll(string filter, int filterType, List<int> categoryFilters) =>
            Fill(0, filter, filterType, "", categoryFilters, null);

        public void LoadPaged(int pageSize, string filter, int filterType, string lastValue, List<int> categoryFilters) =>
            Fill(pageSize, filter, filterType, lastValue, categoryFilters, null);

        protected void Fill(int pageSize, string filter, int filterType, string lastValue, List<int> categoryFilters, Func<Customer, bool> keep)
        {
            Clear();
            AddRange(PasPaging.Select(PasStore.Load<Customer>(Company), c => c.Code, c => c.Description, filter, filterType, lastValue, pageSize,
                c => (categoryFilters == null || categoryFilters.Count == 0 || categoryFilters.Contains(c.Category)) && (keep == null || keep(c)),
                out bool lastPage));
            LastPage = lastPage;
        }
    }

    /// <summary>CustomerList with the Relations active-state and status filters of the dataset's database.</summary>
    public class CustomerListRelations : CustomerList
    {
        private readonly ZalvoviaDataSet _dataSet;
        public CustomerListRelations(Company company, ZalvoviaDataSet zalvoviaDataSet) : base(company) { _dataSet = zalvoviaDataSet; }

        public void LoadPaged(int pageSize, string search, int searchType, string lastValue, int activeStateFilter,
            List<int> categoryFilters, int status1, int status2, int status3)
        {
            PasRelationsFilter relations = new PasRelationsFilter(_dataSet, EnumPersonType.Customer, activeStateFilter, status1, status2, status3);
            Fill(pageSize, search, searchType, lastValue, categoryFilters, c => relations.Keep(c.Code));
        }
    }

    /// <summary>
    /// Suppliers by code. Category filters are category codes: matched against the supplier's service rows when
    /// a SupplierCategoryService list is given, otherwise against Supplier.Category.
    /// </summary>
    public class SupplierList : PasList<Supplier>
    {
        public SupplierList(Company company) : base(company) { }
        public bool LastPage { get; private set; }

        public void LoadAll(string filter, int filterType, List<string> categoryFilters, List<SupplierCategoryService> services) =>
            Fill(0, filter, filterType, "", s => InCategories(s, categoryFilters, services));

        public void LoadPaged(int pageSize, string filter, int filterType, string lastValue, List<string> categoryFilters,
            List<SupplierCategoryService> services) =>
            Fill(pageSize, filter, filterType, lastValue, s => InCategories(s, categoryFilters, services));

        private static bool InCategories(Supplier s, List<string> filters, List<SupplierCategoryService> services)
        {
            if (filters == null || filters.Count == 0) return true;
            IEnumerable<string> codes = services == null ? new[] { s.Category.ToString() }
                : services.Where(x => PasStore.Same(x.SuppCode, s.Code)).Select(x => x.CategoryCode);
            return codes.Any(code => filters.Any(f => PasStore.Same(f, code)));
        }

        protected void Fill(int pageSize, string filter, int filterType, string lastValue, Func<Supplier, bool> keep)
        {
            Clear();
            AddRange(PasPaging.Select(PasStore.Load<Supplier>(Company), s => s.Code, s => s.Description, filter, filterType, lastValue,
                pageSize, keep, out bool lastPage));
            LastPage = lastPage;
        }
    }

    /// <summary>SupplierList with the Relations filters; category filters match Supplier.Category.</summary>
    public class SupplierListRelations : SupplierList
    {
        private readonly ZalvoviaDataSet _dataSet;
        public SupplierListRelations(Company company, ZalvoviaDataSet zalvoviaDataSet) : base(company) { _dataSet = zalvoviaDataSet; }

        public void LoadPaged(int pageSize, string search, int searchType, string lastValue, int activeStateFilter,
            List<int> categoryFilters, int status1, int status2, int status3)
        {
            PasRelationsFilter relations = new PasRelationsFilter(_dataSet, EnumPersonType.Supplier, activeStateFilter, status1, status2, status3);
            Fill(pageSize, search, searchType, lastValue, s => (categoryFilters == null || categoryFilters.Count == 0
                || categoryFilters.Contains(s.Category)) && relations.Keep(s.Code));
        }
    }

    #endregion
}
