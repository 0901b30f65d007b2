/*
 * Exercises the service's HTTP API against Evolution and Xero datasets, and each test builds its
 * own database and dataset through the shared fixture before reading the JSON answers. Evolution
 * tests make a company database from a script, add rows with plain SQL, and register a dataset
 * whose connection settings point at it. Xero tests do the same with a mirror database, contacts
 * and contact groups. Small static helpers build the route strings and pull codes and errors out
 * of the replies, so most assertions compare short joined strings. Every test uses its own
 * database and dataset names, so rows from different tests never mix even though the tests share
 * one fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// The Evolution and Xero branches of the customer, supplier, category, relations-list and invoicing jobs. Evolution
    /// datasets read a company database made from stubs/Evolution/EvolutionCompany.sql (the SDK's licence check refuses,
    /// so only the SQL-only paths return data); Xero datasets read a mirror database made from stubs/CaldeZo/XeroMirror.sql.
    /// Customer and supplier pages hold 2 (the fixture's page sizes).
    /// </summary>
    [Collection("service")]
    public class EvolutionXeroTests
    {
        /// <summary>
        /// Tests compare only the start of each error with this text, so whatever the service
        /// appends after the colon is not checked.
        /// </summary>
        private const string LicenceRefusal = "Evolution SDK could not be initialized: ";

        /// <summary>
        /// xUnit supplies this for the "service" collection, so one fixture instance is shared by
        /// every test in that collection.
        /// </summary>
        private readonly ServiceFixture _service;

        public EvolutionXeroTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Builds a company database called name from the Evolution script and returns the name, so
        /// a test can keep it in a variable and pass it both to its SQL calls and to
        /// EvolutionDataSet.
        /// </summary>
        private string EvolutionCompany(string name)
        {
            _service.RunStandIn("run", _service.DataFolder, name, Path.Combine(_service.Root, "stubs", "Evolution", "EvolutionCompany.sql"));
            return name;
        }

        /// <summary>An Evolution dataset whose connection settings (EvoConnInfo, or PastelEvoSettings when it uses
        /// Zalvovia) point at the company database.</summary>
        private void EvolutionDataSet(string code, int zalvoviaClientID, bool usesZalvovia, string company, int branchID = 0)
        {
            // The new dataset's ID is needed only for the EvoConnInfo row, which sits in the
            // shared ObroFenSettings database and so must name its dataset. The PastelEvoSettings
            // row goes into the dataset's own DS_ database and carries no ID. branchID lands in
            // EvoBranchID, and the list tests pass 5 to show rows of other branches being dropped.
            int id = _service.CreateDataSet(code, zalvoviaClientID, 1, usesZalvovia);
            // usesZalvovia decides which settings table gets the connection row: true writes
            // PastelEvoSettings and false writes EvoConnInfo.
            // EvolutionDataSetsWithoutConnectionSettingsAnswerTheSettingsError shows that each
            // case reports a different error when its row is absent.
            if (usesZalvovia)
                _service.Sql("DS_" + code, "INSERT INTO PastelEvoSettings (ServerName, ServerUser, ServerPass, EvolutionDBName, EvoBranchID) " +
                    "VALUES (@p0, 'evo', 'evo', @p1, @p2)", "127.0.0.1," + _service.SqlPort, company, branchID);
            else
                _service.Sql("ObroFenSettings", "INSERT INTO EvoConnInfo (ZalvoviaDataSetID, ServerName, ServerUser, ServerPass, CompanyDBName, EvoBranchID) " +
                    "VALUES (@p0, @p1, 'evo', 'evo', @p2, @p3)", id, "127.0.0.1," + _service.SqlPort, company, branchID);
        }

        /// <summary>
        /// Works like EvolutionCompany but uses the Xero mirror script. The returned name is used
        /// both for the contact inserts and in XeroDataSet.
        /// </summary>
        private string XeroMirror(string name)
        {
            _service.RunStandIn("run", _service.DataFolder, name, Path.Combine(_service.Root, "stubs", "CaldeZo", "XeroMirror.sql"));
            return name;
        }

        /// <summary>A Xero dataset (it uses Zalvovia) whose XeroSettings row points at the mirror database and tenant.</summary>
        private void XeroDataSet(string code, int zalvoviaClientID, string mirror, string tenant)
        {
            // The third argument is 2 here and 1 in EvolutionDataSet. usesZalvovia is always true,
            // because a Xero dataset created with false answers "Not supported." in
            // XeroDataSetsAnswerNotSupportedOrMissingSettings.
            _service.CreateDataSet(code, zalvoviaClientID, 2, true);
            // The tenant stored here limits a list to that tenant's contacts. In
            // XeroCustomerListReturnsTheTenantsContactsFromTheMirror, a T2 contact is left out of
            // a T1 dataset.
            _service.Sql("DS_" + code, "INSERT INTO XeroSettings (ServerName, ServerUser, ServerPass, DatabaseName, XeroTenantID) VALUES (@p0, 'x', 'x', @p1, @p2)",
                "127.0.0.1," + _service.SqlPort, mirror, tenant);
        }

        /// <summary>
        /// OUTPUT INSERTED.ContactID returns the generated key, which the later UPDATE and the
        /// address and phone inserts use to target this contact.
        /// </summary>
        private int Contact(string mirror, string tenant, string code, string name)
        {
            return Convert.ToInt32(_service.Sql(mirror, "INSERT INTO Contacts (TenantID, ContactCode, ContactName) OUTPUT INSERTED.ContactID VALUES (@p0, @p1, @p2)",
                tenant, code, name));
        }

        /// <summary>Puts a contact in a contact group (made when new); returns the group's ContactGroupID.</summary>
        private int Group(string mirror, string tenant, int contactID, string xeroGroupID, string name)
        {
            // The group is inserted only when the SELECT finds no group with that
            // XeroContactGroupID. Calling Group twice with "G-VIP" therefore makes one group with
            // two members.
            object id = _service.Sql(mirror, "SELECT ContactGroupID FROM ContactGroups WHERE XeroContactGroupID = @p0", xeroGroupID) ??
                _service.Sql(mirror, "INSERT INTO ContactGroups (TenantID, XeroContactGroupID, GroupName) OUTPUT INSERTED.ContactGroupID VALUES (@p0, @p1, @p2)", tenant, xeroGroupID, name);
            // The link table joins on the string XeroContactGroupID rather than the numeric key,
            // and every call adds a link, even when the group already existed.
            _service.Sql(mirror, "INSERT INTO ContactGroupLinks (ContactID, XeroContactGroupID) VALUES (@p0, @p1)", contactID, xeroGroupID);
            // The categories segment of the list routes expects this numeric ContactGroupID, as in
            // categories: vip.ToString().
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Builds the customer list route. For example, Customers("EVOCL2", false, false, false,
        /// filterType: 0, last: "A200") gives
        /// api/customers/EVOCL2/false/false/false/false/none/0/A200/none/. The values "none" and -1
        /// fill the unused filter, paging and category segments, and the false after the dataset is
        /// fixed.
        /// </summary>
        private static string Customers(string dataSet, bool details, bool linked, bool balance, string filter = "none", int filterType = -1,
            string last = "none", string categories = "none") =>
            $"api/customers/{dataSet}/false/{Flag(details)}/{Flag(linked)}/{Flag(balance)}/{filter}/{filterType}/{last}/{categories}/";

        /// <summary>
        /// Uses the same layout as Customers but has no balance flag, so supplier routes have one
        /// flag segment fewer.
        /// </summary>
        private static string Suppliers(string dataSet, bool details, bool linked, string filter = "none", int filterType = -1,
            string last = "none", string categories = "none") =>
            $"api/suppliers/{dataSet}/false/{Flag(details)}/{Flag(linked)}/{filter}/{filterType}/{last}/{categories}/";

        /// <summary>
        /// kind is appended to "relations", so Relations("customers", "XERORC", 2, statusOne: 7)
        /// gives api/relationscustomers/XERORC/none/0/none/2/none/7/-1/-1/. In these tests,
        /// activeState 0 returns the active rows, 1 the inactive ones and 2 both.
        /// </summary>
        private static string Relations(string kind, string dataSet, int activeState, string categories = "none", int statusOne = -1, string last = "none") =>
            $"api/relations{kind}/{dataSet}/none/0/{last}/{activeState}/{categories}/{statusOne}/-1/-1/";

        /// <summary>
        /// Writes lowercase route values, which bool.ToString would not, since it gives "True" and
        /// "False".
        /// </summary>
        private static string Flag(bool value) => value ? "true" : "false";

        /// <summary>
        /// Returns the Code values in reply order, so list assertions check both which rows came
        /// back and their order.
        /// </summary>
        private static string[] Codes(JToken list) => list.Select(c => (string)c["Code"]).ToArray();

        private static string Error(JToken answer) => (string)answer["Response"]["ResponseError"];

        /// <summary>
        /// Passes the service's error text as the failure message, so a failing call shows what the
        /// service answered and not just that the flag was false.
        /// </summary>
        private static void AssertSuccess(JToken answer) => Assert.True((bool)answer["Response"]["RequestSuccessful"], Error(answer));

        // ---------------------------------------------------------------- Evolution

        [Fact]
        public void EvolutionCustomerListReadsTheCompanyClients()
        {
            // C001 links to the single CliClass row through iClassID 1. C002 uses 0, which matches
            // no class row.
            string company = EvolutionCompany("EVOCO_CL1");
            // A user-defined field is a column of Client named in _rtblUserDict.
            _service.Sql(company, "ALTER TABLE Client ADD ulARCity varchar(40)");
            // Registering the added column in _rtblUserDict for Client is what makes its value
            // appear as UserFields[0] ("Durban") in the answer.
            _service.Sql(company, "INSERT INTO _rtblUserDict (cFieldName, cTableName) VALUES ('ulARCity', 'Client')");
            _service.Sql(company, "INSERT INTO CliClass (Description) VALUES ('Retail')");
            // The asserts below show how the columns map: Fax1 fills Cellphone, Fax2 fills Fax,
            // DCBalance fills CurrentBalance, Post1 fills Address[0] and Physical2 fills
            // DeliveryAddress[1].
            _service.Sql(company, "INSERT INTO Client (Account, Name, Fax1, Fax2, Email, DCBalance, Post1, Physical2, iClassID, ulARCity) " +
                "VALUES ('C001', 'Alpha', '082', '011', 'a@x.co', 12.5, 'PO Box 1', 'Main Road', 1, 'Durban')");
            _service.Sql(company, "INSERT INTO Client (Account, Name, iClassID) VALUES ('C002', 'Beta', 0)");
            EvolutionDataSet("EVOCL1", 0, false, company);

            // This call asks for linked objects and the balance but not details, so
            // CategoryInstance and CurrentBalance are filled.
            JToken answer = _service.Get(Customers("EVOCL1", false, true, true));

            AssertSuccess(answer);
            Assert.Equal(new[] { "C001", "C002" }, Codes(answer["CustomerModelList"]));
            JToken alpha = answer["CustomerModelList"][0];
            Assert.Equal(new object[] { "Alpha", "082", "011", "a@x.co", 12.5, "PO Box 1", "Main Road", "Durban", "Retail" },
                new object[] { (string)alpha["Description"], (string)alpha["Cellphone"], (string)alpha["Fax"], (string)alpha["Email"],
                    (double)alpha["CurrentBalance"], (string)alpha["Address"][0], (string)alpha["DeliveryAddress"][1],
                    (string)alpha["UserFields"][0], (string)alpha["CategoryInstance"]["Description"] });
            // Two clients fill exactly one page of 2, yet LastPage is true. The flag therefore
            // means no further rows exist, not that the page came back short.
            Assert.True((bool)answer["LastPage"]);
        }

        [Fact]
        public void EvolutionCustomerListFiltersPagesAndKeepsToItsBranch()
        {
            // The dataset below uses branch 5. A100 leaves Client_iBranchID unset, A200 is in
            // branch 5, B100 in branch 0 and B200 in branch 6. The answers return only the first
            // three, and B200 never appears.
            string company = EvolutionCompany("EVOCO_CL2");
            _service.Sql(company, "INSERT INTO Client (Account, Name, iClassID) VALUES ('A100', 'Alpha', 1)");
            _service.Sql(company, "INSERT INTO Client (Account, Name, iClassID, Client_iBranchID) VALUES ('A200', 'Beta/Gamma', 1, 5)");
            _service.Sql(company, "INSERT INTO Client (Account, Name, iClassID, Client_iBranchID) VALUES ('B100', 'Delta', 2, 0)");
            _service.Sql(company, "INSERT INTO Client (Account, Name, iClassID, Client_iBranchID) VALUES ('B200', 'Epsilon', 2, 6)");
            EvolutionDataSet("EVOCL2", 0, false, company, 5);

            // With no filter and no last code, the first page holds A100 and A200. A third visible
            // client remains, so LastPage is false.
            JToken first = _service.Get(Customers("EVOCL2", false, false, false));
            // last: "A200" starts the page after that account, which leaves only B100 and makes it
            // the last page.
            JToken next = _service.Get(Customers("EVOCL2", false, false, false, filterType: 0, last: "A200"));

            Assert.Equal(new[] { "A100", "A200" }, Codes(first["CustomerModelList"]));
            Assert.False((bool)first["LastPage"]);
            Assert.Equal(new[] { "B100" }, Codes(next["CustomerModelList"]));
            Assert.True((bool)next["LastPage"]);
            // The same page comes back with filterType -1, so last works whether or not a filter
            // type is given.
            Assert.Equal(new[] { "B100" }, Codes(_service.Get(Customers("EVOCL2", false, false, false, last: "A200"))["CustomerModelList"]));
            // Filter "b" with type 0 returns B100 alone. B200 is the other B account, but it is in
            // branch 6.
            Assert.Equal(new[] { "B100" }, Codes(_service.Get(Customers("EVOCL2", false, false, false, "b", 0))["CustomerModelList"]));
            // Filter and paging combine: "a" with type 0 after A100 leaves only A200.
            Assert.Equal(new[] { "A200" }, Codes(_service.Get(Customers("EVOCL2", false, false, false, "a", 0, "A100"))["CustomerModelList"]));
            // The filter segment is percent-encoded for the route, and with type 1 the test
            // expects it to select only A200.
            Assert.Equal(new[] { "A200" }, Codes(_service.Get(Customers("EVOCL2", false, false, false, "a%26g", 1))["CustomerModelList"]));
            // categories "2" matches iClassID 2, which B100 and B200 share, and the branch rule
            // then removes B200.
            Assert.Equal(new[] { "B100" }, Codes(_service.Get(Customers("EVOCL2", false, false, false, categories: "2"))["CustomerModelList"]));
            // Only B200 is named Epsilon, and branch 6 hides it. The reply therefore carries this
            // error text instead of an empty list.
            Assert.Equal("No customers found.", Error(_service.Get(Customers("EVOCL2", false, false, false, "epsilon", 1))));
        }

        [Fact]
        public void EvolutionCustomerListAddsTheDatasetDetailsOfItsClientKind()
        {
            // One company database backs two datasets: EVOCL3P with client ID 1 and EVOCL3R with
            // client ID 2. Each dataset holds its own CustomerDetails row for C001.
            string company = EvolutionCompany("EVOCO_CL3");
            _service.Sql(company, "INSERT INTO Client (Account, Name) VALUES ('C001', 'Alpha')");
            EvolutionDataSet("EVOCL3P", 1, true, company);
            _service.Sql("DS_EVOCL3P", "INSERT INTO CustomerDetails (CustCode, PaymentReferenceNumber) VALUES ('C001', 'REF-1')");
            EvolutionDataSet("EVOCL3R", 2, true, company);
            _service.Sql("DS_EVOCL3R", "INSERT INTO CustomerDetails (CustCode, Website) VALUES ('C001', 'alpha.example')");
            // StatusSetup, Status and CustSuppStatus chain C001 to status 7 ("Hot") under
            // description 1 ("Stage"). Cust is 1 here and 0 in the supplier relations test.
            _service.Sql("DS_EVOCL3R", "INSERT INTO StatusSetup (Id, Description) VALUES (1, 'Stage')");
            _service.Sql("DS_EVOCL3R", "INSERT INTO Status (Id, Status, StatusDescNum) VALUES (7, 'Hot', 1)");
            _service.Sql("DS_EVOCL3R", "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('C001', 1, 7, 1)");

            // With client ID 1 the details come back as CustomerDetailsPropertyInstance. With
            // client ID 2 they come back as CustomerDetailsRelationsInstance, and linked objects
            // also add status links and the status descriptions.
            JToken property = _service.Get(Customers("EVOCL3P", true, false, false));
            JToken relations = _service.Get(Customers("EVOCL3R", true, true, false));

            Assert.Equal("REF-1", (string)property["CustomerModelList"][0]["CustomerDetailsPropertyInstance"]["PaymentReferenceNumber"]);
            JToken alpha = relations["CustomerModelList"][0];
            Assert.Equal("alpha.example", (string)alpha["CustomerDetailsRelationsInstance"]["Website"]);
            Assert.Equal("Hot", (string)alpha["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            Assert.Equal("Stage", (string)relations["PersonStatusDescModelList"][0]["Description"]);
        }

        [Fact]
        public void EvolutionSupplierListReadsTheCompanyVendors()
        {
            // Mirrors the client test for vendors: ulAPRegion is registered in _rtblUserDict for
            // Vendor, and the VenClass row gives V001 its category. V003's name contains an
            // ampersand for the filter check further down.
            string company = EvolutionCompany("EVOCO_SL1");
            _service.Sql(company, "ALTER TABLE Vendor ADD ulAPRegion varchar(40)");
            _service.Sql(company, "INSERT INTO _rtblUserDict (cFieldName, cTableName) VALUES ('ulAPRegion', 'Vendor')");
            _service.Sql(company, "INSERT INTO VenClass (Description) VALUES ('Parts')");
            // Telephone fills Telephone, Fax1 again fills Cellphone, and Post1 fills Address[0].
            _service.Sql(company, "INSERT INTO Vendor (Account, Name, Telephone, Fax1, Post1, iClassID, ulAPRegion) VALUES ('V001', 'Vendor One', '021', '083', 'PO Box 7', 1, 'North')");
            _service.Sql(company, "INSERT INTO Vendor (Account, Name) VALUES ('V002', 'Vendor Two')");
            _service.Sql(company, "INSERT INTO Vendor (Account, Name) VALUES ('V003', 'Third & Sons')");
            EvolutionDataSet("EVOSL1", 0, false, company);

            // Three vendors are split into pages of 2. The first page is V001 and V002, and last:
            // "V002" leaves only V003.
            JToken first = _service.Get(Suppliers("EVOSL1", false, true));
            JToken next = _service.Get(Suppliers("EVOSL1", false, false, last: "V002", filterType: 0));

            AssertSuccess(first);
            Assert.Equal(new[] { "V001", "V002" }, Codes(first["SupplierModelList"]));
            JToken one = first["SupplierModelList"][0];
            Assert.Equal(new[] { "Vendor One", "021", "083", "PO Box 7", "North", "Parts" },
                new[] { (string)one["Description"], (string)one["Telephone"], (string)one["Cellphone"], (string)one["Address"][0],
                    (string)one["UserFields"][0], (string)one["CategoryInstance"]["Description"] });
            Assert.Equal(new[] { "V003" }, Codes(next["SupplierModelList"]));
            Assert.Equal(new[] { "V003" }, Codes(_service.Get(Suppliers("EVOSL1", false, false, last: "V002"))["SupplierModelList"]));
            // The percent-encoded filter with type 1 is expected to find "Third & Sons" and
            // nothing else.
            Assert.Equal(new[] { "V003" }, Codes(_service.Get(Suppliers("EVOSL1", false, false, "d%20%26%20s", 1))["SupplierModelList"]));
        }

        [Fact]
        public void EvolutionSupplierListAddsTheDatasetDetailsOfItsClientKind()
        {
            // Two datasets share one company. EVOSL2P (client ID 1) gets supplier categories and a
            // SupplierDetails row keyed by Code. EVOSL2R (client ID 2) gets a SupplierDetails row
            // keyed by SuppCode, because the two details tables name their key column differently.
            string company = EvolutionCompany("EVOCO_SL2");
            _service.Sql(company, "INSERT INTO Vendor (Account, Name) VALUES ('V001', 'Vendor One')");
            _service.Sql(company, "INSERT INTO Vendor (Account, Name) VALUES ('V002', 'Vendor Two')");
            EvolutionDataSet("EVOSL2P", 1, true, company);
            _service.Sql("DS_EVOSL2P", "INSERT INTO SupplierCategories (Code, Description) VALUES ('PLB', 'Plumbers')");
            _service.Sql("DS_EVOSL2P", "INSERT INTO SupplierCategoriesServices (SuppCode, CategoryCode) VALUES ('V002', 'PLB')");
            _service.Sql("DS_EVOSL2P", "INSERT INTO SupplierDetails (Code, TaxNumber) VALUES ('V002', 'TAX-2')");
            EvolutionDataSet("EVOSL2R", 2, true, company);
            _service.Sql("DS_EVOSL2R", "INSERT INTO SupplierDetails (SuppCode, Website) VALUES ('V001', 'one.example')");

            // categories: "PLB" keeps only vendors linked through SupplierCategoriesServices, so
            // V001 drops out. Linked objects fill CategoryInstance from SupplierCategories.
            JToken property = _service.Get(Suppliers("EVOSL2P", true, true, categories: "PLB"));
            JToken relations = _service.Get(Suppliers("EVOSL2R", true, false));

            Assert.Equal(new[] { "V002" }, Codes(property["SupplierModelList"]));
            Assert.Equal("TAX-2", (string)property["SupplierModelList"][0]["SupplierDetailsPropertyInstance"]["TaxNumber"]);
            Assert.Equal("Plumbers", (string)property["SupplierModelList"][0]["CategoryInstance"]["Description"]);
            Assert.Equal("one.example", (string)relations["SupplierModelList"][0]["SupplierDetailsRelationsInstance"]["Website"]);
        }

        [Fact]
        public void EvolutionCategoryListsReadTheBranchClasses()
        {
            // Each class table gets one row in the dataset's branch (0 by default) and one row in
            // branch 6. Only the branch-0 rows are returned.
            string company = EvolutionCompany("EVOCO_CAT");
            _service.Sql(company, "INSERT INTO CliClass (Description) VALUES ('Retail')");
            _service.Sql(company, "INSERT INTO CliClass (Description, CliClass_iBranchID) VALUES ('Elsewhere', 6)");
            _service.Sql(company, "INSERT INTO VenClass (Description, VenClass_iBranchID) VALUES ('Parts', 0)");
            _service.Sql(company, "INSERT INTO VenClass (Description, VenClass_iBranchID) VALUES ('Elsewhere', 6)");
            EvolutionDataSet("EVOCAT", 0, false, company);

            JToken customerCategories = _service.Get("api/customercategories/EVOCAT/false");
            JToken supplierCategories = _service.Get("api/suppliercategories/EVOCAT/false");

            AssertSuccess(customerCategories);
            // A Code 0 "No category" entry comes first in each list, ahead of the real classes,
            // which start at 1.
            Assert.Equal(new[] { "0:No category", "1:Retail" }, customerCategories["CustomerCategoryModelList"].Select(c => c["Code"] + ":" + c["Description"]));
            AssertSuccess(supplierCategories);
            Assert.Equal(new[] { "0:No category", "1:Parts" }, supplierCategories["SupplierCategoryModelList"].Select(c => c["Code"] + ":" + c["Description"]));
        }

        [Fact]
        public void EvolutionCostCodeListReadsTheProjects()
        {
            string company = EvolutionCompany("EVOCO_PRJ");
            // P2 is inserted first and is inactive, and P1 is inserted second and is active. The
            // answer is ordered by code, Blocked is the reverse of ActiveProject, and Description
            // comes from ProjectDescription rather than ProjectName.
            _service.Sql(company, "INSERT INTO Project (ProjectCode, ProjectName, ProjectDescription, ActiveProject) VALUES ('P2', 'Two', 'Closed job', 0)");
            _service.Sql(company, "INSERT INTO Project (ProjectCode, ProjectName, ProjectDescription, ActiveProject) VALUES ('P1', 'One', 'Open job', 1)");
            EvolutionDataSet("EVOPRJ", 0, false, company);

            JToken answer = _service.Get("api/costcodes/EVOPRJ");

            AssertSuccess(answer);
            Assert.Equal(new[] { "P1:Open job:False", "P2:Closed job:True" },
                answer["CostCodeModelList"].Select(c => c["Code"] + ":" + c["Description"] + ":" + c["Blocked"]));
        }

        [Fact]
        public void EvolutionTaxRatesListAndGetReadTheCompanyRates()
        {
            string company = EvolutionCompany("EVOCO_TAX");
            // Three rates are inserted, and E belongs to branch 6, so it is dropped. Rates are
            // numbered by insertion, so Exempt is 3, and its Code "0" comes back as EvoTaxCode on
            // the single get.
            _service.Sql(company, "INSERT INTO TaxRate (Code, Description, TaxRate) VALUES ('1', 'Standard', 15)");
            _service.Sql(company, "INSERT INTO TaxRate (Code, Description, TaxRate, TaxRate_iBranchID) VALUES ('E', 'Elsewhere', 10, 6)");
            _service.Sql(company, "INSERT INTO TaxRate (Code, Description, TaxRate) VALUES ('0', 'Exempt', 0)");
            EvolutionDataSet("EVOTAX", 0, false, company);

            JToken list = _service.Get("api/taxrates/EVOTAX");
            JToken one = _service.Get("api/taxrates/EVOTAX/3");

            AssertSuccess(list);
            Assert.Equal(new[] { "1:Standard:15", "3:Exempt:0" },
                list["TaxRateList"].Select(t => t["TaxRateNumber"] + ":" + t["TaxRateDescription"] + ":" + t["TaxRatePercentage"]));
            AssertSuccess(one);
            Assert.Equal("0", (string)one["EvoTaxCode"]);
            // 9 matches no rate, and the error text repeats the ID given in the route.
            Assert.Equal("Tax Rate with ID '9' not found.", Error(_service.Get("api/taxrates/EVOTAX/9")));
        }

        [Fact]
        public void EvolutionInvoicingDefaultsFillTheLookupsTheCompanyDatabaseAnswers()
        {
            string company = EvolutionCompany("EVOCO_DEF");
            // Rep_On_Hold 'Y' is reported as Blocked true, Target1 as TargetAmount[0] and
            // Commission1 as TargetPercentage[0].
            _service.Sql(company, "INSERT INTO SalesRep (Code, Name, Method, Target1, Commission1, Rep_On_Hold) VALUES ('REP1', 'Rep One', 1, 1000, 5, 'Y')");
            _service.Sql(company, "INSERT INTO TaxRate (Code, Description, TaxRate) VALUES ('1', 'Standard', 15)");
            EvolutionDataSet("EVODEF", 0, false, company);

            // Only the sales rep and the tax rate resolve, and both come from plain company
            // tables.
            JToken answer = _service.Get("api/invoicingdefaults/EVODEF/1/REP1/P1/WH1/1");

            AssertSuccess(answer);
            Assert.Equal(new object[] { "Rep One", 1000.0, 5.0, true },
                new object[] { (string)answer["SalesManInstance"]["Description"], (double)answer["SalesManInstance"]["TargetAmount"][0],
                    (double)answer["SalesManInstance"]["TargetPercentage"][0], (bool)answer["SalesManInstance"]["Blocked"] });
            Assert.Equal("Standard", (string)answer["TaxRateInstance"]["TaxRateDescription"]);
            // The agent, project and warehouse are looked up through the SDK, which has no company connection here.
            Assert.Equal(JTokenType.Null, answer["PastelUserInstance"].Type);
            Assert.Equal(JTokenType.Null, answer["CostCodeInstance"].Type);
        }

        [Fact]
        public void EvolutionInvoicingListsReadTheCompanyDatabaseWhileSdkJobsAnswerTheLicenceRefusal()
        {
            string company = EvolutionCompany("EVOCO_SDK");
            // Agent Two is inactive and comes back as Blocked.
            _service.Sql(company, "INSERT INTO _rtblAgents (cDisplayName, bAgentActive) VALUES ('Agent One', 1)");
            _service.Sql(company, "INSERT INTO _rtblAgents (cDisplayName, bAgentActive) VALUES ('Agent Two', 0)");
            _service.Sql(company, "INSERT INTO WhseMst (Code, Name) VALUES ('WH1', 'Main')");
            _service.Sql(company, "INSERT INTO WhseMst (Code, Name) VALUES ('WH2', 'Second')");
            // ITEM1 has stock in both warehouses and ITEM2 only in WH2. The WH1 inventory list
            // therefore holds ITEM1 alone, while the stock-level list shows three item-warehouse
            // pairs.
            _service.Sql(company, "INSERT INTO StkItem (Code, Description_1, WhseItem) VALUES ('ITEM1', 'Widget', 1)");
            _service.Sql(company, "INSERT INTO StkItem (Code, Description_1, WhseItem) VALUES ('ITEM2', 'Gadget', 1)");
            _service.Sql(company, "INSERT INTO WhseStk (WHStockLink, WHWhseID, WHQtyOnHand) VALUES (1, 1, 5)");
            // ITEM1's WH2 stock row also sets WHUsePriceDefs. WH2 has no warehouse price row and
            // is reported at the item price of 80.
            _service.Sql(company, "INSERT INTO WhseStk (WHStockLink, WHWhseID, WHQtyOnHand, WHUsePriceDefs) VALUES (1, 2, 7, 1)");
            _service.Sql(company, "INSERT INTO WhseStk (WHStockLink, WHWhseID, WHQtyOnHand) VALUES (2, 2, 3)");
            // GetPriceListNameByID with 2 returns Trade, so the price rows below use 2 for Trade
            // and 1 for Retail.
            _service.Sql(company, "INSERT INTO _etblPriceListName (cName, cDescription) VALUES ('Retail', 'Retail prices')");
            _service.Sql(company, "INSERT INTO _etblPriceListName (cName, cDescription) VALUES ('Trade', 'Trade prices')");
            // Warehouse 0 holds an item's own prices; the others the prices of one warehouse.
            _service.Sql(company, "INSERT INTO _etblPriceListPrices (iStockID, iWarehouseID, iPriceListNameID, fInclPrice) VALUES (1, 0, 2, 80)");
            // Retail (list 1) has only a WH1 price of 115 and no item-level price. The item-price
            // answer for ITEM1 in WH1 leaves Retail out and lists Trade as 80 for the item and 92
            // for the warehouse.
            _service.Sql(company, "INSERT INTO _etblPriceListPrices (iStockID, iWarehouseID, iPriceListNameID, fInclPrice) VALUES (1, 1, 2, 92)");
            _service.Sql(company, "INSERT INTO _etblPriceListPrices (iStockID, iWarehouseID, iPriceListNameID, fInclPrice) VALUES (1, 1, 1, 115)");
            _service.Sql(company, "INSERT INTO SalesRep (Code, Name) VALUES ('REP1', 'Rep One')");
            EvolutionDataSet("EVOSDK", 0, false, company);

            // The warehouse code is given in lower case and still matches WH1. The price in the
            // answer, 92, is the Trade price stored for WH1.
            JToken inventory = _service.Get("api/inventory/EVOSDK/wh1/false/2");
            // Single requires exactly one entry, and ITEM1 is the only item with price rows. Its
            // InclPrice of 80 is the warehouse-0 row.
            JToken prices = _service.Get("api/inventory/GetAllInventorySellingPrices/EVOSDK/2/true")["InventorySellingPriceList"].Single();

            Assert.Equal(new[] { "Agent One:False", "Agent Two:True" },
                _service.Get("api/pastelusers/EVOSDK")["PastelUserModelList"].Select(u => u["Description"] + ":" + u["Blocked"]));
            Assert.Equal(new[] { "WH1", "WH2" }, Codes(_service.Get("api/multistores/EVOSDK")["MultiStoreModelList"]));
            Assert.Equal(new[] { "REP1" }, Codes(_service.Get("api/salesman/EVOSDK")["SalesManModelList"]));
            Assert.Equal("Rep One", (string)_service.Get("api/salesman/EVOSDK/REP1")["Description"]);
            Assert.Equal(new[] { "ITEM1:5:92" }, inventory["InventoryModelList"].Select(i => i["Code"] + ":" + i["EvoQtyOnHand"] + ":" + i["EvoDefaultInclSellingPrice"]));
            Assert.Equal(new[] { "ITEM1:WH1:5", "ITEM1:WH2:7", "ITEM2:WH2:3" }, _service.Get("api/inventory/GetAllInventoryStockLevels/EVOSDK/")["InventoryStockModelList"]
                .SelectMany(i => i["WarehouseStock"].Select(w => i["InventoryItemCode"] + ":" + w["WarehouseCode"] + ":" + w["QtyOnHand"])));
            Assert.Equal(new[] { "80", "WH1:92", "WH2:80" },
                new[] { (string)prices["InclPrice"] }.Concat(prices["WarehouseSellingPrices"].Select(w => w["WarehouseCode"] + ":" + w["InclPrice"])));
            Assert.Equal(new[] { "Trade:80:92" }, _service.Get("api/inventory/GetInventoryItemSellingPrices/EVOSDK/ITEM1/WH1")["InventoryItemSellingPrices"]
                .Select(p => p["PriceListName"] + ":" + p["ItemPriceIncl"] + ":" + p["WarehousePriceIncl"]));
            Assert.Equal(new[] { "Retail", "Trade" }, _service.Get("api/pricelists/GetPriceListNames/EVOSDK/")["PriceListNameModelList"].Select(p => (string)p["Name"]));
            Assert.Equal("Trade", (string)_service.Get("api/pricelists/GetPriceListNameByID/EVOSDK/2")["Name"]);

            // Address and DeliveryAddress each hold five null entries, matching the five-slot
            // address lists the person models carry.
            var newPerson = new { Code = "", Description = "New", Address = new string[5], DeliveryAddress = new string[5], AccountingInfo = new { Category = 0 } };
            string[] errors =
            {
                Error(_service.Get("api/customers/EVOSDK/C001/false/true/false/false/")),
                (string)_service.Call(HttpMethod.Post, "api/customers/EVOSDK/C009/false/", newPerson)["ResponseError"],
                (string)_service.Call(HttpMethod.Post, "api/suppliers/EVOSDK/V009/false/", newPerson)["ResponseError"],
                Error(_service.Get("api/inventory/EVOSDK/ITEM1")),
                Error(_service.Get("api/pastelusers/EVOSDK/1")),
                Error(_service.Get("api/multistores/EVOSDK/WH1")),
                Error(_service.Get("api/documents/EVOSDK/C001/0/20240101/20241231/false/false/")),
            };

            // Every call in this array, whether a single get, a save or a documents request,
            // answers with the licence refusal, while the list calls above return data.
            Assert.All(errors, e => Assert.StartsWith(LicenceRefusal, e));
        }

        [Fact]
        public void EvolutionDataSetsWithoutConnectionSettingsAnswerTheSettingsError()
        {
            // Neither dataset gets a settings row. EVONOSET1 would read EvoConnInfo in the
            // settings database and EVONOSET2 would read PastelEvoSettings in its own database,
            // and each case reports its own message.
            _service.CreateDataSet("EVONOSET1", 0, 1, false);
            _service.CreateDataSet("EVONOSET2", 0, 1, true);

            Assert.Equal("Dataset configuration does not contain Evolution connection settings.",
                Error(_service.Get(Customers("EVONOSET1", false, false, false))));
            Assert.Equal("Zalvovia database does not contain Evolution connection settings.", Error(_service.Get("api/taxrates/EVONOSET2")));
        }

        // ---------------------------------------------------------------- Xero

        [Fact]
        public void XeroCustomerListReturnsTheTenantsContactsFromTheMirror()
        {
            // Two T1 contacts and one T2 contact share the mirror, and only the T1 contacts reach
            // the T1 dataset.
            string mirror = XeroMirror("XEROMIR_CL1");
            int alpha = Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            Contact(mirror, "T2", "A02", "Other tenant");
            _service.Sql(mirror, "UPDATE Contacts SET EmailAddress = 'a@x.co', CustUserDefinedField1 = 'Gold' WHERE ContactID = @p0", alpha);
            // A POBOX address fills Address, with AddressLine1 at index 0 and City at index 4. In
            // the supplier test, a STREET address fills DeliveryAddress instead.
            _service.Sql(mirror, "INSERT INTO ContactAddresses (ContactID, AddressType, AddressLine1, City) VALUES (@p0, 'POBOX', 'PO Box 9', 'Auckland')", alpha);
            // Phone numbers are joined differently by type. PHONE gives "(09) 5551234", with the
            // area code in brackets, and MOBILE gives "64211234", with the country code and number
            // run together.
            _service.Sql(mirror, "INSERT INTO ContactPhoneNumbers (ContactID, PhoneNumberType, AreaCode, PhoneNumber) VALUES (@p0, 'PHONE', '09', '5551234')", alpha);
            _service.Sql(mirror, "INSERT INTO ContactPhoneNumbers (ContactID, PhoneNumberType, CountryCode, PhoneNumber) VALUES (@p0, 'MOBILE', '64', '211234')", alpha);
            XeroDataSet("XEROCL1", 0, mirror, "T1");

            // Every Xero list call in these tests passes filterType 0 explicitly and leaves the
            // other segments at their defaults.
            JToken answer = _service.Get(Customers("XEROCL1", false, false, false, filterType: 0));

            AssertSuccess(answer);
            Assert.Equal(new[] { "A01", "B01" }, Codes(answer["CustomerModelList"]));
            JToken a = answer["CustomerModelList"][0];
            Assert.Equal(new[] { "Alpha", "a@x.co", "Gold", "PO Box 9", "Auckland", "(09) 5551234", "64211234" },
                new[] { (string)a["Description"], (string)a["Email"], (string)a["UserFields"][0], (string)a["Address"][0],
                    (string)a["Address"][4], (string)a["Telephone"], (string)a["Cellphone"] });
        }

        [Fact]
        public void XeroCustomerListPagesFiltersByGroupAndLinksGroupCategories()
        {
            string mirror = XeroMirror("XEROMIR_CL2");
            int alpha = Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            int gamma = Contact(mirror, "T1", "C01", "Gamma");
            // Alpha and Gamma share the VIP group and Beta has no group. vip holds the group's
            // numeric key, which the categories filter takes.
            int vip = Group(mirror, "T1", alpha, "G-VIP", "VIP");
            Group(mirror, "T1", gamma, "G-VIP", "VIP");
            XeroDataSet("XEROCL2", 0, mirror, "T1");

            // Only this call asks for linked objects, which fills XeroCustomerCategoryInstances.
            // Beta's instances are expected to be empty.
            JToken first = _service.Get(Customers("XEROCL2", false, true, false, filterType: 0));
            JToken next = _service.Get(Customers("XEROCL2", false, false, false, filterType: 0, last: "B01"));
            // Filtering by the VIP key returns A01 and C01 and skips B01, which belongs to no
            // group.
            JToken grouped = _service.Get(Customers("XEROCL2", false, false, false, filterType: 0, categories: vip.ToString()));

            Assert.Equal(new[] { "A01", "B01" }, Codes(first["CustomerModelList"]));
            Assert.Equal(new[] { "VIP" }, first["CustomerModelList"][0]["XeroCustomerCategoryInstances"].Select(c => (string)c["Description"]));
            Assert.Empty(first["CustomerModelList"][1]["XeroCustomerCategoryInstances"]);
            Assert.Equal(new[] { "C01" }, Codes(next["CustomerModelList"]));
            Assert.True((bool)next["LastPage"]);
            Assert.Equal(new[] { "A01", "C01" }, Codes(grouped["CustomerModelList"]));

            // A page by name takes every contact that shares its last name, so none is skipped on the next page.
            Contact(mirror, "T2", "A01", "Alpha");
            Contact(mirror, "T2", "B01", "Beta");
            Contact(mirror, "T2", "C01", "Beta");
            XeroDataSet("XEROCL2N", 0, mirror, "T2");
            // The names are Alpha, Beta and Beta, so a page of 2 cut by name would split the two
            // Betas, yet all three contacts come back. The codes are sorted before comparing
            // because the order among equal names is not asserted.
            Assert.Equal(new[] { "A01", "B01", "C01" }, Codes(_service.Get(Customers("XEROCL2N", false, false, false, filterType: 1))["CustomerModelList"]).OrderBy(c => c));
        }

        [Fact]
        public void XeroSupplierListReturnsContactsWithTheirGroupCategories()
        {
            string mirror = XeroMirror("XEROMIR_SL1");
            int alpha = Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            // Supplier user fields come from SuppUserDefinedField1, not from the Cust column that
            // the customer test sets.
            _service.Sql(mirror, "UPDATE Contacts SET SuppUserDefinedField1 = 'Net 30' WHERE ContactID = @p0", alpha);
            // For suppliers, a STREET address lands in DeliveryAddress[0].
            _service.Sql(mirror, "INSERT INTO ContactAddresses (ContactID, AddressType, AddressLine1) VALUES (@p0, 'STREET', '1 Quay St')", alpha);
            Group(mirror, "T1", alpha, "G-TRADE", "Trade");
            XeroDataSet("XEROSL1", 0, mirror, "T1");

            // Linked objects fill XeroSupplierCategoryInstances from the contact's groups, and
            // Alpha has exactly one, Trade.
            JToken answer = _service.Get(Suppliers("XEROSL1", false, true, filterType: 0));

            AssertSuccess(answer);
            Assert.Equal(new[] { "A01", "B01" }, Codes(answer["SupplierModelList"]));
            JToken a = answer["SupplierModelList"][0];
            Assert.Equal(new[] { "Alpha", "Net 30", "1 Quay St", "Trade" },
                new[] { (string)a["Description"], (string)a["UserFields"][0], (string)a["DeliveryAddress"][0],
                    (string)a["XeroSupplierCategoryInstances"].Single()["Description"] });
        }

        [Fact]
        public void XeroListsAddTheDatasetDetailsOfItsClientKind()
        {
            string mirror = XeroMirror("XEROMIR_TA");
            Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            // Client ID 1 makes both lists add the property details, and one dataset serves both
            // the customer and the supplier queries over the same contacts.
            XeroDataSet("XEROTA", 1, mirror, "T1");
            _service.Sql("DS_XEROTA", "INSERT INTO CustomerDetails (CustCode, PaymentReferenceNumber) VALUES ('B01', 'REF-B')");
            _service.Sql("DS_XEROTA", "INSERT INTO SupplierCategories (Code, Description) VALUES ('PLB', 'Plumbers')");
            _service.Sql("DS_XEROTA", "INSERT INTO SupplierCategoriesServices (SuppCode, CategoryCode) VALUES ('B01', 'PLB')");

            // B01 is the second contact, so its details sit at index 1 of the list.
            JToken customers = _service.Get(Customers("XEROTA", true, false, false, filterType: 0));
            // categories: "PLB" uses the dataset's SupplierCategories code, not a Xero group key,
            // and keeps only B01.
            JToken suppliers = _service.Get(Suppliers("XEROTA", false, true, filterType: 0, categories: "PLB"));

            Assert.Equal("REF-B", (string)customers["CustomerModelList"][1]["CustomerDetailsPropertyInstance"]["PaymentReferenceNumber"]);
            Assert.Equal(new[] { "B01" }, Codes(suppliers["SupplierModelList"]));
            Assert.Equal("Plumbers", (string)suppliers["SupplierModelList"][0]["CategoryInstance"]["Description"]);
        }

        [Fact]
        public void XeroRelationsCustomerListFiltersByActiveStateStatusAndGroup()
        {
            string mirror = XeroMirror("XEROMIR_RC");
            int alpha = Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            Contact(mirror, "T1", "C01", "Gamma");
            int vip = Group(mirror, "T1", alpha, "G-VIP", "VIP");
            // Client ID 2 selects the relations details. IsInactive drives activeState, and B01 is
            // the only inactive customer.
            XeroDataSet("XERORC", 2, mirror, "T1");
            _service.Sql("DS_XERORC", "INSERT INTO CustomerDetails (CustCode, IsInactive) VALUES ('A01', 0)");
            _service.Sql("DS_XERORC", "INSERT INTO CustomerDetails (CustCode, IsInactive) VALUES ('B01', 1)");
            _service.Sql("DS_XERORC", "INSERT INTO CustomerDetails (CustCode, IsInactive) VALUES ('C01', 0)");
            _service.Sql("DS_XERORC", "INSERT INTO StatusSetup (Id, Description) VALUES (1, 'Stage')");
            _service.Sql("DS_XERORC", "INSERT INTO Status (Id, Status, StatusDescNum) VALUES (7, 'Hot', 1)");
            // C01 is linked to status 7, which statusOne: 7 then selects.
            _service.Sql("DS_XERORC", "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('C01', 1, 7, 1)");

            JToken active = _service.Get(Relations("customers", "XERORC", 0));
            JToken hot = _service.Get(Relations("customers", "XERORC", 2, statusOne: 7));

            Assert.Equal(new[] { "A01", "C01" }, Codes(active["CustomerModelList"]));
            Assert.Equal(new[] { "B01" }, Codes(_service.Get(Relations("customers", "XERORC", 1))["CustomerModelList"]));
            Assert.Equal(new[] { "C01" }, Codes(hot["CustomerModelList"]));
            Assert.Equal("Hot", (string)hot["CustomerModelList"][0]["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            // The relations answer lists the Xero contact groups as its CustomerCategoryModelList,
            // so VIP appears there.
            Assert.Equal(new[] { "VIP" }, hot["CustomerCategoryModelList"].Select(c => (string)c["Description"]));
            // The categories segment takes the group's numeric key and keeps only A01, the group's
            // one member.
            Assert.Equal(new[] { "A01" }, Codes(_service.Get(Relations("customers", "XERORC", 2, vip.ToString()))["CustomerModelList"]));
            // last: "B01" under activeState 2 returns the rows after B01, which leaves C01.
            Assert.Equal(new[] { "C01" }, Codes(_service.Get(Relations("customers", "XERORC", 2, last: "B01"))["CustomerModelList"]));
        }

        [Fact]
        public void XeroRelationsSupplierListFiltersByActiveStateStatusAndGroup()
        {
            string mirror = XeroMirror("XEROMIR_RS");
            Contact(mirror, "T1", "A01", "Alpha");
            Contact(mirror, "T1", "B01", "Beta");
            int gamma = Contact(mirror, "T1", "C01", "Gamma");
            int trade = Group(mirror, "T1", gamma, "G-TRADE", "Trade");
            XeroDataSet("XERORS", 2, mirror, "T1");
            // Here A01 is the inactive supplier, the reverse of the customer test. B01 holds the
            // status link, with Cust set to 0.
            _service.Sql("DS_XERORS", "INSERT INTO SupplierDetails (SuppCode, IsInactive) VALUES ('A01', 1)");
            _service.Sql("DS_XERORS", "INSERT INTO SupplierDetails (SuppCode, IsInactive) VALUES ('B01', 0)");
            _service.Sql("DS_XERORS", "INSERT INTO SupplierDetails (SuppCode, IsInactive) VALUES ('C01', 0)");
            _service.Sql("DS_XERORS", "INSERT INTO SupplierStatusSetup (Id, Description) VALUES (1, 'Rating')");
            _service.Sql("DS_XERORS", "INSERT INTO SupplierStatus (Id, Status, StatusDescNum) VALUES (4, 'Preferred', 1)");
            _service.Sql("DS_XERORS", "INSERT INTO CustSuppStatus (Code, SortOrder, Status, Cust) VALUES ('B01', 1, 4, 0)");

            JToken preferred = _service.Get(Relations("suppliers", "XERORS", 2, statusOne: 4));

            Assert.Equal(new[] { "B01", "C01" }, Codes(_service.Get(Relations("suppliers", "XERORS", 0))["SupplierModelList"]));
            Assert.Equal(new[] { "A01" }, Codes(_service.Get(Relations("suppliers", "XERORS", 1))["SupplierModelList"]));
            Assert.Equal(new[] { "B01" }, Codes(preferred["SupplierModelList"]));
            Assert.Equal("Preferred", (string)preferred["SupplierModelList"][0]["PersonStatusValueLinks"][0]["PersonStatusValueModelInstance"]["Description"]);
            // Filtering by the Trade group key keeps C01, Gamma's code and the group's only
            // member.
            Assert.Equal(new[] { "C01" }, Codes(_service.Get(Relations("suppliers", "XERORS", 2, trade.ToString()))["SupplierModelList"]));
        }

        [Fact]
        public void XeroDataSetsAnswerNotSupportedOrMissingSettings()
        {
            // XERONOZAL is a Xero dataset that does not use Zalvovia. XERONOSET uses Zalvovia but
            // has no XeroSettings row.
            _service.CreateDataSet("XERONOZAL", 0, 2, false);
            _service.CreateDataSet("XERONOSET", 2, 2, true);
            var person = new { Code = "A01", Description = "Alpha" };

            // Both list kinds answer "Not supported." for the dataset that does not use Zalvovia.
            Assert.Equal("Not supported.", Error(_service.Get(Customers("XERONOZAL", false, false, false))));
            Assert.Equal("Not supported.", Error(_service.Get(Relations("suppliers", "XERONOZAL", 2))));
            Assert.Equal("Zalvovia database does not contain Xero connection settings.", Error(_service.Get(Suppliers("XERONOSET", false, false))));
            Assert.Equal("Zalvovia database does not contain Xero connection settings.", Error(_service.Get(Relations("customers", "XERONOSET", 2))));
            // Single gets, customer updates and supplier saves are refused with messages that name
            // the operation. These calls go to XERONOSET, which also lacks a settings row.
            Assert.Equal("Getting individual customers is not supported with the Xero interface.",
                Error(_service.Get("api/customers/XERONOSET/A01/false/false/false/false/")));
            Assert.Equal("Getting individual suppliers is not supported with the Xero interface.",
                Error(_service.Get("api/suppliers/XERONOSET/A01/false/false/false")));
            Assert.Equal("Updating customers is not supported with the Xero interface.",
                (string)_service.Call(HttpMethod.Put, "api/customers/XERONOSET/false/", person)["ResponseError"]);
            Assert.Equal("Saving suppliers is not supported with the Xero interface.",
                (string)_service.Call(HttpMethod.Post, "api/suppliers/XERONOSET/A09/false/", new { Code = "", Description = "New" })["ResponseError"]);
        }
    }
}
