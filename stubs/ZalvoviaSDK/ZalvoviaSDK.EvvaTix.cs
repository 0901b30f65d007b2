// Stands in for the Zalvovia Pastel SDK under its second name, Zalvovia.EvvaTixSDK (not served by any package
// registry). The same library as Zalvovia.NovPasSDK: the shared types are thin names over the NovPasSDK cores and
// CompanyManager forwards to the one NovPasSDK state; the EvvaTix-only types (stores, supplier categories, sales reps,
// ledger periods, documents) keep their records as JSON in the same company data folder (README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvovia.NovPasSDK;

namespace Zalvovia.EvvaTixSDK
{
    #region the shared types under this name

    public static class CompanyManager
    {
        public static Company CurrentCompany => NovPasSDK.CompanyManager.CurrentCompany;
        public static void SetCurrentCompany(string path) => NovPasSDK.CompanyManager.SetCurrentCompany(path);
    }

    public class AccountUser : AccountUserCore<AccountUser> { }
    public class DeliveryAddress : DeliveryAddressCore { }
    public class Customer : CustomerCore<Customer, DeliveryAddress> { }
    public class Supplier : SupplierCore<Supplier> { }
    public class Inventory : InventoryCore<Inventory> { }
    public class CostCode : CostCodeCore<CostCode> { }
    public class TaxParameters : NovPasSDK.TaxParameters { public TaxParameters(Company company) : base(company) { } }

    #endregion

    #region EvvaTix-only types

    /// <summary>LedgerParameters.json: {"YearStart": "2025-03-01", "NumberPeriodsThis": 12}; monthly periods.
    /// Without the file: 12 periods from 1 January of this year.</summary>
    public class LedgerParameters
    {
        public DateTime YearStart { get; set; } = new DateTime(DateTime.Today.Year, 1, 1);
        public int NumberPeriodsThis { get; set; } = 12;
        [Newtonsoft.Json.JsonIgnore] public DateTime[] PerStartThis { get; private set; }
        [Newtonsoft.Json.JsonIgnore] public DateTime[] PerEndThis { get; private set; }

        public static LedgerParameters GetInstance(Company company)
        {
            LedgerParameters ledger = PasStore.ReadObject<LedgerParameters>(company, "LedgerParameters.json") ?? new LedgerParameters();
            int n = Math.Max(0, ledger.NumberPeriodsThis);
            ledger.PerStartThis = Enumerable.Range(0, n).Select(i => ledger.YearStart.Date.AddMonths(i)).ToArray();
            ledger.PerEndThis = ledger.PerStartThis.Select(d => d.AddMonths(1).AddDays(-1)).ToArray();
            return ledger;
        }
    }

    /// <summary>MultiStores.json.</summary>
    public class MultiStore : PasRecord
    {
        internal override string FileName => "MultiStores.json";
        internal override string Key => StoreCode;

        public string StoreCode { get; set; } = "";
        public string Description { get; set; } = "";
        public bool Blocked { get; set; }

        public static MultiStore GetStore(Company company, string code) => PasStore.Find<MultiStore>(code, company);
    }

    /// <summary>SupplierCategories.json.</summary>
    public class SupplierCategory : PasRecord
    {
        internal override string FileName => "SupplierCategories.json";
        internal override string Key => SuppCategoryCode.ToString();

        public short SuppCategoryCode { get; set; }
        public string SuppCategoryDesc { get; set; } = "";

        public static SupplierCategory GetSupplierCategoryByCode(short code) => PasStore.Find<SupplierCategory>(code.ToString());
    }

    /// <summary>SalesMen.json. ComMethod 0 = commission on amounts incl. tax, 1 = excl.</summary>
    public class SalesMan : PasRecord
    {
        internal override string FileName => "SalesMen.json";
        internal override string Key => Code;
        internal override void Fix()
        {
            TargetAmount = PasStore.Pad(TargetAmount, 5, 0.0);
            TargetPercentage = PasStore.Pad(TargetPercentage, 5, 0.0);
            base.Fix();
        }

        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
        public bool Blocked { get; set; }
        public int ComMethod { get; set; }
        public double[] TargetAmount { get; set; } = new double[5];
        public double[] TargetPercentage { get; set; } = new double[5];

        public static SalesMan GetSalesManByCode(string code) => PasStore.Find<SalesMan>(code);
        public static SalesMan NewSalesMan() => new SalesMan { IsNew = true };
    }

    /// <summary>HistoryHeaders.json: document headers. DocumentType 3/4 = customer invoice/credit note, 8/9 = supplier
    /// invoice/debit note; +100 while in a batch. CustomerCode holds the customer or supplier code.</summary>
    public class HistoryHeader : PasRecord
    {
        internal override string FileName => "HistoryHeaders.json";
        internal override string Key => DocumentType + "|" + DocumentNumber.Trim() + "|" + CustomerCode.Trim();
        internal override void Fix()
        {
            DelAddress = PasStore.Pad(DelAddress, 5, "");
            Message = PasStore.Pad(Message, 3, "");
            base.Fix();
        }

        public short DocumentType { get; set; }
        public string DocumentNumber { get; set; } = "";
        public string CustomerCode { get; set; } = "";
        public DateTime DocumentDate { get; set; }
        public DateTime ClosingDate { get; set; }
        public short PPeriod { get; set; }
        public byte UserID { get; set; }
        public string OrderNumber { get; set; } = "";
        public string Contact { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string Fax { get; set; } = "";
        public string SalesManCode { get; set; } = "";
        public string CostCode { get; set; } = "";
        public string CurrencyCode { get; set; } = "";
        public string[] DelAddress { get; set; } = PasStore.Pad<string>(null, 5, "");
        public string[] Message { get; set; } = PasStore.Pad<string>(null, 3, "");
        public string InvPrintStatus { get; set; } = "";
        public bool ExclIncl { get; set; }
        public double DiscountPercent { get; set; }
        public int Terms { get; set; }
        public double ExchangeRate { get; set; } = 1;
        public double Total { get; set; }
        public double TotalTax { get; set; }
        public double FCurrTotal { get; set; }
        public double FCurrTotalTax { get; set; }

        internal static bool TypeMatches(int stored, int asked) => stored == asked || stored == asked + 100;

        public static HistoryHeader NewHistoryHeader() => new HistoryHeader { IsNew = true };

        /// <summary>The document of this type (updated or batch) and number; a blank account code means any account.</summary>
        public static HistoryHeader GetHistoryHeader(int docType, string docNumber, string accountCode) =>
            PasStore.Load<HistoryHeader>().FirstOrDefault(h => TypeMatches(h.DocumentType, docType) && PasStore.Same(h.DocumentNumber, docNumber)
                && ((accountCode ?? "").Trim().Length == 0 || PasStore.Same(h.CustomerCode, accountCode)));
    }

    /// <summary>HistoryLines.json: document lines, joined to their header by CustomerCode and DocumentNumber.
    /// SearchType 4 = inventory line, 7 = comment.</summary>
    public class HistoryLine : PasRecord
    {
        internal override string FileName => "HistoryLines.json";
        internal override string Key => DocumentType + "|" + DocumentNumber.Trim() + "|" + CustomerCode.Trim() + "|" + LinkNum;

        public short DocumentType { get; set; }
        public string DocumentNumber { get; set; } = "";
        public string CustomerCode { get; set; } = "";
        public int LinkNum { get; set; }
        public byte UserID { get; set; }
        public short PPeriod { get; set; }
        public DateTime DDate { get; set; }
        public int SearchType { get; set; }
        public string ItemCode { get; set; } = "";
        public string Description { get; set; } = "";
        public string MultiStore { get; set; } = "";
        public string UnitUsed { get; set; } = "";
        public string SalesManCode { get; set; } = "";
        public string CostCode { get; set; } = "";
        public double Qty { get; set; }
        public short ShowQty { get; set; }
        public double QtyLeft { get; set; }
        public double CaseLotQty { get; set; }
        public short DiscountType { get; set; }
        public byte Physical { get; set; }
        public byte Fixed { get; set; }
        public short TaxType { get; set; }
        public double InclusivePrice { get; set; }
        public double UnitPrice { get; set; }
        public double FCurrInclPrice { get; set; }
        public double FCurrUnitPrice { get; set; }
        public double TaxAmt { get; set; }
        public double FCurrTaxAmount { get; set; }
        public double DiscountAmount { get; set; }
        public double FCDiscountAmount { get; set; }

        public static HistoryLine NewHistoryLine() => new HistoryLine { IsNew = true };
    }

    public class MultiStoreList : PasList<MultiStore> { public MultiStoreList(Company company) : base(company) { } }
    public class SupplierCategoryList : PasList<SupplierCategory> { public SupplierCategoryList(Company company) : base(company) { } }
    public class SalesManList : PasList<SalesMan> { public SalesManList(Company company) : base(company) { } }

    public class HistoryHeaderList : PasList<HistoryHeader>
    {
        public HistoryHeaderList(Company company) : base(company) { }

        /// <summary>The account's documents of the given types (updated or batch) dated start..end, by date.</summary>
        public void LoadAllForCode(string accountCode, List<int> docTypes, DateTime start, DateTime end)
        {
            Clear();
            AddRange(PasStore.Load<HistoryHeader>(Company)
                .Where(h => PasStore.Same(h.CustomerCode, accountCode) && (docTypes ?? new List<int>()).Any(t => HistoryHeader.TypeMatches(h.DocumentType, t))
                    && h.DocumentDate.Date >= start.Date && h.DocumentDate.Date <= end.Date)
                .OrderBy(h => h.DocumentDate).ThenBy(h => h.DocumentNumber.Trim(), StringComparer.OrdinalIgnoreCase));
        }
    }

    public class HistoryLineList : PasList<HistoryLine>
    {
        public HistoryLineList(Company company) : base(company) { }

        /// <summary>The lines of the account's document with this number, in line order.</summary>
        public void LoadAllForDocument(string accountCode, string documentNumber)
        {
            Clear();
            AddRange(PasStore.Load<HistoryLine>(Company)
                .Where(l => PasStore.Same(l.CustomerCode, accountCode) && PasStore.Same(l.DocumentNumber, documentNumber))
                .OrderBy(l => l.LinkNum));
        }
    }

    #endregion
}
