// Stands in for the Zalvovia Pastel SDK (Zalvovia.NovPasSDK / Zalvovia.EvvaTixSDK, the maker's wrapper over the
// Pastel Partner company data folder; not served by any package registry). One implementation, compiled into the app:
// each record type is kept as a JSON array in one plain, human-editable file in the company data folder
// (see README.md). This file: the open company, the file store, paging and the Relations filters.
using Newtonsoft.Json;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.General;
using SeldeMex.Relations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Zalvovia.NovPasSDK
{
    /// <summary>An open company: its data folder.</summary>
    public class Company
    {
        internal Company(string dataPath) { DataPath = dataPath; }
        public string DataPath { get; }
    }

    /// <summary>The process-wide current company, shared by both SDK names.</summary>
    public static class CompanyManager
    {
        private static Company _current;

        public static Company CurrentCompany => _current;

        /// <summary>Opens a company data folder; throws when it does not exist.</summary>
        public static void SetCurrentCompany(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("No company data folder was given.");
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("Company data folder '" + path + "' does not exist.");
            _current = new Company(Path.GetFullPath(path));
        }

        internal static Company Require(Company company) =>
            company ?? _current ?? throw new InvalidOperationException("No Pastel company is open.");
    }

    /// <summary>A record kept in one file of the company folder, found by its key.</summary>
    public abstract class PasRecord
    {
        internal abstract string FileName { get; }
        internal abstract string Key { get; }
        internal bool IsNew;

        /// <summary>Called after loading: blank strings for missing ones, arrays padded to their size.</summary>
        internal virtual void Fix() { PasStore.Clean(this); }

        /// <summary>Writes the record; a new record may not take the key of an existing one.</summary>
        public void Save()
        {
            PasStore.Save(this);
            IsNew = false;
        }
    }

    /// <summary>A list class of the SDK: ctor(Company), LoadAll(), Count, foreach.</summary>
    public class PasList<T> : List<T> where T : PasRecord, new()
    {
        protected readonly Company Company;
        public PasList(Company company) { Company = company; }
        public void LoadAll() { Clear(); AddRange(PasStore.Load<T>(Company)); }
    }

    internal static class PasStore
    {
        private static readonly object Gate = new object();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        };

        internal static bool Same(string a, string b) =>
            string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        private static string PathOf(Company company, string file) => Path.Combine(CompanyManager.Require(company).DataPath, file);

        /// <summary>All records of a type; a missing file is an empty list.</summary>
        internal static List<T> Load<T>(Company company = null) where T : PasRecord, new()
        {
            List<T> list = ReadObject<List<T>>(company, new T().FileName) ?? new List<T>();
            list.RemoveAll(r => r == null);
            list.ForEach(r => r.Fix());
            return list;
        }

        /// <summary>A single-object file (parameters); a missing file gives null.</summary>
        internal static TObj ReadObject<TObj>(Company company, string file) where TObj : class
        {
            string path = PathOf(company, file);
            lock (Gate)
            {
                return File.Exists(path) ? JsonConvert.DeserializeObject<TObj>(File.ReadAllText(path), Settings) : null;
            }
        }

        /// <summary>The record whose key equals the given one (trimmed, any case), or null.</summary>
        internal static T Find<T>(string key, Company company = null) where T : PasRecord, new() =>
            Load<T>(company).FirstOrDefault(r => Same(r.Key, key));

        internal static void Save(PasRecord record)
        {
            if (string.IsNullOrWhiteSpace(record.Key))
                throw new ArgumentException("The record has no code.");
            // Load and write through the record's own type, so the file keeps one shape for both SDK names.
            MethodInfo upsert = typeof(PasStore).GetMethod(nameof(Upsert), BindingFlags.NonPublic | BindingFlags.Static);
            try { upsert.MakeGenericMethod(record.GetType()).Invoke(null, new object[] { record }); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        private static void Upsert<T>(T record) where T : PasRecord, new()
        {
            lock (Gate)
            {
                List<T> list = Load<T>();
                int index = list.FindIndex(r => Same(r.Key, record.Key));
                if (index >= 0 && record.IsNew)
                    throw new InvalidOperationException("A record with code '" + record.Key.Trim() + "' already exists.");
                if (index >= 0) list[index] = record; else list.Add(record);
                File.WriteAllText(PathOf(null, record.FileName), JsonConvert.SerializeObject(list, Settings));
            }
        }

        /// <summary>Null strings become "" and null string-array slots become "" (callers trim everything).</summary>
        internal static void Clean(object record)
        {
            foreach (PropertyInfo p in record.GetType().GetProperties())
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                if (p.PropertyType == typeof(string) && p.GetValue(record) == null) p.SetValue(record, "");
                if (p.PropertyType == typeof(string[]) && p.GetValue(record) is string[] a)
                    for (int i = 0; i < a.Length; i++) a[i] = a[i] ?? "";
            }
        }

        /// <summary>The array at least `size` long, blanks filled.</summary>
        internal static TItem[] Pad<TItem>(TItem[] array, int size, TItem fill)
        {
            TItem[] result = new TItem[Math.Max(size, array?.Length ?? 0)];
            for (int i = 0; i < result.Length; i++)
                result[i] = array != null && i < array.Length && array[i] != null ? array[i] : fill;
            return result;
        }
    }

    /// <summary>
    /// The list loaders' filter and paging: sorted by code; filterType 0 = code starts with, 1 = description
    /// contains; lastValue is the code of the previous page's last row (excluded); pageSize ≤ 0 loads all.
    /// </summary>
    internal static class PasPaging
    {
        internal static List<T> Select<T>(IEnumerable<T> all, Func<T, string> code, Func<T, string> desc, string filter,
            int filterType, string lastValue, int pageSize, Func<T, bool> keep, out bool lastPage)
        {
            filter = (filter ?? "").Trim();
            lastValue = (lastValue ?? "").Trim();
            IEnumerable<T> rows = all
                .Where(r => filter.Length == 0
                    || (filterType == 0 && code(r).Trim().StartsWith(filter, StringComparison.OrdinalIgnoreCase))
                    || (filterType == 1 && desc(r).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                    || (filterType != 0 && filterType != 1))
                .OrderBy(r => code(r).Trim(), StringComparer.OrdinalIgnoreCase)
                .Where(r => lastValue.Length == 0 || string.Compare(code(r).Trim(), lastValue, StringComparison.OrdinalIgnoreCase) > 0)
                .Where(r => keep == null || keep(r));
            if (pageSize <= 0)
            {
                lastPage = true;
                return rows.ToList();
            }
            List<T> page = rows.Take(pageSize + 1).ToList();
            lastPage = page.Count <= pageSize;
            if (!lastPage) page.RemoveAt(pageSize);
            return page;
        }
    }

    /// <summary>
    /// The Relations filters of the *ListRelations lists, read from the dataset's own database as the Xero
    /// relations lists do: active state from the person details (2 = all, 0 = active only, other = inactive
    /// only; a person without details passes), and status values 1..3 (-1 = no filter) from the status links.
    /// </summary>
    internal sealed class PasRelationsFilter
    {
        private readonly ZalvoviaDataSet _dataSet;
        private readonly EnumPersonType _personType;
        private readonly int _active;
        private readonly int[] _status;
        private Dictionary<string, bool> _inactive;
        private List<PersonStatusValueLinkModel> _links;

        internal PasRelationsFilter(ZalvoviaDataSet dataSet, EnumPersonType personType, int activeStateFilter, int s1, int s2, int s3)
        {
            _dataSet = dataSet;
            _personType = personType;
            _active = activeStateFilter;
            _status = new[] { s1, s2, s3 };
        }

        internal bool Keep(string code)
        {
            code = (code ?? "").Trim().ToLowerInvariant();
            if (_active != (int)EnumRelationsActiveStateFilter.All)
            {
                if (_inactive == null) LoadDetails();
                if (_inactive.TryGetValue(code, out bool inactive)
                    && inactive != (_active != (int)EnumRelationsActiveStateFilter.ActiveOnly)) return false;
            }
            for (int i = 0; i < 3; i++)
            {
                if (_status[i] == -1) continue;
                if (_links == null) LoadLinks();
                if (!_links.Any(l => l.PersonStatusDescID == i + 1 && (l.PersonCode ?? "").Trim().ToLowerInvariant() == code
                    && l.PersonStatusValueID == _status[i])) return false;
            }
            return true;
        }

        private void LoadDetails()
        {
            _inactive = new Dictionary<string, bool>();
            if (_personType == EnumPersonType.Customer)
            {
                CustomerTableRelations table = new CustomerTableRelations(_dataSet);
                foreach (CustomerModel c in table.GetAllCustomerDetails().Where(c => c.CustomerDetailsRelationsInstance != null))
                    _inactive[(c.Code ?? "").Trim().ToLowerInvariant()] = c.CustomerDetailsRelationsInstance.IsInactive;
                table.CloseConnection();
            }
            else
            {
                SupplierTableRelations table = new SupplierTableRelations(_dataSet);
                foreach (SupplierModel s in table.GetAllSupplierDetails().Where(s => s.SupplierDetailsRelationsInstance != null))
                    _inactive[(s.Code ?? "").Trim().ToLowerInvariant()] = s.SupplierDetailsRelationsInstance.IsInactive;
                table.CloseConnection();
            }
        }

        private void LoadLinks()
        {
            ZalvoviaDBManager dbManager = new ZalvoviaDBManager(_dataSet);
            PersonStatusValueLinkModels links = new PersonStatusLinkTable(_personType, _dataSet, dbManager).GetAllPersonStatusLinks(false, "");
            dbManager.CloseConnection();
            _links = links.Response.RequestSuccessful && links.PersonStatusValueLinkModelList != null
                ? links.PersonStatusValueLinkModelList : new List<PersonStatusValueLinkModel>();
        }
    }
}
