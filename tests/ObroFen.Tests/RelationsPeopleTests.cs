/*
 * Tests the HTTP endpoints behind Relations prospects, Zalvovia users, contact persons and the
 * person status, location and category lookups. Each test creates a dataset through the shared
 * service fixture and seeds its database with raw SQL. It then calls the API and checks the JSON
 * that comes back. The dataset must exist before any Sql or API call against it. Every test uses
 * its own dataset code, so rows seeded in one test never show up in another, even though all of
 * them share one fixture.
 */
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// The Relations people jobs on a Relations dataset (client 2, Pastel, uses Zalvovia): prospects, the paged
    /// relations prospect list, Zalvovia users, contact persons and the status, location and category lookups.
    /// </summary>
    [Collection("service")]
    public class RelationsPeopleTests
    {
        /// <summary>
        /// Compared for exact equality in AssertRefused, so it has to match the service's wording
        /// character for character.
        /// </summary>
        private const string RelationsOnly = "The requested operation is only supported for Zalvovia Relations datasets.";

        /// <summary>
        /// Injected by xUnit from the "service" collection and shared by every test in that
        /// collection, which is why each test picks a dataset code no other test uses.
        /// </summary>
        private readonly ServiceFixture _service;

        public RelationsPeopleTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>A Relations dataset with its own database; returns that database's name.</summary>
        private string RelationsDataSet(string code)
        {
            // Client kind 2 with the last flag true gives a Relations dataset that uses Zalvovia.
            // DataSetOfAnotherClientKindIsRefused shows the other side: passing 1 gives another
            // client kind, and false turns Zalvovia off. The returned name follows the same "DS_"
            // plus code rule that is written out by hand further down.
            _service.CreateDataSet(code, 2, 0, true);
            return "DS_" + code;
        }

        /// <summary>
        /// Projects the "Code" of each item in the named array, in response order, so callers can
        /// assert on ordering. If the array is missing, Select throws and the test fails with an
        /// exception rather than an assertion message.
        /// </summary>
        private static string[] Codes(JToken list, string listName = "ProspectModelList") =>
            list[listName].Select(p => (string)p["Code"]).ToArray();

        /// <summary>
        /// POST and PUT return this object at the top level, while GETs nest it under "Response",
        /// so callers pass whichever token applies.
        /// </summary>
        private static void AssertRefused(JToken response, string error)
        {
            Assert.False((bool)response["RequestSuccessful"]);
            Assert.Equal(error, (string)response["ResponseError"]);
        }

        [Fact]
        public void ProspectIsCreatedWithGeneratedCodeThenReadUpdatedAndListed()
        {
            string db = RelationsDataSet("REL1A");
            // An existing prospect is seeded so the list read at the end holds two rows and its
            // ordering by code can be checked.
            _service.Sql(db, "INSERT INTO ProspectMaster (Number, Description) VALUES ('BRO001', 'Bo Brown')");
            _service.Sql(db, "INSERT INTO ProspectCategories (Code, Description) VALUES (4, 'Hot')");

            // An empty Code asks the service to generate one. The surname's apostrophe also checks
            // that a quote survives being saved and read back.
            JToken created = _service.Call(HttpMethod.Post, "api/prospects/REL1A/", new
            {
                Code = "", FirstName = "Jo", Surname = "O'Brown", Address = new[] { "1 Main St" }, Email = "jo@example.com",
                ProspectDetailsInstance = new { IDNumber = "8001", Website = "jo.example.com" }
            });
            Assert.True((bool)created["RequestSuccessful"]);
            // The letters of "O'Brown" give "OBR", the apostrophe being dropped, and no OBR code
            // is in use yet, so the number starts at 001.
            Assert.Equal("OBR001", (string)created["NewRecordCode"]);

            JToken prospect = _service.Get("api/prospects/REL1A/OBR001/true/false");
            // No Description was posted, so the service builds it from FirstName and Surname
            // joined by a space.
            Assert.Equal("Jo O'Brown", (string)prospect["Description"]);
            // The one posted address line comes back padded with empty strings to five lines.
            Assert.Equal(new[] { "1 Main St", "", "", "", "" }, prospect["Address"].Select(a => (string)a));
            Assert.Equal("jo@example.com", (string)prospect["Email"]);
            Assert.Equal("8001", (string)prospect["ProspectDetailsInstance"]["IDNumber"]);
            Assert.Equal("jo.example.com", (string)prospect["ProspectDetailsInstance"]["Website"]);

            // On PUT the Code selects the record to change. The Description sent here replaces the
            // generated "Jo O'Brown".
            JToken updated = _service.Call(HttpMethod.Put, "api/prospects/REL1A/", new
            {
                Code = "OBR001", Description = "Jo Brown", Category = 4, Telephone = "021 555",
                ProspectDetailsInstance = new { IDNumber = "8001", IsInactive = true }
            });
            Assert.True((bool)updated["RequestSuccessful"]);

            JToken list = _service.Get("api/prospects/REL1A/true/true");
            Assert.True((bool)list["Response"]["RequestSuccessful"]);
            // Rows come back ordered by code, so the seeded BRO001 comes before the new OBR001.
            Assert.Equal(new[] { "BRO001", "OBR001" }, Codes(list));
            JToken jo = list["ProspectModelList"][1];
            Assert.Equal("Jo Brown", (string)jo["Description"]);
            Assert.Equal("021 555", (string)jo["Telephone"]);
            // Category 4 is joined to its ProspectCategories row, so the description comes back
            // with the prospect.
            Assert.Equal("Hot", (string)jo["CategoryInstance"]["Description"]);
            Assert.True((bool)jo["ProspectDetailsInstance"]["IsInactive"]);
            // Only category 4 was inserted, yet code 0 also appears; the lookup test shows it is
            // the built-in "No category" entry.
            Assert.Equal(new[] { "0", "4" }, Codes(list, "ProspectCategoryModelList"));
        }

        [Fact]
        public void ProspectSaveRules()
        {
            string db = RelationsDataSet("REL1B");
            _service.Sql(db, "INSERT INTO ProspectMaster (Number, Description) VALUES ('LIA001', 'Al Li')");
            _service.Sql(db, "INSERT INTO ProspectDetails (ProspCode, IdNumber) VALUES ('LIA001', '777')");

            // The code is taken from the surname padded to three letters, past codes in use; an ID number another
            // prospect holds is blanked and the prospect still saved.
            JToken created = _service.Call(HttpMethod.Post, "api/prospects/REL1B/", new
            {
                Code = "", Surname = "Li", ProspectDetailsInstance = new { IDNumber = "777" }
            });
            // "Li" is padded to "LIA", and LIA001 is already taken, so the next number is used.
            Assert.Equal("LIA002", (string)created["NewRecordCode"]);
            // LIA001 already holds ID number 777, so the new prospect's copy is blanked.
            Assert.Equal("", (string)_service.Get("api/prospects/REL1B/LIA002/true/false")["ProspectDetailsInstance"]["IDNumber"]);

            AssertRefused(_service.Call(HttpMethod.Post, "api/prospects/REL1B/", new { Code = "LIA009" }),
                "New prospect model must not contain a code.");
            AssertRefused(_service.Call(HttpMethod.Put, "api/prospects/REL1B/", new { Code = "" }),
                "Existing prospect model must contain a code.");
        }

        [Fact]
        public void RelationsProspectsArePagedFromTheLastValue()
        {
            string db = RelationsDataSet("REL1C");
            string[] codes = { "ANN001", "BOB001", "CAT001", "DAN001", "EVE001" };
            // The descriptions run in reverse of the codes, so ordering by description (search
            // type 1) reverses the order: Vo/EVE001, Wu/DAN001, Xi/CAT001, Yan/BOB001, Zed/ANN001.
            string[] descriptions = { "Zed", "Yan", "Xi", "Wu", "Vo" };
            for (int i = 0; i < codes.Length; i++)
                _service.Sql(db, "INSERT INTO ProspectMaster (Number, Description) VALUES (@p0, @p1)", codes[i], descriptions[i]);

            // searchValue/searchType/lastValue/activeStateFilter(2 = all)/categories/status 1..3
            JToken Page(string segments) => _service.Get("api/relationsprospects/REL1C/" + segments + "/");

            JToken first = Page("none/0/none/2/none/-1/-1/-1");
            Assert.Equal(new[] { "ANN001", "BOB001" }, Codes(first));
            // The server sets the page size, and in this setup it is two rows.
            Assert.Equal(2, (int)first["ServerPageSize"]);
            Assert.False((bool)first["LastPage"]);
            // The lastValue segment makes the page start after BOB001, not at it.
            Assert.Equal(new[] { "CAT001", "DAN001" }, Codes(Page("none/0/BOB001/2/none/-1/-1/-1")));
            JToken last = Page("none/0/DAN001/2/none/-1/-1/-1");
            // Only EVE001 follows DAN001, so the page is short and LastPage is true.
            Assert.Equal(new[] { "EVE001" }, Codes(last));
            Assert.True((bool)last["LastPage"]);

            // By description, and searches that start from a value.
            Assert.Equal(new[] { "EVE001", "DAN001" }, Codes(Page("none/1/none/2/none/-1/-1/-1")));
            // After "Xi" in description order come Yan (BOB001) and Zed (ANN001).
            Assert.Equal(new[] { "BOB001", "ANN001" }, Codes(Page("none/1/Xi/2/none/-1/-1/-1")));
            // A search value does not filter the rows. The page starts at the first code from
            // "cat" on, which here matches CAT001 despite the case, and then carries on to DAN001.
            Assert.Equal(new[] { "CAT001", "DAN001" }, Codes(Page("cat/0/none/2/none/-1/-1/-1")));
            // In description order "x" starts at Xi (CAT001), followed by Yan (BOB001).
            Assert.Equal(new[] { "CAT001", "BOB001" }, Codes(Page("x/1/none/2/none/-1/-1/-1")));

            // No code sorts at or after "zzz", so the list is empty, the page counts as the last
            // one, and the nested Response carries the error.
            JToken none = Page("zzz/0/none/2/none/-1/-1/-1");
            Assert.Empty(none["ProspectModelList"]);
            Assert.True((bool)none["LastPage"]);
            AssertRefused(none["Response"], "No prospects found.");

            // A page by description ends only where the description changes, so none that share it is skipped.
            _service.Sql(db, "INSERT INTO ProspectMaster (Number, Description) VALUES ('FAY001', 'Wu'), ('GUS001', 'Wu')");
            // Wu is now shared by DAN001, FAY001 and GUS001. A two-row page would end at Vo and
            // the first Wu, but it runs on through every Wu, giving four rows. The codes are
            // sorted here because the order among equal descriptions is not fixed by the test.
            Assert.Equal(new[] { "DAN001", "EVE001", "FAY001", "GUS001" }, Codes(Page("none/1/none/2/none/-1/-1/-1")).OrderBy(c => c));
            // Paging from Wu skips all three Wu rows and starts at Xi.
            Assert.Equal(new[] { "CAT001", "BOB001" }, Codes(Page("none/1/Wu/2/none/-1/-1/-1")));
        }

        [Fact]
        public void RelationsProspectsAreFilteredByActiveStateCategoryAndStatus()
        {
            string db = RelationsDataSet("REL1D");
            string[] codes = { "ANN001", "BOB001", "CAT001", "DAN001" };
            for (int i = 0; i < codes.Length; i++)
            {
                // Description repeats the code through @p0. i % 2 + 1 gives categories 1, 2, 1, 2
                // for ANN, BOB, CAT and DAN.
                _service.Sql(db, "INSERT INTO ProspectMaster (Number, Description, Category) VALUES (@p0, @p0, @p1)", codes[i], i % 2 + 1);
                // Only CAT001 (i == 2) is inactive.
                _service.Sql(db, "INSERT INTO ProspectDetails (ProspCode, IsInactive) VALUES (@p0, @p1)", codes[i], i == 2);
            }
            _service.Sql(db, "INSERT INTO ProspectStatusSetup (Id, Description) VALUES (1, 'Stage')");
            _service.Sql(db, "INSERT INTO ProspectStatus (Id, Status, Color, StatusDescNum) VALUES (6, 'Won', 255, 1)");
            // BOB001 links to status 5, which has no ProspectStatus row. The filter at 163 still
            // matches it.
            _service.Sql(db, "INSERT INTO ProspStatusLinks (Code, SortOrder, Status) VALUES ('BOB001', 1, 5)");
            // DAN001 gets two links, sort orders 1 and 2, so the second and third status segments
            // can be checked together.
            _service.Sql(db, "INSERT INTO ProspStatusLinks (Code, SortOrder, Status) VALUES ('DAN001', 1, 6)");
            _service.Sql(db, "INSERT INTO ProspStatusLinks (Code, SortOrder, Status) VALUES ('DAN001', 2, 7)");

            // The search, search type and lastValue are fixed to none/code/none. The rest come
            // from the caller: active state, categories, and three status values where -1 means no
            // filter.
            JToken Page(string segments) => _service.Get("api/relationsprospects/REL1D/none/0/none/" + segments + "/");

            // Active state 0 keeps active prospects. ANN001, BOB001 and DAN001 qualify, but the
            // two-row page stops after BOB001.
            Assert.Equal(new[] { "ANN001", "BOB001" }, Codes(Page("0/none/-1/-1/-1")));
            Assert.Equal(new[] { "CAT001" }, Codes(Page("1/none/-1/-1/-1")));
            Assert.Equal(new[] { "BOB001", "DAN001" }, Codes(Page("2/2/-1/-1/-1")));
            // In the comma list "1,x" the non-numeric "x" adds no category, leaving category 1:
            // ANN001 and CAT001.
            Assert.Equal(new[] { "ANN001", "CAT001" }, Codes(Page("2/1,x/-1/-1/-1")));
            Assert.Equal(new[] { "BOB001" }, Codes(Page("2/none/5/-1/-1")));
            // Status 6 and status 7 must both match, and only DAN001 links to both.
            Assert.Equal(new[] { "DAN001" }, Codes(Page("2/none/6/7/-1")));
            // DAN001 has 6 but not 8, and no other prospect has 6, so nothing is left: the status
            // segments are combined, not alternatives.
            Assert.Empty(Page("2/none/6/8/-1")["ProspectModelList"]);

            // The page carries its linked status values and the lookup lists.
            JToken dan = Page("2/none/6/-1/-1");
            // DAN001's link for status description 1 resolves value 6 to its ProspectStatus row,
            // "Won".
            Assert.Equal("Won", (string)dan["ProspectModelList"][0]["PersonStatusValueLinks"]
                .Single(l => (int)l["PersonStatusDescID"] == 1)["PersonStatusValueModelInstance"]["Description"]);
            Assert.Equal("Stage", (string)dan["PersonStatusDescModelList"].Single()["Description"]);
        }

        [Fact]
        public void ZalvoviaUsersAreListedAndReadByID()
        {
            string db = RelationsDataSet("REL1E");
            _service.Sql(db, "INSERT INTO Users (Id, Username, Name, Surname) VALUES (3, 'zoe', 'Zoe', 'Smith')");
            _service.Sql(db, "INSERT INTO Users (Id, Username, Name, Surname) VALUES (8, 'ann', 'Ann', 'Jones')");

            JToken list = _service.Get("api/novtelusers/REL1E/");
            // Users are ordered by username, so ann (Id 8) comes before zoe (Id 3).
            Assert.Equal(new[] { "ann", "zoe" }, list["ZalvoviaUserModelList"].Select(u => (string)u["UserName"]));

            JToken user = _service.Get("api/novtelusers/REL1E/3");
            Assert.True((bool)user["Response"]["RequestSuccessful"]);
            // The Users.Name column comes back as FirstName.
            Assert.Equal(new[] { "Zoe", "Smith" }, new[] { (string)user["FirstName"], (string)user["Surname"] });
        }

        [Fact]
        public void ContactPersonsOfCustomersSuppliersAndProspectsAreSavedAndRead()
        {
            // The database name is not needed, because contact persons are only seeded through the
            // API.
            RelationsDataSet("REL1F");
            // Person type 0 customer, 1 supplier (one table, told apart by Cust), 2 prospect (a table of its own).
            foreach (int personType in new[] { 0, 1, 2 })
            {
                string path = "api/contactpersons/REL1F/" + personType;
                // Number 0 marks a new contact. All three owner codes are sent, so the same body
                // works for every person type.
                JToken created = _service.Call(HttpMethod.Post, path, new
                {
                    Number = 0, PersonDesc = "Person " + personType, EmailAddress = personType + "@example.com",
                    CustCode = "P001", SuppCode = "P001", ProspCode = "P001", Address1 = "Road " + personType
                });
                Assert.True((bool)created["RequestSuccessful"]);
                int number = (int)created["NewRecordID"];

                // Each type lists exactly one contact for P001. This shows customers and suppliers
                // stay apart even though they share one table.
                JToken list = _service.Get(path + "/P001");
                Assert.Equal(new[] { "Person " + personType }, list["AdditionalModelList"].Select(c => (string)c["PersonDesc"]));
                Assert.Equal("Road " + personType, (string)list["AdditionalModelList"][0]["Address1"]);

                // A non-zero Number on PUT picks the record to update.
                Assert.True((bool)_service.Call(HttpMethod.Put, path, new
                {
                    Number = number, PersonDesc = "Changed " + personType, Cell = "082 " + personType,
                    CustCode = "P001", SuppCode = "P001", ProspCode = "P001"
                })["RequestSuccessful"]);

                // The same route takes a record number here, where the list call above took an
                // owner code.
                JToken contact = _service.Get(path + "/" + number);
                Assert.Equal("Changed " + personType, (string)contact["PersonDesc"]);
                Assert.Equal("082 " + personType, (string)contact["Cell"]);
                // The field name is picked by person type: 0 reads CustCode, 1 SuppCode, 2
                // ProspCode.
                Assert.Equal("P001", (string)contact[new[] { "CustCode", "SuppCode", "ProspCode" }[personType]]);
            }

            // A POST must have Number 0, and a PUT must have a non-zero Number.
            AssertRefused(_service.Call(HttpMethod.Post, "api/contactpersons/REL1F/0", new { Number = 4 }),
                "New contact person model cannot have a number value greater than 0.");
            AssertRefused(_service.Call(HttpMethod.Put, "api/contactpersons/REL1F/0", new { Number = 0 }),
                "Existing contact person model cannot have a number value of 0.");
        }

        [Fact]
        public void StatusLocationAndCategoryLookupsAreListedAndRead()
        {
            string db = RelationsDataSet("REL1G");
            _service.Sql(db, "INSERT INTO StatusSetup (Id, Description) VALUES (1, 'Customer stage')");
            _service.Sql(db, "INSERT INTO ProspectStatusSetup (Id, Description) VALUES (2, 'Interest')");
            _service.Sql(db, "INSERT INTO ProspectStatusSetup (Id, Description) VALUES (1, 'Stage')");
            _service.Sql(db, "INSERT INTO ProspectStatus (Id, Status, Color, StatusDescNum) VALUES (5, 'Won', 255, 1)");
            _service.Sql(db, "INSERT INTO ProspectStatus (Id, Status, Color, StatusDescNum) VALUES (6, 'Lost', 0, 1)");
            _service.Sql(db, "INSERT INTO ProspectStatus (Id, Status, Color, StatusDescNum) VALUES (7, 'High', 0, 2)");
            _service.Sql(db, "INSERT INTO ProspectLocation (Code, Description, LocationType) VALUES (9, 'North', 1)");
            _service.Sql(db, "INSERT INTO ProspectLocation (Code, Description, LocationType) VALUES (3, 'Cape Town', 2)");
            _service.Sql(db, "INSERT INTO SupplierLocation (Code, Description, LocationType) VALUES (4, 'East', 1)");
            _service.Sql(db, "INSERT INTO ProspectCategories (Code, Description) VALUES (2, 'Cold')");

            // Person type 2 reads ProspectStatusSetup, in Id order, so Stage (1) comes before
            // Interest (2). The StatusSetup row is not included.
            Assert.Equal(new[] { "Stage", "Interest" },
                _service.Get("api/personstatusdescriptions/REL1G/2")["PersonStatusDescModelList"].Select(d => (string)d["Description"]));
            // Person type 0 reads StatusSetup instead.
            Assert.Equal("Customer stage", (string)_service.Get("api/personstatusdescriptions/REL1G/0/1")["Description"]);

            // Only values of description 1 are listed, ordered by description, so High
            // (description 2) is left out and Lost comes before Won.
            Assert.Equal(new[] { "Lost", "Won" },
                _service.Get("api/personstatusvalues/REL1G/2/1")["PersonStatusValueModelList"].Select(v => (string)v["Description"]));
            JToken value = _service.Get("api/personstatusvalues/REL1G/2/1/5");
            // Color and PersonStatusDescID are numbers in the JSON and are cast to strings here to
            // compare all three values at once.
            Assert.Equal(new[] { "Won", "255", "1" }, new[] { (string)value["Description"], (string)value["Color"], (string)value["PersonStatusDescID"] });

            // Location type 1 keeps North and drops Cape Town (type 2).
            Assert.Equal(new[] { "North" },
                _service.Get("api/personlocations/REL1G/2/1")["PersonLocationModelList"].Select(l => (string)l["Description"]));
            // Location type -1 lists every type, ordered by description.
            Assert.Equal(new[] { "Cape Town", "North" },
                _service.Get("api/personlocations/REL1G/2/-1")["PersonLocationModelList"].Select(l => (string)l["Description"]));
            // Person type 1 reads SupplierLocation, where code 4 is East.
            Assert.Equal("East", (string)_service.Get("api/personlocations/REL1G/1/1/4")["Description"]);

            // "No category" with code 0 is listed first, ahead of the categories in the table.
            Assert.Equal(new[] { "No category", "Cold" },
                _service.Get("api/prospectcategories/REL1G")["ProspectCategoryModelList"].Select(c => (string)c["Description"]));
            Assert.Equal("Cold", (string)_service.Get("api/prospectcategories/REL1G/2")["Description"]);
            // Code 0 can be read even though it is not in ProspectCategories.
            Assert.Equal("No category", (string)_service.Get("api/prospectcategories/REL1G/0")["Description"]);
        }

        [Fact]
        public void UnknownDataSetIsRefused()
        {
            foreach (string path in new[]
            {
                "api/prospects/NOSUCH/true/true", "api/relationsprospects/NOSUCH/none/0/none/2/none/-1/-1/-1/",
                "api/novtelusers/NOSUCH/", "api/contactpersons/NOSUCH/0/C1", "api/personstatusdescriptions/NOSUCH/2",
                "api/personstatusvalues/NOSUCH/2/1", "api/personlocations/NOSUCH/2/1", "api/prospectcategories/NOSUCH"
            })
            {
                // Each GET nests the refusal under "Response".
                AssertRefused(_service.Get(path)["Response"], "Dataset does not exist.");
            }
            // Writes are checked for an unknown dataset too, and there the refusal is the
            // top-level object.
            AssertRefused(_service.Call(HttpMethod.Post, "api/prospects/NOSUCH/", new { Code = "" }), "Dataset does not exist.");
        }

        [Fact]
        public void DataSetOfAnotherClientKindIsRefused()
        {
            // Client kind 1 with Zalvovia on: the dataset exists and uses Zalvovia but is not a
            // Relations dataset.
            _service.CreateDataSet("REL1P", 1, 0, true);
            _service.Sql("DS_REL1P", "INSERT INTO ProspectMaster (Number, Description) VALUES ('PRO001', 'Kept in a Property dataset')");
            // Rows are seeded so that each refusal below comes from the client check and not from
            // empty tables.
            _service.Sql("DS_REL1P", "INSERT INTO Users (Id, Username) VALUES (1, 'ann')");

            foreach (string path in new[]
            {
                "api/prospects/REL1P/true/true", "api/prospects/REL1P/PRO001/false/false", "api/contactpersons/REL1P/0/C1",
                "api/personstatusdescriptions/REL1P/2", "api/personstatusvalues/REL1P/2/1", "api/personlocations/REL1P/2/1",
                "api/prospectcategories/REL1P"
            })
            {
                AssertRefused(_service.Get(path)["Response"], RelationsOnly);
            }
            AssertRefused(_service.Call(HttpMethod.Post, "api/prospects/REL1P/", new { Code = "" }), RelationsOnly);
            AssertRefused(_service.Call(HttpMethod.Put, "api/contactpersons/REL1P/2", new { Number = 1 }), RelationsOnly);

            // Users of another client kind come back empty without an error, and a dataset that does not use
            // Zalvovia has none; the relations prospect list makes no client check.
            JToken users = _service.Get("api/novtelusers/REL1P/");
            Assert.Empty(users["ZalvoviaUserModelList"]);
            // A Response of JSON null is how the users endpoint answers with no error.
            Assert.Equal(JTokenType.Null, users["Response"].Type);
            // Client kind 2 with the last flag false gives a Relations dataset that does not use
            // Zalvovia.
            _service.CreateDataSet("REL1N", 2, 0, false);
            AssertRefused(_service.Get("api/novtelusers/REL1N/")["Response"], "Dataset does not use Zalvovia Software.");
            // The prospect seeded into the other client kind's dataset is still returned here.
            Assert.Equal(new[] { "PRO001" }, Codes(_service.Get("api/relationsprospects/REL1P/none/0/none/2/none/-1/-1/-1/")));
        }

        [Fact]
        public void MissingRecordsAreNotFound()
        {
            RelationsDataSet("REL1H");
            foreach (string path in new[]
            {
                "api/prospects/REL1H/NOSUCH/true/true", "api/novtelusers/REL1H/9", "api/contactpersons/REL1H/2/9",
                "api/personstatusdescriptions/REL1H/2/9", "api/personstatusvalues/REL1H/2/1/9", "api/personlocations/REL1H/2/1/9",
                "api/prospectcategories/REL1H/9"
            })
            {
                // Every lookup by a code or number that matches no row gives this error.
                AssertRefused(_service.Get(path)["Response"], "No rows returned.");
            }
            // An update of a contact number that does not exist fails with a separate message from
            // the reads above.
            AssertRefused(_service.Call(HttpMethod.Put, "api/contactpersons/REL1H/2", new { Number = 9 }), "No rows affected.");
        }
    }
}
