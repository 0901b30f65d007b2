/*
 * Integration tests that call the service's HTTP routes for datasets of interface type 0, each
 * backed by a company folder of JSON record files that the helpers write. Company writes the same
 * records into a folder per test, DataSet registers a dataset over that folder through the shared
 * ServiceFixture, and where a test needs it, Sql seeds the dataset's own tables before any route
 * is called. Tests that only read share one dataset built lazily by ReadOnlyDataSet, so none of
 * them may write to it. Tests that create, update or save use their own folder name and dataset
 * code. Answers come back as JTokens and are checked through the Codes, AssertFine and AssertError
 * helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// The jobs of Pastel datasets (ThirdPartyInterface 0): customers, suppliers and their categories, the Relations
    /// lists, the invoicing look-ups and the documents. The company folder is made here with its records in the JSON
    /// files that stubs/ZalvoviaSDK/README.md describes; every dataset has page sizes of 2.
    /// </summary>
    [Collection("service")]
    public class PastelTests
    {
        /// <summary>
        /// The fixture is shared by every class in the "service" collection, so dataset codes and
        /// folder names must differ across tests or one test would see another's records.
        /// </summary>
        private readonly ServiceFixture _service;

        /// <summary>
        /// xUnit builds a new instance for each test and passes in the same collection fixture, so
        /// only static fields survive from one test to the next.
        /// </summary>
        public PastelTests(ServiceFixture service)
        {
            _service = service;
        }

        #region helpers

        /// <summary>
        /// Serializes any anonymous object or array with Newtonsoft defaults, so the JSON property
        /// names are exactly the C# member names used below. An existing file is overwritten.
        /// </summary>
        private static void Write(string folder, string file, object records) =>
            File.WriteAllText(Path.Combine(folder, file), JsonConvert.SerializeObject(records));

        /// <summary>
        /// Parses a record file back after the service has written it, so a test can check what was
        /// persisted rather than only what a route answered.
        /// </summary>
        private static JToken Read(string folder, string file) => JToken.Parse(File.ReadAllText(Path.Combine(folder, file)));

        /// <summary>A company folder with the same records for every test (accounting year March 2025 to February 2026).</summary>
        private string Company(string name)
        {
            // Every name gets its own "pastel_" folder under the fixture's data folder; calling
            // Company twice with one name rewrites the same files.
            string folder = Path.Combine(_service.DataFolder, "pastel_" + name);
            Directory.CreateDirectory(folder);
            // Four customers in an unsorted order. Sorted by code they are BRO001, SMI001, SMI002,
            // ZED001, which the paging tests rely on with two records per page. Only SMI001 has a
            // delivery address, and its CustDelivCode is empty; ZED001 is blocked but is still
            // listed.
            Write(folder, "Customers.json", new object[]
            {
                new { Code = "SMI001", Description = "Smith, J", Category = 1, Balance = 150.5, PostalAddress1 = "1 Main Rd", ExemptRef = "T1",
                      CreditLimit = 500, DeliveryAddresses = new[] { new { CustDelivCode = "", Contact = "John", Cell = "0821", Email = "j@x.com",
                      DelAddress01 = "Gate 3", SalesmanCode = "REP1" } } },
                new { Code = "BRO001", Description = "Brown, A", Category = 2, Balance = 20.0 },
                new { Code = "SMI002", Description = "Smith, K", Category = 1, Balance = 5.0 },
                new { Code = "ZED001", Description = "Zed Ltd", Category = 2, Blocked = true }
            });
            // Suppliers sorted by code are ACE01, OLD01, SUP01, SUP02. Categories 3 and 4 each
            // hold two of them, and OLD01 is the blocked one used by the refusal test.
            Write(folder, "Suppliers.json", new object[]
            {
                new { Code = "SUP01", Description = "Parts Inc", Category = 3, Telephone = "011", Contact = "Pat", DeliveryAddress1 = "Dock 1" },
                new { Code = "SUP02", Description = "Bolts Co", Category = 4 },
                new { Code = "ACE01", Description = "Ace Tools", Category = 3 },
                new { Code = "OLD01", Description = "Old Ltd", Category = 4, Blocked = true }
            });
            // Category codes 1 and 2 match the Category values of the customers above; the company
            // lists add a code 0 entry of their own in front of these.
            Write(folder, "CustomerCategories.json", new[] { new { CustCategoryCode = 1, CustCategoryDesc = "Retail" },
                new { CustCategoryCode = 2, CustCategoryDesc = "Wholesale" } });
            Write(folder, "SupplierCategories.json", new[] { new { SuppCategoryCode = 3, SuppCategoryDesc = "Spares" },
                new { SuppCategoryCode = 4, SuppCategoryDesc = "Hardware" } });
            // ITEM3 is blocked, so it may be listed but a document line that uses it is refused.
            Write(folder, "Inventory.json", new[]
            {
                new { Code = "ITEM1", Description = "Widget", Unit = "EA", SalesTaxType = 1, Physical = true, Blocked = false },
                new { Code = "ITEM2", Description = "Gadget", Unit = "BOX", SalesTaxType = 2, Physical = true, Blocked = false },
                new { Code = "ITEM3", Description = "Retired", Unit = "EA", SalesTaxType = 1, Physical = true, Blocked = true }
            });
            // Each item is linked to one store, so a store filter on 001 gives ITEM1 and ITEM3 and
            // a filter on 002 gives only ITEM2.
            Write(folder, "InventoryLinks.json", new[] { new { ItemCode = "ITEM1", StoreCode = "001" }, new { ItemCode = "ITEM2", StoreCode = "002" },
                new { ItemCode = "ITEM3", StoreCode = "001" } });
            // Store 003 is blocked and has no linked items; it still appears in every store list.
            Write(folder, "MultiStores.json", new[] { new { StoreCode = "001", Description = "Main", Blocked = false },
                new { StoreCode = "002", Description = "Branch", Blocked = false }, new { StoreCode = "003", Description = "Closed", Blocked = true } });
            // PX9 is the blocked cost code; PA1 and PB2 are the ones the documents and defaults
            // refer to.
            Write(folder, "CostCodes.json", new[] { new { JobCode = "PA1", JCDesc = "Project A", Blocked = false },
                new { JobCode = "PB2", JCDesc = "Project B", Blocked = false }, new { JobCode = "PX9", JCDesc = "Stopped", Blocked = true } });
            // REP1 is the salesman of SMI001's delivery address, so a new invoice for SMI001 picks
            // it up; REP9 is blocked.
            Write(folder, "SalesMen.json", new[]
            {
                new { Code = "REP1", Description = "Rep One", ComMethod = 0, Blocked = false, TargetAmount = new[] { 100.0, 200.0 } },
                new { Code = "REP9", Description = "Rep Gone", ComMethod = 1, Blocked = true, TargetAmount = new double[0] }
            });
            // User 1 holds the next document numbers that saving takes from and advances; user 2
            // has an empty NextNumber array and is only read.
            Write(folder, "AccountUsers.json", new[]
            {
                new { ID = 1, Description = "Admin", NextNumber = new[] { "", "", "INV0007", "CRN0001", "", "", "", "PIN0001", "PDN0001" } },
                new { ID = 2, Description = "Clerk", NextNumber = new string[0] }
            });
            // Rate 1 at 15 percent is the rate the invoice lines use: an inclusive 115 carries 15
            // of tax.
            Write(folder, "TaxRates.json", new[] { new { Number = 1, Description = "Standard", Percentage = 15.0 },
                new { Number = 2, Description = "Zero", Percentage = 0.0 } });
            // A year start of 2025-03-01 with 12 periods gives the March 2025 to February 2026
            // year, so 20250228 and 20260301 both fall outside it.
            Write(folder, "LedgerParameters.json", new { YearStart = "2025-03-01", NumberPeriodsThis = 12 });
            return folder;
        }

        /// <summary>
        /// A Pastel dataset over the folder: ZalvoviaClientID 0 None, 1 Property, 2 Relations.
        /// </summary>
        private string DataSet(string code, int zalvoviaClientID, string folder, bool usesZalvovia = true, int thirdPartyInterface = 0)
        {
            // The fixture takes the interface type before the usesZalvovia flag, the reverse of
            // this helper's parameter order.
            _service.CreateDataSet(code, zalvoviaClientID, thirdPartyInterface, usesZalvovia, folder);
            return code;
        }

        /// <summary>
        /// Static because xUnit makes a new class instance per test; comparing the fixture
        /// reference rebuilds the dataset if another fixture instance is in use.
        /// </summary>
        private static ServiceFixture _readOnlyService;
        private static string _readOnly;

        /// <summary>One dataset (None, not using Zalvovia) over a company folder that no test changes: the records of Company
        /// and WriteDocuments. Made once.</summary>
        private string ReadOnlyDataSet()
        {
            // On the first call for this fixture the folder, the documents and the dataset are
            // made; later calls return the cached code without touching the files.
            if (_readOnlyService != _service)
            {
                string folder = Company("readonly");
                WriteDocuments(folder);
                // Client kind 0 and no own tables, so only the company folder supplies the records
                // these tests read.
                _readOnly = DataSet("PASREAD", 0, folder, false);
                _readOnlyService = _service;
            }
            return _readOnly;
        }

        /// <summary>
        /// Reads the Code property of each element as a string; an element without Code gives null
        /// rather than throwing.
        /// </summary>
        private static string[] Codes(JToken list) => list.Select(m => (string)m["Code"]).ToArray();

        /// <summary>
        /// Passing the whole answer as the message puts the service's full reply into the failure
        /// output.
        /// </summary>
        private static void AssertFine(JToken answer) => Assert.True((bool)answer["Response"]["RequestSuccessful"], answer.ToString());

        /// <summary>
        /// Takes the Response object itself: GET answers wrap it under "Response", while POST and
        /// PUT calls return it directly, which is why callers index differently.
        /// </summary>
        private static void AssertError(string expected, JToken response)
        {
            Assert.False((bool)response["RequestSuccessful"]);
            Assert.Equal(expected, (string)response["ResponseError"]);
        }

        /// <summary>
        /// A customer invoice of DocumentType 0 with the given lines; passing no lines yields an
        /// empty DocumentLines array.
        /// </summary>
        private static object Invoice(string date, string customer, params object[] lines) =>
            new { DocumentType = 0, DocumentDate = date, CustomerCode = customer, DocumentLines = lines };

        /// <summary>
        /// An inventory line of LineType 0 whose description is the item code plus " line". The
        /// defaults are store 001, quantity 1, inclusive price 10 and tax type 1.
        /// </summary>
        private static object Line(string item, string store = "001", double quantity = 1, double price = 10, int taxType = 1) =>
            new { LineType = 0, LineDescription = item + " line", LineInventoryCode = item, LineMultiStoreCode = store, LineQuantity = quantity,
                  LineInclusivePrice = price, LineTaxType = taxType };

        #endregion

        [Fact]
        public void CustomersListReturnsTheRecordsOfTheCompanyFolder()
        {
            string ds = ReadOnlyDataSet();

            // Only the first page of two comes back, sorted by code, even though the file lists
            // SMI001 first.
            JToken answer = _service.Get($"api/customers/{ds}/false/false/false/true/none/-1/none/none/");

            AssertFine(answer);
            JToken customers = answer["CustomerModelList"];
            Assert.Equal(new[] { "BRO001", "SMI001" }, Codes(customers));
            Assert.Equal(new[] { "Brown, A", "Smith, J" }, customers.Select(c => (string)c["Description"]));
            // CurrentBalance is taken from each record's Balance value.
            Assert.Equal(new[] { 20.0, 150.5 }, customers.Select(c => (double)c["CurrentBalance"]));
            // The index 1 is SMI001, the only customer with a delivery address; DelAddress01
            // becomes the first entry of DeliveryAddress.
            Assert.Equal("Gate 3", (string)customers[1]["DeliveryAddress"][0]);
        }

        [Fact]
        public void CustomerIsReadWithDetailsCategoryAndBalance()
        {
            // A Relations dataset is used so that the CustomerDetails row seeded next is read into
            // CustomerDetailsRelationsInstance.
            string ds = DataSet("PASCUST", 2, Company("cust"));
            _service.Sql("DS_" + ds, "INSERT INTO CustomerDetails (CustCode, IdNumber, IsInactive) VALUES ('SMI001', @p0, 1)", "ID-7");

            // The code is given in lower case, so the lookup is expected to match SMI001
            // regardless of case.
            JToken customer = _service.Get($"api/customers/{ds}/smi001/false/true/true/true/");

            AssertFine(customer);
            Assert.Equal("Smith, J", (string)customer["Description"]);
            // Address always has five entries; only PostalAddress1 is set, so the other four come
            // back as empty strings.
            Assert.Equal(new[] { "1 Main Rd", "", "", "", "" }, customer["Address"].Select(a => (string)a));
            // Cellphone comes from the Cell of SMI001's delivery address, since the customer
            // record itself has none.
            Assert.Equal("0821", (string)customer["Cellphone"]);
            Assert.Equal(150.5, (double)customer["CurrentBalance"]);
            // TaxRefNo comes from ExemptRef and CreditLimit from the customer record, both under
            // AccountingInfo.
            Assert.Equal("T1", (string)customer["AccountingInfo"]["TaxRefNo"]);
            Assert.Equal(500, (int)customer["AccountingInfo"]["CreditLimit"]);
            Assert.Equal("Retail", (string)customer["CategoryInstance"]["Description"]);
            Assert.Equal("ID-7", (string)customer["CustomerDetailsRelationsInstance"]["IDNumber"]);
            Assert.True((bool)customer["CustomerDetailsRelationsInstance"]["IsInactive"]);
        }

        [Fact]
        public void CustomersAndSuppliersAreFilteredAndPaged()
        {
            string ds = ReadOnlyDataSet();
            // The route segments after the flags are search text, search mode, code to page after,
            // and category list, where "none" and -1 mean not given.
            string customers = $"api/customers/{ds}/false/false/false/false/";
            string suppliers = $"api/suppliers/{ds}/false/false/false/";

            JToken first = _service.Get(customers + "none/-1/none/none/");
            // Paging after SMI001 returns the next two codes, SMI002 and ZED001, and marks the
            // last page because nothing follows ZED001.
            JToken next = _service.Get(customers + "none/-1/SMI001/none/");
            Assert.Equal(new[] { "BRO001", "SMI001" }, Codes(first["CustomerModelList"]));
            // A full page of two with BRO001 and SMI001 still has SMI002 and ZED001 after it, so
            // LastPage is false.
            Assert.False((bool)first["LastPage"]);
            Assert.Equal(new[] { "SMI002", "ZED001" }, Codes(next["CustomerModelList"]));
            Assert.True((bool)next["LastPage"]);

            // Text "smi" with mode 0 matches the codes SMI001 and SMI002 despite the lower case.
            Assert.Equal(new[] { "SMI001", "SMI002" }, Codes(_service.Get(customers + "smi/0/none/none/")["CustomerModelList"]));
            // Text "LTD" with mode 1 finds only ZED001, whose description is "Zed Ltd"; none of
            // the codes contain that text.
            Assert.Equal(new[] { "ZED001" }, Codes(_service.Get(customers + "LTD/1/none/none/")["CustomerModelList"]));
            // The category list "2,x" yields BRO001 and ZED001, both category 2; the non-numeric
            // "x" adds no match and causes no error.
            Assert.Equal(new[] { "BRO001", "ZED001" }, Codes(_service.Get(customers + "none/-1/none/2,x/")["CustomerModelList"]));
            // A search that matches nothing is reported as a failed response with a message rather
            // than an empty list.
            AssertError("No customers found.", _service.Get(customers + "XYZ/0/none/none/")["Response"]);

            // Category 3 holds SUP01 and ACE01, returned sorted by code.
            Assert.Equal(new[] { "ACE01", "SUP01" }, Codes(_service.Get(suppliers + "none/-1/none/3/")["SupplierModelList"]));
            // Paging after ACE01 gives OLD01 and SUP01; SUP02 still follows, so this is not the
            // last page.
            JToken suppliersNext = _service.Get(suppliers + "none/-1/ACE01/none/");
            Assert.Equal(new[] { "OLD01", "SUP01" }, Codes(suppliersNext["SupplierModelList"]));
            Assert.False((bool)suppliersNext["LastPage"]);
            // Mode 1 matches "bolt" against the description "Bolts Co", ignoring case.
            Assert.Equal(new[] { "SUP02" }, Codes(_service.Get(suppliers + "bolt/1/none/none/")["SupplierModelList"]));
        }

        [Fact]
        public void CustomersAreCreatedUpdatedAndReadOnTheOwnTablesOfARelationsDataSet()
        {
            // A Relations dataset with own tables; category 5 exists only in its own table, not in
            // the company folder.
            string ds = DataSet("PASOWNC", 2, Company("ownc"));
            _service.Sql("DS_" + ds, "INSERT INTO CustomerCategories (Code, Description) VALUES (5, @p0)", "Own five");
            // Code is left empty because the new code, NEW01, is taken from the route.
            var customer = new { Code = "", Description = "New One", Address = new[] { "a1", "a2", "", "", "" },
                DeliveryAddress = new[] { "d1", "", "", "", "" }, Cellphone = "083", Telephone = "", Fax = "", Email = "n@x", Category = 5 };

            // The route's final true selects the dataset's own tables rather than the company
            // folder for this create.
            Assert.True((bool)_service.Call(HttpMethod.Post, $"api/customers/{ds}/NEW01/true/", customer)["RequestSuccessful"]);
            var update = new { Code = "NEW01", Description = "New One B", customer.Address, customer.DeliveryAddress, Cellphone = "084",
                customer.Telephone, customer.Fax, customer.Email, customer.Category, CustomerDetailsRelationsInstance = new { IDNumber = "ID9",
                IsInactive = true, Website = "", LocationWWW = "", LocationPath = "", FlaggedUser = "", Coordinates = "", CustFlagStageIDMulti = "" } };
            // The update carries a full CustomerDetailsRelationsInstance so the details row is
            // written together with the customer.
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/customers/{ds}/true/", update)["RequestSuccessful"]);

            // Reading back with own tables must return the updated description, the details and
            // category 5's description from the own table.
            JToken read = _service.Get($"api/customers/{ds}/NEW01/true/true/true/false/");
            AssertFine(read);
            Assert.Equal("New One B", (string)read["Description"]);
            Assert.Equal("084", (string)read["Cellphone"]);
            Assert.Equal(new[] { "a1", "a2", "", "", "" }, read["Address"].Select(a => (string)a));
            Assert.Equal("ID9", (string)read["CustomerDetailsRelationsInstance"]["IDNumber"]);
            Assert.True((bool)read["CustomerDetailsRelationsInstance"]["IsInactive"]);
            Assert.Equal("Own five", (string)read["CategoryInstance"]["Description"]);
            // Listing from own tables gives only NEW01, so none of the company folder's four
            // customers are mixed in.
            JToken list = _service.Get($"api/customers/{ds}/true/false/false/false/none/-1/none/none/");
            Assert.Equal(new[] { "NEW01" }, Codes(list["CustomerModelList"]));
            // Details that fail to save are reported, not answered as a success.
            JObject badDate = JObject.FromObject(update);
            // The same update is resent with only a FirstContactDate of 1700-01-01 added.
            badDate["CustomerDetailsRelationsInstance"]["FirstContactDate"] = "1700-01-01T00:00:00";
            Assert.False((bool)_service.Call(HttpMethod.Put, $"api/customers/{ds}/true/", badDate)["RequestSuccessful"]);
        }

        [Fact]
        public void DefaultCustomerFiltersComeFromTheOwnTable()
        {
            string ds = DataSet("PASDEFC", 2, Company("defc"));
            // The row is written straight into the own table, and the route returns it as the only
            // entry of CustomerListFilters.
            _service.Sql("DS_" + ds, "INSERT INTO MobileAppDefCustFilters (MobileAppDefCustFilterID, CustFilterType, IsEnabled, FilterValues) " +
                "VALUES (1, 2, 1, @p0)", "1,2");

            JToken answer = _service.Get($"api/customers/GetDefaultCustomerFilters/{ds}/");

            AssertFine(answer);
            Assert.Equal(2, (int)answer["CustomerListFilters"].Single()["CustFilterType"]);
            Assert.Equal("1,2", (string)answer["CustomerListFilters"].Single()["FilterValues"]);
        }

        [Fact]
        public void DefaultSupplierFiltersComeFromTheOwnTable()
        {
            string ds = DataSet("PASDEFS", 1, Company("defs"));
            // The same check for suppliers on a Property dataset, where the ID column comes back
            // as MobileAppDefSuppFilterID.
            _service.Sql("DS_" + ds, "INSERT INTO MobileAppDefSuppFilters (MobileAppDefSuppFilterID, SuppFilterType, IsEnabled, FilterValues) " +
                "VALUES (4, 3, 1, @p0)", "SC1");

            JToken answer = _service.Get($"api/suppliers/GetDefaultSupplierFilters/{ds}/");

            AssertFine(answer);
            Assert.Equal(4, (int)answer["SupplierListFilters"].Single()["MobileAppDefSuppFilterID"]);
            Assert.Equal("SC1", (string)answer["SupplierListFilters"].Single()["FilterValues"]);
        }

        [Fact]
        public void SupplierIsListedAndReadFromTheCompany()
        {
            string ds = ReadOnlyDataSet();

            // With no own tables, the first page of suppliers is ACE01 and OLD01, and each carries
            // its category from the company folder.
            JToken list = _service.Get($"api/suppliers/{ds}/false/true/true/none/-1/none/none/");
            // No trailing slash here; the test expects the route to match either way.
            JToken supplier = _service.Get($"api/suppliers/{ds}/SUP01/false/true/true");

            AssertFine(list);
            Assert.Equal(new[] { "ACE01", "OLD01" }, Codes(list["SupplierModelList"]));
            Assert.Equal(new[] { "Spares", "Hardware" }, list["SupplierModelList"].Select(s => (string)s["CategoryInstance"]["Description"]));
            AssertFine(supplier);
            Assert.Equal("Parts Inc", (string)supplier["Description"]);
            Assert.Equal("011", (string)supplier["Telephone"]);
            // DeliveryAddress1 of the record becomes the first entry of DeliveryAddress.
            Assert.Equal("Dock 1", (string)supplier["DeliveryAddress"][0]);
            Assert.Equal("Spares", (string)supplier["CategoryInstance"]["Description"]);
        }

        [Fact]
        public void SuppliersAreCreatedUpdatedAndReadOnTheOwnTablesOfAPropertyDataSet()
        {
            // A Property dataset with own tables; category SC1 exists only in its
            // SupplierCategories table.
            string ds = DataSet("PASOWNS", 1, Company("owns"));
            _service.Sql("DS_" + ds, "INSERT INTO SupplierCategories (Code, Description) VALUES ('SC1', @p0)", "Plumbing");
            string[] five = { "", "", "", "", "" };
            // The supplier body has no Category; the category seen later comes from the
            // category-service links sent in the update.
            var supplier = new { Code = "", Description = "Sup New", Address = new[] { "a1", "", "", "", "" }, DeliveryAddress = five,
                UserFields = new[] { "u1", "", "", "", "" }, Cellphone = "", Telephone = "011", Fax = "", Email = "" };

            Assert.True((bool)_service.Call(HttpMethod.Post, $"api/suppliers/{ds}/SNEW1/true/", supplier)["RequestSuccessful"]);
            var update = new { Code = "SNEW1", Description = "Sup New B", supplier.Address, supplier.DeliveryAddress, supplier.UserFields,
                supplier.Cellphone, Telephone = "012", supplier.Fax, supplier.Email,
                SupplierDetailsPropertyInstance = new { Type = 2, LinkedCust = "", LinkedSupp = "", UseTax = true, TaxNumber = "VAT9" },
                SupplierCategoryServiceList = new[] { new { CategoryCode = "SC1", ServiceCode = "S1" } } };
            // The update also writes SupplierDetailsPropertyInstance and one category-service link
            // from SC1 to service S1.
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/suppliers/{ds}/true/", update)["RequestSuccessful"]);

            JToken read = _service.Get($"api/suppliers/{ds}/SNEW1/true/true/true");
            AssertFine(read);
            Assert.Equal("Sup New B", (string)read["Description"]);
            Assert.Equal("012", (string)read["Telephone"]);
            Assert.Equal("u1", (string)read["UserFields"][0]);
            Assert.Equal("VAT9", (string)read["SupplierDetailsPropertyInstance"]["TaxNumber"]);
            // The category description "Plumbing" is found through the SC1 link, since the
            // supplier record itself names no category.
            Assert.Equal("Plumbing", (string)read["CategoryInstance"]["Description"]);
            // Own-table listing returns only SNEW1, together with its category-service links.
            JToken list = _service.Get($"api/suppliers/{ds}/true/false/true/none/-1/none/none/");
            Assert.Equal(new[] { "SNEW1" }, Codes(list["SupplierModelList"]));
            Assert.Equal("S1", (string)list["SupplierModelList"][0]["SupplierCategoryServiceList"].Single()["ServiceCode"]);
        }

        [Fact]
        public void CustomerCategoriesComeFromTheCompanyOrTheOwnTable()
        {
            string ds = DataSet("PASCCAT", 2, Company("ccat"));
            _service.Sql("DS_" + ds, "INSERT INTO CustomerCategories (Code, Description) VALUES (5, @p0)", "Own five");

            // Company categories start with a "No category" entry ahead of the two in the file.
            JToken pastel = _service.Get($"api/customercategories/{ds}/false");
            Assert.Equal(new[] { "No category", "Retail", "Wholesale" }, pastel["CustomerCategoryModelList"].Select(c => (string)c["Description"]));
            Assert.Equal("Wholesale", (string)_service.Get($"api/customercategories/{ds}/false/2")["Description"]);
            // With true only the own table's category 5 is listed, and its code comes back as the
            // string "5".
            Assert.Equal(new[] { "5" }, Codes(_service.Get($"api/customercategories/{ds}/true")["CustomerCategoryModelList"]));
            Assert.Equal("Own five", (string)_service.Get($"api/customercategories/{ds}/true/5")["Description"]);
        }

        [Fact]
        public void SupplierCategoriesComeFromTheCompanyOrTheOwnTable()
        {
            string ds = DataSet("PASSCAT", 1, Company("scat"));
            _service.Sql("DS_" + ds, "INSERT INTO SupplierCategories (Code, Description) VALUES ('S7', @p0)", "Own seven");

            JToken pastel = _service.Get($"api/suppliercategories/{ds}/false");
            // The company list gives codes "0", "3" and "4", where "0" is the added no-category
            // entry.
            Assert.Equal(new[] { "0", "3", "4" }, Codes(pastel["SupplierCategoryModelList"]));
            Assert.Equal("Hardware", (string)_service.Get($"api/suppliercategories/{ds}/false/4")["Description"]);
            // The own table holds only S7, so the company's categories are not included.
            Assert.Equal(new[] { "S7" }, Codes(_service.Get($"api/suppliercategories/{ds}/true")["SupplierCategoryModelList"]));
            Assert.Equal("Own seven", (string)_service.Get($"api/suppliercategories/{ds}/true/S7")["Description"]);
        }

        [Fact]
        public void RelationsCustomersAreFilteredByActiveStateStatusAndCategory()
        {
            string ds = DataSet("PASRELC", 2, Company("relc"));
            // SMI001, SMI002 and ZED001 are marked active and BRO001 inactive, which decides the
            // first three queries below.
            foreach (string code in new[] { "SMI001", "SMI002", "ZED001" })
                _service.Sql("DS_" + ds, "INSERT INTO CustomerDetails (CustCode, IsInactive) VALUES (@p0, 0)", code);
            _service.Sql("DS_" + ds, "INSERT INTO CustomerDetails (CustCode, IsInactive) VALUES ('BRO001', 1)");
            _service.Sql("DS_" + ds, "INSERT INTO StatusSetup (Id, Description) VALUES (1, 'Stage')");
            // Status 11 is named through @p0 so the assertion below can match its description;
            // status 12 is a second status in the same group.
            _service.Sql("DS_" + ds, "INSERT INTO Status (Id, Status, Color, StatusDescNum) VALUES (11, @p0, 255, 1), (12, 'Cold', 0, 1)", "Hot");
            // Cust 1 marks these links as customer links; SMI001 gets status 11 and SMI002 gets
            // status 12.
            _service.Sql("DS_" + ds, "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('SMI001', 1, 11, 1), ('SMI002', 1, 12, 1)");
            string path = $"api/relationscustomers/{ds}/";

            // The fourth segment is the active state; 0 gives the active customers SMI001 and
            // SMI002 as the first page, with ZED001 still to come.
            JToken active = _service.Get(path + "none/-1/none/0/none/-1/-1/-1/");
            AssertFine(active);
            Assert.Equal(new[] { "SMI001", "SMI002" }, Codes(active["CustomerModelList"]));
            Assert.False((bool)active["LastPage"]);
            // Active state 1 returns only BRO001, the single customer marked inactive.
            Assert.Equal(new[] { "BRO001" }, Codes(_service.Get(path + "none/-1/none/1/none/-1/-1/-1/")["CustomerModelList"]));
            // Active state 2 with status 11 leaves only SMI001, the one customer linked to that
            // status.
            JToken hot = _service.Get(path + "none/-1/none/2/none/11/-1/-1/");
            Assert.Equal(new[] { "SMI001" }, Codes(hot["CustomerModelList"]));
            // The status link is embedded in the customer with its description read from the
            // Status table.
            Assert.Equal("Hot", (string)hot["CustomerModelList"][0]["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            // Paging after SMI002 with category 2 skips BRO001, which sorts before it, and returns
            // only ZED001.
            Assert.Equal(new[] { "ZED001" }, Codes(_service.Get(path + "none/-1/SMI002/2/2/-1/-1/-1/")["CustomerModelList"]));
        }

        [Fact]
        public void RelationsSuppliersAreFilteredByActiveStateStatusAndCategory()
        {
            string ds = DataSet("PASRELS", 2, Company("rels"));
            // SUP01, SUP02 and OLD01 are active and ACE01 inactive; OLD01 is blocked in the
            // company folder but still active here.
            foreach (string code in new[] { "SUP01", "SUP02", "OLD01" })
                _service.Sql("DS_" + ds, "INSERT INTO SupplierDetails (SuppCode, IsInactive) VALUES (@p0, 0)", code);
            _service.Sql("DS_" + ds, "INSERT INTO SupplierDetails (SuppCode, IsInactive) VALUES ('ACE01', 1)");
            _service.Sql("DS_" + ds, "INSERT INTO SupplierStatus (Id, Status, Color, StatusDescNum) VALUES (21, @p0, 5, 1)", "Gold");
            // Only the link with Cust 0 belongs to a supplier; SMI001's link to the same status
            // must not add anything to supplier results.
            _service.Sql("DS_" + ds, "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('SUP02', 1, 21, 0), ('SMI001', 1, 21, 1)");
            string path = $"api/relationssuppliers/{ds}/";

            JToken active = _service.Get(path + "none/-1/none/0/none/-1/-1/-1/");
            AssertFine(active);
            // The active suppliers sorted by code are OLD01, SUP01 and SUP02, so a page of two
            // ends at SUP01.
            Assert.Equal(new[] { "OLD01", "SUP01" }, Codes(active["SupplierModelList"]));
            Assert.Equal(new[] { "SUP02" }, Codes(_service.Get(path + "none/-1/none/2/none/21/-1/-1/")["SupplierModelList"]));
            // Active state 2 includes inactive ACE01, which together with SUP01 forms category 3.
            Assert.Equal(new[] { "ACE01", "SUP01" }, Codes(_service.Get(path + "none/-1/none/2/3/-1/-1/-1/")["SupplierModelList"]));
            Assert.Equal(new[] { "ACE01" }, Codes(_service.Get(path + "none/-1/none/1/none/-1/-1/-1/")["SupplierModelList"]));
        }

        [Fact]
        public void CostCodesAreCreatedUpdatedReadAndListed()
        {
            // The folder is kept so the cost code file can be read back after the service writes
            // to it.
            string folder = Company("cost");
            string ds = DataSet("PASCOST", 0, folder, false);

            // Create takes the new code PC3 from the route while the body's Code stays empty.
            Assert.True((bool)_service.Call(HttpMethod.Post, $"api/costcodes/{ds}/PC3", new { Code = "", Description = "Project C" })["RequestSuccessful"]);
            // The update route gives the code in lower case and is expected to change PA1,
            // including setting Blocked.
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/costcodes/{ds}/pa1", new { Code = "PA1", Description = "Project A2", Blocked = true })["RequestSuccessful"]);

            JToken list = _service.Get($"api/costcodes/{ds}");
            // The list order is not checked, so both sides are sorted; the blocked PX9 is still
            // listed.
            Assert.Equal(new[] { "PA1", "PB2", "PC3", "PX9" }, Codes(list["CostCodeModelList"]).OrderBy(c => c));
            JToken updated = _service.Get($"api/costcodes/{ds}/PA1");
            Assert.Equal("Project A2", (string)updated["Description"]);
            Assert.True((bool)updated["Blocked"]);
            Assert.Equal("Project C", (string)_service.Get($"api/costcodes/{ds}/PC3")["Description"]);
            // The file itself must now hold four records: the three written by Company plus PC3,
            // with PA1 changed in place.
            Assert.Equal(4, Read(folder, "CostCodes.json").Count());
        }

        [Fact]
        public void InventoryIsListedForOneStoreAndReadByCode()
        {
            string ds = ReadOnlyDataSet();

            // Store 001 gives ITEM1 and the blocked ITEM3, and the answer also carries every
            // store, blocked 003 included.
            JToken list = _service.Get($"api/inventory/{ds}/001/true/0");
            JToken item = _service.Get($"api/inventory/{ds}/ITEM2");

            AssertFine(list);
            Assert.Equal(new[] { "ITEM1", "ITEM3" }, Codes(list["InventoryModelList"]));
            Assert.Equal(new[] { "001", "002", "003" }, Codes(list["MultiStoreModelList"]));
            // With store 002 and the flag false, only ITEM2 is returned.
            Assert.Equal(new[] { "ITEM2" }, Codes(_service.Get($"api/inventory/{ds}/002/false/0")["InventoryModelList"]));
            AssertFine(item);
            Assert.Equal("Gadget", (string)item["Description"]);
            // UnitSize is filled from the record's Unit.
            Assert.Equal("BOX", (string)item["UnitSize"]);
            Assert.Equal(2, (int)item["SalesTaxType"]);
        }

        [Fact]
        public void AccountUsersAreListedAndRead()
        {
            string ds = ReadOnlyDataSet();

            // Users are listed in file order, and each can also be read by its numeric ID.
            JToken list = _service.Get($"api/pastelusers/{ds}");

            Assert.Equal(new[] { "Admin", "Clerk" }, list["PastelUserModelList"].Select(u => (string)u["Description"]));
            Assert.Equal("Clerk", (string)_service.Get($"api/pastelusers/{ds}/2")["Description"]);
        }

        [Fact]
        public void SalesMenAreCreatedUpdatedReadAndListed()
        {
            // A dataset of its own, because REP2 is added and REP1 is changed in the salesman
            // file.
            string ds = DataSet("PASREP", 0, Company("rep"), false);

            // The body's TargetPercentage is sent as well, though only TargetAmount is checked
            // after reading back.
            Assert.True((bool)_service.Call(HttpMethod.Post, $"api/salesman/{ds}/REP2",
                new { Code = "", Description = "Rep Two", CommissionMethod = 1, TargetAmount = new[] { 5.0, 6.0 }, TargetPercentage = new[] { 1.0 } })["RequestSuccessful"]);
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/salesman/{ds}/REP1",
                new { Code = "REP1", Description = "Rep One B", CommissionMethod = 0, TargetAmount = new[] { 7.0 }, TargetPercentage = new double[0] })["RequestSuccessful"]);

            Assert.Equal(new[] { "REP1", "REP2", "REP9" }, Codes(_service.Get($"api/salesman/{ds}")["SalesManModelList"]).OrderBy(c => c));
            JToken created = _service.Get($"api/salesman/{ds}/REP2");
            Assert.Equal("Rep Two", (string)created["Description"]);
            Assert.Equal(1, (int)created["CommissionMethod"]);
            // TargetAmount is read back padded with zeros to five entries: the two given values 5
            // and 6 are followed by three zeros.
            Assert.Equal(new[] { 5.0, 6.0, 0, 0, 0 }, created["TargetAmount"].Select(t => (double)t));
            JToken updated = _service.Get($"api/salesman/{ds}/REP1");
            Assert.Equal("Rep One B", (string)updated["Description"]);
            // Updating REP1 to the single amount 7 replaces its earlier 100 and 200 rather than
            // merging with them, then pads to five.
            Assert.Equal(new[] { 7.0, 0, 0, 0, 0 }, updated["TargetAmount"].Select(t => (double)t));
        }

        [Fact]
        public void TaxRatesAreListedAndRead()
        {
            string ds = ReadOnlyDataSet();

            JToken list = _service.Get($"api/taxrates/{ds}");
            JToken rate = _service.Get($"api/taxrates/{ds}/1");

            // Rates are listed in file order, with descriptions exposed as TaxRateDescription.
            Assert.Equal(new[] { "Standard", "Zero" }, list["TaxRateList"].Select(t => (string)t["TaxRateDescription"]));
            Assert.Equal(15.0, (double)rate["TaxRatePercentage"]);
            Assert.Equal("Standard", (string)rate["TaxRateDescription"]);
        }

        [Fact]
        public void MultiStoresAreListedAndRead()
        {
            string ds = ReadOnlyDataSet();

            // All three stores are listed in file order, including the blocked store 003.
            Assert.Equal(new[] { "Main", "Branch", "Closed" }, _service.Get($"api/multistores/{ds}")["MultiStoreModelList"].Select(s => (string)s["Description"]));
            JToken store = _service.Get($"api/multistores/{ds}/003");
            Assert.Equal("Closed", (string)store["Description"]);
            Assert.True((bool)store["Blocked"]);
        }

        [Fact]
        public void InvoicingDefaultsLookUpEachGivenCode()
        {
            string ds = ReadOnlyDataSet();

            // The segments are user ID, salesman, cost code, store and tax rate; each given value
            // is looked up on its own.
            JToken all = _service.Get($"api/invoicingdefaults/{ds}/2/REP1/PB2/002/2");
            // "none" and -1 leave the salesman, cost code, store and tax rate lookups out, so
            // those instances come back as JSON null.
            JToken userOnly = _service.Get($"api/invoicingdefaults/{ds}/1/none/none/none/-1");

            AssertFine(all);
            Assert.Equal("Clerk", (string)all["PastelUserInstance"]["Description"]);
            Assert.Equal("Rep One", (string)all["SalesManInstance"]["Description"]);
            Assert.Equal("Project B", (string)all["CostCodeInstance"]["Description"]);
            Assert.Equal("Branch", (string)all["MultiStoreInstance"]["Description"]);
            Assert.Equal("Zero", (string)all["TaxRateInstance"]["TaxRateDescription"]);
            Assert.Equal("Admin", (string)userOnly["PastelUserInstance"]["Description"]);
            Assert.Equal(JTokenType.Null, userOnly["SalesManInstance"].Type);
            Assert.Equal(JTokenType.Null, userOnly["TaxRateInstance"].Type);
        }

        /// <summary>Documents already in the company: two customer invoices, a credit note in a batch and another account's invoice.</summary>
        private static void WriteDocuments(string folder)
        {
            // SMI001 has INV0003 and INV0004 with DocumentType 3, and CRN0001 with DocumentType
            // 104; INV0005 belongs to BRO001. INV0004 is dated September 2025, outside the ranges
            // queried below.
            Write(folder, "HistoryHeaders.json", new object[]
            {
                new { DocumentType = 3, DocumentNumber = "INV0003", CustomerCode = "SMI001", DocumentDate = "2025-04-10", Total = 200.0, TotalTax = 30.0,
                      SalesManCode = "REP1", CostCode = "PA1", OrderNumber = "ORD9", Contact = "John", UserID = 1 },
                new { DocumentType = 104, DocumentNumber = "CRN0001", CustomerCode = "SMI001", DocumentDate = "2025-05-01", Total = 10.0, TotalTax = 1.5 },
                new { DocumentType = 3, DocumentNumber = "INV0004", CustomerCode = "SMI001", DocumentDate = "2025-09-01", Total = 1.0 },
                new { DocumentType = 3, DocumentNumber = "INV0005", CustomerCode = "BRO001", DocumentDate = "2025-04-11", Total = 1.0 }
            });
            // Only INV0003 has lines; the third line has an empty description, and reading the
            // document is expected to leave it out.
            Write(folder, "HistoryLines.json", new object[]
            {
                new { DocumentType = 3, DocumentNumber = "INV0003", CustomerCode = "SMI001", LinkNum = 1, SearchType = 4, ItemCode = "ITEM1",
                      Description = "Widgets", MultiStore = "001", Qty = 2.0, InclusivePrice = 115.0, TaxType = 1, TaxAmt = 30.0 },
                new { DocumentType = 3, DocumentNumber = "INV0003", CustomerCode = "SMI001", LinkNum = 2, SearchType = 7, Description = "Thanks" },
                new { DocumentType = 3, DocumentNumber = "INV0003", CustomerCode = "SMI001", LinkNum = 3, SearchType = 7, Description = "" }
            });
        }

        [Fact]
        public void DocumentsAreListedByAccountTypeAndPeriodAndReadWithLines()
        {
            string ds = ReadOnlyDataSet();

            // Type 0 over January to August 2025 leaves only INV0003, since INV0004 is dated later
            // and CRN0001 is of another type.
            JToken invoices = _service.Get($"api/documents/{ds}/SMI001/0/20250101/20250831/true/true/");
            // Type 2 over the same range returns both INV0003 and CRN0001, each with its own
            // status.
            JToken all = _service.Get($"api/documents/{ds}/SMI001/2/20250101/20250831/false/false/");
            // Reads one document by account, number and type, with lines.
            JToken invoice = _service.Get($"api/documents/{ds}/SMI001/INV0003/0/true/true");

            AssertFine(invoices);
            JToken header = invoices["DocumentHeaderModelList"].Single();
            Assert.Equal("INV0003", (string)header["DocumentNumber"]);
            // The stored date "2025-04-10" is returned in the compact form "20250410".
            Assert.Equal("20250410", (string)header["DocumentDate"]);
            Assert.Equal("Updated", (string)header["Status"]);
            // The stored Total of 200 is returned with TotalTax 30 added, giving 230.
            Assert.Equal(230.0, (double)header["Total"]);
            // The salesman and cost code descriptions are looked up from REP1 and PA1 in the
            // company files.
            Assert.Equal("Rep One", (string)header["SalesManDesc"]);
            Assert.Equal("Project A", (string)header["CostCodeDesc"]);
            // The empty third line is dropped, leaving two lines.
            Assert.Equal(new[] { "Widgets", "Thanks" }, header["DocumentLines"].Select(l => (string)l["LineDescription"]));
            // The line's stored TaxAmt is 30 for Qty 2, while LineTaxAmount is expected to be 15,
            // and LineTaxPerc is 15 from tax rate 1.
            Assert.Equal(15.0, (double)header["DocumentLines"][0]["LineTaxAmount"]);
            Assert.Equal(15.0, (double)header["DocumentLines"][0]["LineTaxPerc"]);
            Assert.Equal(new[] { "INV0003", "CRN0001" }, all["DocumentHeaderModelList"].Select(h => (string)h["DocumentNumber"]));
            Assert.Equal(new[] { "Updated", "Open Batch" }, all["DocumentHeaderModelList"].Select(h => (string)h["Status"]));
            AssertFine(invoice);
            Assert.Equal("ORD9", (string)invoice["OrderNumber"]);
            Assert.Equal("ITEM1", (string)invoice["DocumentLines"][0]["LineInventoryCode"]);
            // The document read by number also has two lines, since the line with an empty
            // description is left out here too.
            Assert.Equal(2, invoice["DocumentLines"].Count());
        }

        [Fact]
        public void NewDocumentComesWithContactTemplateAndDefaults()
        {
            string ds = ReadOnlyDataSet();

            // For customer SMI001 the template is INV0003 with user 1, salesman REP1, store 001
            // and tax rate 1; the cost code is not given.
            JToken fromInvoice = _service.Get($"api/documents/GetNewDocument/{ds}/0/SMI001/0/INV0003/1/REP1/none/001/1/");
            // For supplier SUP01 the template is not given (-1 and "none"), so
            // TemplateDocumentInstance is null while the defaults are still filled.
            JToken forSupplier = _service.Get($"api/documents/GetNewDocument/{ds}/1/SUP01/-1/none/2/none/PB2/none/-1/");

            AssertFine(fromInvoice);
            Assert.Equal("Smith, J", (string)fromInvoice["CustomerInstance"]["Description"]);
            Assert.Equal("INV0003", (string)fromInvoice["TemplateDocumentInstance"]["DocumentNumber"]);
            // The template keeps only its two non-empty lines.
            Assert.Equal(2, fromInvoice["TemplateDocumentInstance"]["DocumentLines"].Count());
            Assert.Equal("Admin", (string)fromInvoice["DefaultsInstance"]["PastelUserInstance"]["Description"]);
            Assert.Equal("Rep One", (string)fromInvoice["DefaultsInstance"]["SalesManInstance"]["Description"]);
            Assert.Equal("Main", (string)fromInvoice["DefaultsInstance"]["MultiStoreInstance"]["Description"]);
            Assert.Equal("Standard", (string)fromInvoice["DefaultsInstance"]["TaxRateInstance"]["TaxRateDescription"]);
            AssertFine(forSupplier);
            Assert.Equal("Parts Inc", (string)forSupplier["SupplierInstance"]["Description"]);
            Assert.Equal(JTokenType.Null, forSupplier["TemplateDocumentInstance"].Type);
            Assert.Equal("Clerk", (string)forSupplier["DefaultsInstance"]["PastelUserInstance"]["Description"]);
            Assert.Equal("Project B", (string)forSupplier["DefaultsInstance"]["CostCodeInstance"]["Description"]);
        }

        [Fact]
        public void DocumentIsSavedWithTheUsersNextNumber()
        {
            // Its own folder, since saving writes HistoryHeaders.json and advances a number in
            // AccountUsers.json.
            string folder = Company("save");
            string ds = DataSet("PASSAVE", 0, folder, false);
            // The invoice gives no contact, salesman or delivery address, so those must be filled
            // from SMI001's delivery address. The second line has LineType 1 and only a
            // description.
            var invoice = new { DocumentType = 0, DocumentDate = "20250615", CustomerCode = "SMI001", MessageLines = new[] { "hello" },
                OrderNumber = "ORD1", CostCode = "PB2", DocumentLines = new object[] { Line("ITEM1", quantity: 2, price: 115),
                new { LineType = 1, LineDescription = "a note" } } };
            // A supplier invoice of DocumentType 2 on store 002 with tax type 2.
            var supplierInvoice = new { DocumentType = 2, DocumentDate = "20250616", SupplierCode = "SUP01", DocumentLines = new[] { Line("ITEM2", "002", 1, 10, 2) } };

            // The route's 1 is the account user whose NextNumber supplies the reference, and false
            // marks a customer document.
            JToken saved = _service.Call(HttpMethod.Post, $"api/documents/{ds}/1/false", invoice);
            JToken savedSupplier = _service.Call(HttpMethod.Post, $"api/documents/{ds}/1/true", supplierInvoice);

            Assert.True((bool)saved["RequestSuccessful"], saved.ToString());
            // The customer invoice takes INV0007 from the third entry of user 1's NextNumber.
            Assert.Equal("INV0007", (string)saved["DocumentReference"]);
            // The supplier invoice takes PIN0001, another entry of the same user's array.
            Assert.Equal("PIN0001", (string)savedSupplier["DocumentReference"]);
            // After saving, the third entry has moved on from INV0007 to INV0008 in the file
            // itself.
            Assert.Equal("INV0008", (string)Read(folder, "AccountUsers.json")[0]["NextNumber"][2]);
            JToken header = _service.Get($"api/documents/{ds}/SMI001/INV0007/0/true/false");
            // A newly saved document is read back with status "Open Batch".
            Assert.Equal("Open Batch", (string)header["Status"]);
            Assert.Equal("20250615", (string)header["DocumentDate"]);
            // Quantity 2 at an inclusive 115 gives a total of 230, of which 30 is tax at the 15
            // percent of rate 1.
            Assert.Equal(230.0, (double)header["Total"]);
            Assert.Equal(30.0, (double)header["TotalTax"]);
            // ContactPerson, salesman and delivery address all come from SMI001's delivery address
            // record.
            Assert.Equal("John", (string)header["ContactPerson"]);
            Assert.Equal("REP1", (string)header["SalesManCode"]);
            Assert.Equal("Gate 3", (string)header["DeliveryAddress"][0]);
            Assert.Equal(new[] { "ITEM1 line", "a note" }, header["DocumentLines"].Select(l => (string)l["LineDescription"]));
            Assert.Equal(15.0, (double)header["DocumentLines"][0]["LineTaxAmount"]);
            Assert.Equal(104, (int)Read(folder, "HistoryHeaders.json")[0]["PPeriod"]);
        }

        [Fact]
        public void DocumentIsRefusedForBlockedRecordsAndDatesOutOfPeriod()
        {
            string folder = Company("refuse");
            string ds = DataSet("PASREFU", 0, folder, false);
            string post = $"api/documents/{ds}/1/false";
            // Each case sends one invoice to the same route, with user 1 and a customer document.
            Func<object, JToken> save = body => _service.Call(HttpMethod.Post, post, body);

            // The blocked customer is refused before anything is saved.
            AssertError("Pastel Customer with code 'ZED001' is blocked.", save(Invoice("20250615", "ZED001", Line("ITEM1"))));
            AssertError("Pastel Supplier with code 'OLD01' is blocked.",
                save(new { DocumentType = 2, DocumentDate = "20250615", SupplierCode = "OLD01", DocumentLines = new[] { Line("ITEM1") } }));
            // Blocked items and blocked stores are checked per line.
            AssertError("Pastel Inventory item with code 'ITEM3' is blocked.", save(Invoice("20250615", "SMI001", Line("ITEM3"))));
            AssertError("Pastel Multistore with code '003' is blocked.", save(Invoice("20250615", "SMI001", Line("ITEM1", "003"))));
            AssertError("Cost Code with code 'PX9' is blocked.",
                save(new { DocumentType = 0, DocumentDate = "20250615", CustomerCode = "SMI001", CostCode = "PX9", DocumentLines = new[] { Line("ITEM1") } }));
            AssertError("Sales Analysis Code with code 'REP9' is blocked.",
                save(new { DocumentType = 0, DocumentDate = "20250615", CustomerCode = "SMI001", SalesManCode = "REP9", DocumentLines = new[] { Line("ITEM1") } }));
            // 20260301 is the day after the year ends in February 2026.
            AssertError("Invoice date is out of period.", save(Invoice("20260301", "SMI001", Line("ITEM1"))));
            // 20250228 is the day before the year starts on 2025-03-01.
            AssertError("Invoice date is out of period.", save(Invoice("20250228", "SMI001", Line("ITEM1"))));
            // An invoice with an empty DocumentLines array is refused with this message, spelling
            // included.
            AssertError("Pastel Source Document must contain atleast 1 line.", save(Invoice("20250615", "SMI001")));
            // An unknown account user in the route is refused with its ID in the message.
            AssertError("Pastel Account User with ID '9' not found.",
                _service.Call(HttpMethod.Post, $"api/documents/{ds}/9/false", Invoice("20250615", "SMI001", Line("ITEM1"))));

            // No refused document has written a history file.
            Assert.False(File.Exists(Path.Combine(folder, "HistoryHeaders.json")));
            // No refused document has taken a number, so the user's next invoice number is still
            // INV0007.
            Assert.Equal("INV0007", (string)Read(folder, "AccountUsers.json")[0]["NextNumber"][2]);
        }

        [Fact]
        public void PastelCustomerDetailsFollowTheClientKind()
        {
            // Three datasets of client kinds 1, 2 and 0 share one folder; each has its own tables,
            // so seeded rows reach only one of them.
            string folder = Company("kindc");
            string property = DataSet("PASKCP", 1, folder);
            string relations = DataSet("PASKCR", 2, folder);
            string none = DataSet("PASKCN", 0, folder);
            // The first day of the current month, so the contract always spans the run date and
            // the booking below always starts in the current month.
            DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            _service.Sql("DS_" + property, "INSERT INTO CustomerDetails (CustCode, PaymentReferenceNumber) VALUES ('SMI001', @p0)", "PR1");
            _service.Sql("DS_" + property, "INSERT INTO CorporateCustomer (ClientCode) VALUES ('SMI001')");
            _service.Sql("DS_" + property, "INSERT INTO CustomerTaxRef ([Number], RefNum) VALUES ('SMI001', @p0)", "TX1");
            _service.Sql("DS_" + property, "INSERT INTO Item (Code, Description) VALUES ('RM1', @p0)", "Room one");
            // Contract 7 runs from a year before this month to a year after it, and is neither
            // cancelled nor without reservations.
            _service.Sql("DS_" + property, "INSERT INTO Contracts (Id, CustomerCode, DateStart, DateEnd, ReservationsMade, Cancelled) " +
                "VALUES (7, 'SMI001', @p0, @p1, 1, 0)", month.AddYears(-1), month.AddYears(1));
            _service.Sql("DS_" + property, "INSERT INTO ContractItems (ContractID, ItemCode) VALUES (7, 'RM1')");
            // Booking 70 arrives on the first of this month for item RM1 under contract 7, so it
            // is reported as the current month's booking.
            _service.Sql("DS_" + property, "INSERT INTO Bookings (BookingNumber, ItemCode, ClientCode, ArrivalDate, DepartureDate, Status, ContractID) " +
                "VALUES (70, 'RM1', 'SMI001', @p0, @p1, 'B', 7)", month, month.AddDays(10));
            _service.Sql("DS_" + relations, "INSERT INTO CustomerDetails (CustCode, IdNumber) VALUES ('BRO001', @p0)", "B-ID");
            _service.Sql("DS_" + relations, "INSERT INTO Status (Id, Status, StatusDescNum) VALUES (11, @p0, 1)", "Hot");
            _service.Sql("DS_" + relations, "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('BRO001', 1, 11, 1)");
            string list = "/false/true/true/false/none/-1/none/none/";

            // Index 1 is SMI001, since BRO001 sorts first on the page.
            JToken smith = _service.Get($"api/customers/{property}{list}")["CustomerModelList"][1];
            Assert.Equal("PR1", (string)smith["CustomerDetailsPropertyInstance"]["PaymentReferenceNumber"]);
            Assert.True((bool)smith["CorporateCustomer"]);
            // TaxRefNo comes from the CustomerTaxRef row seeded for this dataset, not from the
            // company record.
            Assert.Equal("TX1", (string)smith["TaxRefNo"]);
            // The active lease gives booking 70 and the description of its item RM1.
            Assert.Equal(70, (int)smith["ActiveLease"]["CurrentMonthBookingNumber"]);
            Assert.Equal("Room one", (string)smith["ActiveLease"]["ItemDesc"]);
            Assert.Equal("Retail", (string)smith["CategoryInstance"]["Description"]);
            // On the Relations dataset, index 0 is BRO001, which carries its own details and
            // status link.
            JToken brown = _service.Get($"api/customers/{relations}{list}")["CustomerModelList"][0];
            Assert.Equal("B-ID", (string)brown["CustomerDetailsRelationsInstance"]["IDNumber"]);
            Assert.Equal("Hot", (string)brown["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            // The client kind 0 dataset returns no details objects, only the company category of
            // BRO001.
            JToken plain = _service.Get($"api/customers/{none}{list}")["CustomerModelList"][0];
            Assert.Equal(JTokenType.Null, plain["CustomerDetailsRelationsInstance"].Type);
            Assert.Equal(JTokenType.Null, plain["CustomerDetailsPropertyInstance"].Type);
            Assert.Equal("Wholesale", (string)plain["CategoryInstance"]["Description"]);
        }

        [Fact]
        public void PastelSupplierDetailsFollowTheClientKind()
        {
            string folder = Company("kinds");
            string property = DataSet("PASKSP", 1, folder);
            string relations = DataSet("PASKSR", 2, folder);
            string none = DataSet("PASKSN", 0, folder);
            // The Property details table is keyed by Code, while the Relations one below is keyed
            // by SuppCode.
            _service.Sql("DS_" + property, "INSERT INTO SupplierDetails (Code, [Type], TaxNumber) VALUES ('SUP02', 2, @p0)", "VAT9");
            _service.Sql("DS_" + property, "INSERT INTO SupplierCategories (Code, Description) VALUES ('SC1', @p0)", "Plumbing");
            _service.Sql("DS_" + property, "INSERT INTO SupplierCategoriesServices (SuppCode, CategoryCode, ServiceCode) VALUES ('SUP02', 'SC1', 'X')");
            _service.Sql("DS_" + relations, "INSERT INTO SupplierDetails (SuppCode, Website) VALUES ('ACE01', @p0)", "ace.example");
            _service.Sql("DS_" + relations, "INSERT INTO SupplierStatus (Id, Status, StatusDescNum) VALUES (21, @p0, 1)", "Gold");
            _service.Sql("DS_" + relations, "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('ACE01', 1, 21, 0)");
            // The list path stops before the category segment, so each query appends its own
            // category filter.
            string list = "/false/true/true/none/-1/none/";

            // On the Property dataset, filtering by the own category SC1 finds only SUP02 through
            // its category-service link.
            JToken bolts = _service.Get($"api/suppliers/{property}{list}SC1/")["SupplierModelList"].Single();
            Assert.Equal("SUP02", (string)bolts["Code"]);
            Assert.Equal("VAT9", (string)bolts["SupplierDetailsPropertyInstance"]["TaxNumber"]);
            Assert.Equal("Plumbing", (string)bolts["CategoryInstance"]["Description"]);
            // On the Relations dataset, index 0 is ACE01, first by code.
            JToken ace = _service.Get($"api/suppliers/{relations}{list}none/")["SupplierModelList"][0];
            Assert.Equal("ace.example", (string)ace["SupplierDetailsRelationsInstance"]["Website"]);
            Assert.Equal("Gold", (string)ace["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            // The client kind 0 dataset shows ACE01 with no details and its company category.
            JToken plain = _service.Get($"api/suppliers/{none}{list}none/")["SupplierModelList"][0];
            Assert.Equal(JTokenType.Null, plain["SupplierDetailsRelationsInstance"].Type);
            Assert.Equal(JTokenType.Null, plain["SupplierDetailsPropertyInstance"].Type);
            Assert.Equal("Spares", (string)plain["CategoryInstance"]["Description"]);
        }

        [Fact]
        public void RecordsThatAreNotThereAreReported()
        {
            string ds = ReadOnlyDataSet();

            AssertError("Customer with code 'NOPE' not found.", _service.Get($"api/customers/{ds}/NOPE/false/false/false/false/")["Response"]);
            AssertError("Supplier with code 'NOPE' not found.", _service.Get($"api/suppliers/{ds}/NOPE/false/false/false")["Response"]);
            AssertError("Customer category with id '9' not found.", _service.Get($"api/customercategories/{ds}/false/9")["Response"]);
            AssertError("Supplier category with id '9' not found.", _service.Get($"api/suppliercategories/{ds}/false/9")["Response"]);
            AssertError("Cost Code with code 'ZZ9' not found.", _service.Get($"api/costcodes/{ds}/ZZ9")["Response"]);
            AssertError("Inventory item with code 'NOPE' not found.", _service.Get($"api/inventory/{ds}/NOPE")["Response"]);
            AssertError("Pastel Account User with ID '9' not found.", _service.Get($"api/pastelusers/{ds}/9")["Response"]);
            AssertError("Sales Analysis Code with code 'ZZ' not found.", _service.Get($"api/salesman/{ds}/ZZ")["Response"]);
            AssertError("Multistore with code '999' not found.", _service.Get($"api/multistores/{ds}/999")["Response"]);
            AssertError("Invalid Tax Rate number (must be between 1 and 99)", _service.Get($"api/taxrates/{ds}/100")["Response"]);
            AssertError("No Customer Invoice found for code 'SMI001' and document number 'NOPE'",
                _service.Get($"api/documents/{ds}/SMI001/NOPE/0/false/false")["Response"]);
            AssertError("No Customer Invoices found for code 'SMI002'", _service.Get($"api/documents/{ds}/SMI002/0/20250101/20251231/false/false/")["Response"]);
            AssertError("Customer with code 'NOPE' not found.", _service.Get($"api/documents/GetNewDocument/{ds}/0/NOPE/-1/none/1/none/none/none/-1/")["Response"]);
            AssertError("Cost Code with code 'ZZ9' does not exist.", _service.Call(HttpMethod.Put, $"api/costcodes/{ds}/ZZ9", new { Code = "ZZ9", Description = "x" }));
            AssertError("Cost Code with code 'PA1' already exists.", _service.Call(HttpMethod.Post, $"api/costcodes/{ds}/PA1", new { Code = "", Description = "x" }));
            AssertError("Sales Analysis Code with code 'ZZ' does not exist.", _service.Call(HttpMethod.Put, $"api/salesman/{ds}/ZZ", new { Code = "ZZ", Description = "x" }));
            AssertError("Sales Analysis Code with code 'REP1' already exists.", _service.Call(HttpMethod.Post, $"api/salesman/{ds}/REP1", new { Code = "", Description = "x" }));
        }

        [Fact]
        public void AnUnknownInterfaceTypeGivesTheEmptyAnswer()
        {
            // Interface type 7 replaces the 0 that every other dataset here uses.
            string ds = DataSet("PASSEVEN", 2, Company("seven"), true, 7);

            foreach (string path in new[] { $"api/customers/{ds}/false/false/false/false/none/-1/none/none/", $"api/suppliers/{ds}/false/false/false/none/-1/none/none/",
                $"api/relationscustomers/{ds}/none/-1/none/2/none/-1/-1/-1/", $"api/relationssuppliers/{ds}/none/-1/none/2/none/-1/-1/-1/",
                $"api/customercategories/{ds}/false", $"api/costcodes/{ds}", $"api/inventory/{ds}/001/true/0", $"api/salesman/{ds}",
                $"api/taxrates/{ds}", $"api/multistores/{ds}", $"api/pastelusers/{ds}", $"api/documents/{ds}/SMI001/0/20250101/20251231/true/true/" })
            {
                // Each route answers successfully, with a null Response.
                JObject answer = (JObject)_service.Get(path);
                Assert.Equal(JTokenType.Null, answer["Response"].Type);
                // The answer's first property, its list, has no entries.
                Assert.Empty(answer.Properties().First().Value);
            }
        }

        [Fact]
        public void ACompanyFolderThatIsNotThereIsReported()
        {
            // The folder is never created, so every route must report it rather than fail in
            // another way.
            string missing = Path.Combine(_service.DataFolder, "pastel_missing");
            string ds = DataSet("PASMISS", 0, missing, false);
            // The same message is expected from list, read, Relations, inventory and document-save
            // routes.
            string error = $"Error connecting to Pastel company at path '{missing}': Company data folder '{missing}' does not exist.";

            AssertError(error, _service.Get($"api/customers/{ds}/false/false/false/false/none/-1/none/none/")["Response"]);
            AssertError(error, _service.Get($"api/suppliers/{ds}/SUP01/false/false/false")["Response"]);
            AssertError(error, _service.Get($"api/relationscustomers/{ds}/none/-1/none/2/none/-1/-1/-1/")["Response"]);
            AssertError(error, _service.Get($"api/inventory/{ds}/001/true/0")["Response"]);
            AssertError(error, _service.Call(HttpMethod.Post, $"api/documents/{ds}/1/false", Invoice("20250615", "SMI001", Line("ITEM1"))));
        }

        [Fact]
        public void EvolutionOnlyRoutesRefuseAPastelDataSet()
        {
            // The company dataset is refused on each route with a message naming the kind of data
            // asked for.
            string ds = ReadOnlyDataSet();

            AssertError("Inventory stock levels are only supported for Evolution datasets.",
                _service.Get($"api/inventory/GetAllInventoryStockLevels/{ds}/")["Response"]);
            AssertError("Inventory selling prices are only supported for Evolution datasets.",
                _service.Get($"api/inventory/GetAllInventorySellingPrices/{ds}/0/true")["Response"]);
            AssertError("Inventory item selling prices are only supported for Evolution datasets.",
                _service.Get($"api/inventory/GetInventoryItemSellingPrices/{ds}/ITEM1/001")["Response"]);
            AssertError("Price List information is only supported for Evolution datasets.", _service.Get($"api/pricelists/GetPriceListNames/{ds}/")["Response"]);
            AssertError("Price List information is only supported for Evolution datasets.", _service.Get($"api/pricelists/GetPriceListNameByID/{ds}/1")["Response"]);
        }

        [Fact]
        public void OwnTablePathsNeedADataSetThatUsesZalvovia()
        {
            // Client kind 2, but own tables are turned off, so every own-table route must refuse
            // with the same message.
            string ds = DataSet("PASNOUZ", 2, Company("nouz"), false);
            const string error = "Dataset does not use Zalvovia Software.";

            AssertError(error, _service.Get($"api/customers/{ds}/true/false/false/false/none/-1/none/none/")["Response"]);
            AssertError(error, _service.Get($"api/customers/GetDefaultCustomerFilters/{ds}/")["Response"]);
            AssertError(error, _service.Get($"api/suppliers/GetDefaultSupplierFilters/{ds}/")["Response"]);
            AssertError(error, _service.Get($"api/suppliercategories/{ds}/true")["Response"]);
            // The POST answer is the Response object itself, so it is passed to AssertError
            // without indexing.
            AssertError(error, _service.Call(HttpMethod.Post, $"api/customers/{ds}/NEW01/true/", new { Code = "", Description = "x" }));
        }
    }
}
