/*
 * Drives the property endpoints of the shared service over HTTP, each test on a dataset of its own
 * that is created through ServiceFixture and seeded with SQL in that dataset's DS_ database.
 * Helpers insert branches, rooms and bookings, the calls go through Get or Call, and the JSON
 * answers are read with Json.NET. Most read endpoints wrap their status in a Response object,
 * while maintenance saves and deletes return RequestSuccessful and ResponseError at the top level.
 * The last two tests sweep the routes for missing or non-software datasets, for lookups that find
 * nothing and for saves that must be refused.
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
    /// The Property jobs on datasets of their own: branches, rates, maintenance lookups, rooms, bookings and the dashboard.
    /// </summary>
    [Collection("service")]
    public class PropertyTests
    {
        private readonly ServiceFixture _service;

        public PropertyTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Creates a dataset with the last flag set to true; PROPNZ1 below is made with false and
        /// is refused as not using the software. The code is returned for Seed and the routes, and
        /// pastelPath names the folder from which the bookings test reads Customers.json.
        /// </summary>
        private string PropertyDataSet(string code, string pastelPath = "")
        {
            _service.CreateDataSet(code, 1, 0, true, pastelPath);
            return code;
        }

        private void Seed(string code, string sql, params object[] values) => _service.Sql("DS_" + code, sql, values);

        /// <summary>
        /// Inserts a room whose description is "Room " plus its code, which the text search and the
        /// single-room lookup rely on. communalType drives the grid and communal filters, and
        /// branch is matched to Branch rows: 100 resolves to Durban in the availability test.
        /// </summary>
        private void Room(string code, string room, int branch, bool showOnGrid, int communalType, int genderAllowed = 0, bool billingOnly = false) =>
            Seed(code, "INSERT INTO Item (Code, Description, Branch, [Type], ShowOnGrid, CommunalType, GenderAllowed, BillingOnly) " +
                "VALUES (@p0, @p1, @p2, 'Room', @p3, @p4, @p5, @p6)", room, "Room " + room, branch, showOnGrid, communalType, genderAllowed, billingOnly);

        /// <summary>
        /// Inserts a booking whose ClientDescription is "Client " plus the client code. The
        /// defaults give a zero-priced, non-invoiced booking for CUST1 outside any contract.
        /// </summary>
        private void Booking(string code, int number, string room, string status, DateTime arrival, DateTime departure,
            string client = "CUST1", decimal price = 0, bool invoiced = false, string invoiceNum = "", int contractID = 0) =>
            Seed(code, "INSERT INTO Bookings (BookingNumber, ItemCode, Status, ClientCode, ClientDescription, ArrivalDate, DepartureDate, " +
                "ItemPrice, Invoiced, InvoiceNum, ContractID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                number, room, status, client, "Client " + client, arrival, departure, price, invoiced, invoiceNum, contractID);

        /// <summary>
        /// Uses the service's ResponseError as the failure message, so a refused call shows its
        /// reason.
        /// </summary>
        private static void AssertOk(JToken answer) =>
            Assert.True((bool)answer["Response"]["RequestSuccessful"], (string)answer["Response"]["ResponseError"]);

        [Fact]
        public void BranchesListedForAGender()
        {
            string ds = PropertyDataSet("PROPBR1");
            Seed(ds, "INSERT INTO Branch (ID, City, Country, Colour, GenderAllowed) VALUES (1, 'Durban', 'ZA', 100, 0), " +
                "(2, 'Athens', 'GR', 200, 1), (3, 'Cape Town', 'ZA', 300, 2)");

            // Gender 2 keeps the branches that allow 0 or 2 and drops Athens (1). The dataset code
            // is sent in lower case and is still found.
            JToken answer = _service.Get("api/branches/propbr1/2");

            AssertOk(answer);
            // Branches are sorted by City, so Cape Town comes before Durban, and VBColor carries
            // each branch's Colour.
            Assert.Equal(new[] { "Cape Town", "Durban" }, answer["BranchList"].Select(b => (string)b["City"]));
            Assert.Equal(new[] { 300, 100 }, answer["BranchList"].Select(b => (int)b["VBColor"]));
        }

        [Fact]
        public void RatesListedAndGotWithTheCompanyTaxSetting()
        {
            string ds = PropertyDataSet("PROPRT1");
            // TaxAllow 1 here is what CompanyAllowsTax reports on every rate, including RENT,
            // whose own AllowTax is 0.
            Seed(ds, "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");
            Seed(ds, "INSERT INTO Rates (Code, Description, Rate, AllowTax, TaxCode) VALUES ('WATER', 'Water', 12.5, 1, 3), " +
                "('RENT', 'Monthly rent', 4500, 0, 0)");

            JToken list = _service.Get("api/rates/" + ds);
            JToken one = _service.Get("api/rates/" + ds + "/WATER");

            AssertOk(list);
            // Rates are listed by Code, so RENT comes before WATER.
            Assert.Equal(new[] { "RENT", "WATER" }, list["RateList"].Select(r => (string)r["Code"]));
            Assert.All(list["RateList"], r => Assert.True((bool)r["CompanyAllowsTax"]));
            AssertOk(one);
            Assert.Equal("Water", (string)one["Description"]);
            Assert.Equal(12.5, (double)one["RateAmount"]);
            Assert.True((bool)one["RateAllowsTax"]);
            Assert.Equal(3, (int)one["TaxCode"]);
        }

        /// <summary>
        /// Creates two records, refuses a duplicate description, updates one, gets and lists them, refuses to delete the
        /// one a damage uses (seeded by the caller through markUsed) and deletes the other.
        /// </summary>
        private void MaintenanceLookupCrud(string route, string kind, int locationType, Action<int> markUsed)
        {
            // The padded " Geyser " is stored trimmed, as the list later reads "Geyser". The
            // lower-case "geyser" is still refused, quoted as it was sent.
            JToken first = _service.Call(HttpMethod.Post, route, new { ID = 0, Description = " Geyser ", LocationType = locationType });
            JToken second = _service.Call(HttpMethod.Post, route, new { ID = 0, Description = "Door", LocationType = locationType });
            JToken duplicate = _service.Call(HttpMethod.Post, route, new { ID = 0, Description = "geyser", LocationType = locationType });
            Assert.True((bool)first["RequestSuccessful"], (string)first["ResponseError"]);
            Assert.True((bool)second["RequestSuccessful"], (string)second["ResponseError"]);
            Assert.Equal("Maintenance " + kind + " description 'geyser' already exists on another record.", (string)duplicate["ResponseError"]);
            int geyser = (int)first["NewRecordID"], door = (int)second["NewRecordID"];

            // An update by ID renames Door to Window. The list is ordered by description, so the
            // IDs come back as geyser and then door.
            JToken update = _service.Call(HttpMethod.Put, route, new { ID = door, Description = "Window", LocationType = locationType });
            Assert.True((bool)update["RequestSuccessful"], (string)update["ResponseError"]);

            JToken got = _service.Get(route + "/" + door);
            AssertOk(got);
            Assert.Equal("Window", (string)got["Description"]);
            JToken list = _service.Get(route);
            AssertOk(list);
            Assert.Equal(new[] { "Geyser", "Window" }, list["List"].Select(m => (string)m["Description"]));
            Assert.Equal(new[] { geyser, door }, list["List"].Select(m => (int)m["ID"]));

            // The geyser record is refused only after the caller's damage row points at it. The
            // unused door record deletes, leaving one entry.
            markUsed(geyser);
            JToken refused = _service.Call(HttpMethod.Delete, route + "/" + geyser);
            Assert.Equal("Maintenance " + kind + " is used in damages and cannot be deleted.", (string)refused["ResponseError"]);
            JToken deleted = _service.Call(HttpMethod.Delete, route + "/" + door);
            Assert.True((bool)deleted["RequestSuccessful"], (string)deleted["ResponseError"]);
            Assert.Equal(new[] { geyser }, _service.Get(route)["List"].Select(m => (int)m["ID"]));
        }

        [Fact]
        public void MaintenanceTypesCreatedUpdatedListedAndDeletedUnlessUsed()
        {
            string ds = PropertyDataSet("PROPMT1");
            // The damage row blocks deletion by holding the type's ID in TypeOfDamage.
            MaintenanceLookupCrud("api/maintenancetypes/" + ds, "type", 0,
                id => Seed(ds, "INSERT INTO Damages (DamageID, TypeOfDamage) VALUES (1, @p0)", id));
        }

        [Fact]
        public void MaintenanceItemsCreatedUpdatedListedAndDeletedUnlessUsed()
        {
            string ds = PropertyDataSet("PROPMI1");
            // Here the blocking damage row holds the item's ID in PartDamaged.
            MaintenanceLookupCrud("api/maintenanceitems/" + ds, "item", 0,
                id => Seed(ds, "INSERT INTO Damages (DamageID, PartDamaged) VALUES (1, @p0)", id));
        }

        [Fact]
        public void MaintenanceLocationsOfOneTypeCreatedUpdatedListedAndDeletedUnlessUsed()
        {
            string ds = PropertyDataSet("PROPML1");
            // This type-1 location must not show up in the type-2 list that the CRUD helper
            // checks.
            Seed(ds, "INSERT INTO MaintenanceLocations (Location, LocationTypeId) VALUES ('Kitchen', 1)");
            // The location type appears in the route as well as in each body, and the blocking
            // damage links through LocationTwoId.
            MaintenanceLookupCrud("api/maintenancelocations/" + ds + "/2", "location", 2,
                id => Seed(ds, "INSERT INTO Damages (DamageID, LocationTwoId) VALUES (1, @p0)", id));

            // Posting type 1 to the type-2 route is refused, and the type-1 list afterwards still
            // holds only Kitchen.
            JToken wrongType = _service.Call(HttpMethod.Post, "api/maintenancelocations/" + ds + "/2", new { ID = 0, Description = "Lounge", LocationType = 1 });
            Assert.Equal("Maintenance location does not belong to the provided location type value.", (string)wrongType["ResponseError"]);
            Assert.Equal(new[] { "Kitchen" }, _service.Get("api/maintenancelocations/" + ds + "/1")["List"].Select(m => (string)m["Description"]));
        }

        [Fact]
        public void RoomsListedByGridAndCommunalFilterWithActiveLeasesAndGot()
        {
            string ds = PropertyDataSet("PROPIT1");
            Seed(ds, "INSERT INTO SnagListPropertyCategories (ID, CategoryName) VALUES (4, 'Studio')");
            Room(ds, "R1", 100, true, 0);
            Room(ds, "R2", 100, true, -1);
            Room(ds, "R3", 100, false, 0);
            Room(ds, "S1", 100, true, -2);
            // R1 gets category 4 so that the joined CategoryName "Studio" can be checked.
            Seed(ds, "UPDATE Item SET SnagListPropertyCategoryID = 4 WHERE Code = 'R1'");
            // This is the first day of the current month. Contract 7 runs from two months before
            // it to ten months after, and booking 31 fills this month, so R2 has an active lease
            // whenever the test runs.
            DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Seed(ds, "INSERT INTO Contracts (Id, CustomerCode, DateStart, DateEnd, ReservationsMade, Cancelled) VALUES (7, 'CUST1', @p0, @p1, 1, 0)",
                month.AddMonths(-2), month.AddMonths(10));
            Seed(ds, "INSERT INTO ContractItems (ContractID, ItemCode) VALUES (7, 'R2')");
            Booking(ds, 31, "R2", "L", month, month.AddMonths(1).AddDays(-1), contractID: 7);

            // The route segments are grid-only, communal filter and whether to attach active
            // leases. Filter 0 without grid returns all four rooms by code.
            JToken all = _service.Get("api/items/" + ds + "/false/0/false");
            JToken grid = _service.Get("api/items/" + ds + "/true/0/false");
            // Filter 3 with grid keeps communal types 0 and -1 (R1 and R2), leaving out R3 because
            // it is off-grid and S1 because its type is -2.
            JToken communal = _service.Get("api/items/" + ds + "/true/3/true");
            // With the grid flag off, filter 4 keeps only S1 (-2) and filter 1 keeps only the
            // type-0 rooms R1 and R3.
            JToken regular = _service.Get("api/items/" + ds + "/false/4/false");
            JToken communal2016 = _service.Get("api/items/" + ds + "/false/1/false");
            JToken one = _service.Get("api/items/" + ds + "/R2");

            AssertOk(all);
            Assert.Equal(new[] { "R1", "R2", "R3", "S1" }, all["ItemList"].Select(i => (string)i["Code"]));
            Assert.Equal("Studio", (string)all["ItemList"][0]["SnagListPropertyCategoryName"]);
            Assert.Equal(new[] { "R1", "R2", "S1" }, grid["ItemList"].Select(i => (string)i["Code"]));
            Assert.Equal(new[] { "R1", "R2" }, communal["ItemList"].Select(i => (string)i["Code"]));
            // R1 has no contract, so its ActiveLease is JSON null. R2's lease carries contract 7,
            // the "Client CUST1" description and booking 31 with its status.
            Assert.Equal(JTokenType.Null, communal["ItemList"][0]["ActiveLease"].Type);
            JToken lease = communal["ItemList"][1]["ActiveLease"];
            Assert.Equal(7, (int)lease["ContractID"]);
            Assert.Equal("Client CUST1", (string)lease["CustomerDesc"]);
            Assert.Equal(31, (int)lease["CurrentMonthBookingNumber"]);
            Assert.Equal("L", (string)lease["CurrentMonthBookingStatus"]);
            Assert.Equal(new[] { "S1" }, regular["ItemList"].Select(i => (string)i["Code"]));
            Assert.Equal(new[] { "R1", "R3" }, communal2016["ItemList"].Select(i => (string)i["Code"]));
            AssertOk(one);
            Assert.Equal("Room R2", (string)one["Description"]);
            Assert.Equal(-1, (int)one["CommunalType"]);
            // The single-room lookup attaches the lease although its route has no flag for it.
            Assert.Equal(31, (int)one["ActiveLease"]["CurrentMonthBookingNumber"]);
        }

        [Fact]
        public void RoomsAvailableForAPeriodLeaveOutBookedOnes()
        {
            string ds = PropertyDataSet("PROPAV1");
            Seed(ds, "INSERT INTO Branch (ID, City, Country, Colour, GenderAllowed) VALUES (1, 'Durban', 'ZA', 100, 0), (2, 'Athens', 'GR', 200, 0)");
            Room(ds, "A1", 100, true, 0);
            Room(ds, "A2", 100, true, -1, genderAllowed: 1);
            Room(ds, "A3", 100, true, 0, genderAllowed: 2);
            Room(ds, "A4", 200, true, 0);
            Room(ds, "A5", 100, true, -2);
            Booking(ds, 1, "A1", "D", new DateTime(2025, 3, 15), new DateTime(2025, 3, 20));
            Booking(ds, 2, "A4", "C", new DateTime(2025, 3, 1), new DateTime(2025, 3, 31));
            Booking(ds, 3, "A2", "D", new DateTime(2025, 2, 1), new DateTime(2025, 3, 9));

            // The segments are from, to, branch ID (-1 for any), gender, communal filter and
            // search text, where none means no text.
            JToken march = _service.Get("api/items/GetAvailableItems/" + ds + "/20250310/20250315/-1/1/-1/none");
            JToken durban = _service.Get("api/items/GetAvailableItems/" + ds + "/20250310/20250315/1/2/-1/none");
            JToken byText = _service.Get("api/items/GetAvailableItems/" + ds + "/20250401/20250430/-1/2/1/ROOM A");

            AssertOk(march);
            // For 10–15 March, A1's D booking starts on the 15th and removes it, A4's C booking
            // does not, A2's stay ended on the 9th, A3 allows gender 2 only and A5 (-2) is
            // filtered out. A4 (Athens) is expected before A2 (Durban).
            Assert.Equal(new[] { "A4", "A2" }, march["ItemList"].Select(i => (string)i["Code"]));
            Assert.Equal(new[] { "Athens", "Durban" }, march["ItemList"].Select(i => (string)i["BranchCity"]));
            // Branch 1 is Durban, which holds the Branch 100 rooms. With gender 2 only A3 is left,
            // because A1 is booked, A2 allows gender 1 and A5 is filtered.
            Assert.Equal(new[] { "A3" }, durban["ItemList"].Select(i => (string)i["Code"]));
            // April has no bookings. "ROOM A" matches the "Room A…" descriptions regardless of
            // case, and gender 2 with filter 1 leaves out A2 and A5.
            Assert.Equal(new[] { "A1", "A3", "A4" }, byText["ItemList"].Select(i => (string)i["Code"]));
        }

        [Fact]
        public void UnavailableRoomCodesGatheredFromEveryPropertyDataSet()
        {
            string one = PropertyDataSet("PROPUA1"), two = PropertyDataSet("PROPUA2");
            // This dataset is made with 2 instead of 1 as the second argument, and its booked room
            // UA-R4 is not reported.
            _service.CreateDataSet("PROPUA3", 2, 0, true);
            Room(one, "UA-R1", 100, true, 0);
            Room(one, "UA-R2", 100, true, 0);
            Room(two, "UA-R3", 100, true, -1);
            Room("PROPUA3", "UA-R4", 100, true, 0);
            // For 10–20 May 2031, UA-R2's D booking covers the period and UA-R1's C booking does
            // not count. UA-R3's P booking in the other dataset starts on the 20th and so overlaps
            // on the last day.
            Booking(one, 1, "UA-R2", "D", new DateTime(2031, 5, 1), new DateTime(2031, 5, 31));
            Booking(one, 2, "UA-R1", "C", new DateTime(2031, 5, 1), new DateTime(2031, 5, 31));
            Booking(two, 1, "UA-R3", "P", new DateTime(2031, 5, 20), new DateTime(2031, 6, 30));
            Booking("PROPUA3", 1, "UA-R4", "D", new DateTime(2031, 5, 1), new DateTime(2031, 5, 31));

            JToken answer = _service.Get("api/items/GetUnavailableItemsAllDS/20310510/20310520");

            // The answer is a flat array of codes across datasets. Only UA- codes are compared,
            // because other tests' datasets on the shared service can add codes of their own.
            Assert.Equal(new[] { "UA-R2", "UA-R3" }, answer.Select(c => (string)c).Where(c => c.StartsWith("UA-")));
        }

        [Fact]
        public void BookingsListedByPeriodRoomAndStatusAndGotWithTheCustomerBalance()
        {
            // This folder becomes the dataset's pastelPath, and CustCurrentBalance is read from
            // its Customers.json by customer code.
            string company = Path.Combine(_service.DataFolder, "pastel_PROPBK1");
            Directory.CreateDirectory(company);
            File.WriteAllText(Path.Combine(company, "Customers.json"),
                "[{\"Code\":\"CUST1\",\"Description\":\"Smith\",\"Balance\":150.5},{\"Code\":\"CUST2\",\"Balance\":-20}]");
            string ds = PropertyDataSet("PROPBK1", company);
            Booking(ds, 1, "B1", "D", new DateTime(2025, 3, 1), new DateTime(2025, 3, 31), "CUST1");
            Booking(ds, 2, "B2", "P", new DateTime(2025, 3, 5), new DateTime(2025, 3, 10), "CUST2");
            Booking(ds, 3, "B1", "D", new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), "CUST1", invoiced: true, invoiceNum: "INV9");
            Booking(ds, 4, "B2", "D", new DateTime(2025, 2, 20), new DateTime(2025, 3, 5), "CUST2");

            // The segments are from, to, room, status and whether to fill balances, with none
            // meaning no filter. The single lookup takes the booking number and the balance flag.
            JToken march = _service.Get("api/bookings/" + ds + "/20250301/20250331/none/none/false");
            JToken roomB1 = _service.Get("api/bookings/" + ds + "/none/none/B1/none/false");
            JToken confirmedB2 = _service.Get("api/bookings/" + ds + "/none/none/B2/D/false");
            JToken withBalances = _service.Get("api/bookings/" + ds + "/20250301/20250331/none/P/true");
            JToken one = _service.Get("api/bookings/" + ds + "/3/false");
            JToken oneWithBalance = _service.Get("api/bookings/" + ds + "/3/true");

            AssertOk(march);
            // Booking 4 arrives on 20 February and is left out even though it runs to 5 March, and
            // booking 3 is in April. The later booking comes first, as 3 does before 1 for room
            // B1.
            Assert.Equal(new[] { 2, 1 }, march["BookingList"].Select(b => (int)b["BookingNumber"]));
            Assert.Equal(new[] { 3, 1 }, roomB1["BookingList"].Select(b => (int)b["BookingNumber"]));
            Assert.Equal(new[] { 4 }, confirmedB2["BookingList"].Select(b => (int)b["BookingNumber"]));
            // Status P in March picks booking 2 for CUST2, whose balance in the file is -20.
            Assert.Equal(new[] { -20.0 }, withBalances["BookingList"].Select(b => (double)b["CustCurrentBalance"]));
            AssertOk(one);
            Assert.Equal("B1", (string)one["ItemCode"]);
            Assert.Equal(new DateTime(2025, 4, 1), (DateTime)one["ArrivalDate"]);
            Assert.True((bool)one["Invoiced"]);
            Assert.Equal("INV9", (string)one["InvoiceNum"]);
            // Without the balance flag the balance stays 0. With the flag, CUST1's 150.5 from the
            // file is filled in.
            Assert.Equal(0, (double)one["CustCurrentBalance"]);
            Assert.Equal(150.5, (double)oneWithBalance["CustCurrentBalance"]);
        }

        [Fact]
        public void DashboardCountsRoomsBookingsContractsAndRentForAPeriod()
        {
            string ds = PropertyDataSet("PROPDB1");
            Room(ds, "D1", 100, true, 0);
            Room(ds, "D2", 100, true, -1);
            Room(ds, "D3", 100, true, 0);
            Room(ds, "D4", 100, true, 0, billingOnly: true);
            Room(ds, "D5", 100, true, -2);
            Room(ds, "D6", 100, true, 1);
            Room(ds, "D7", 100, false, 0);
            Seed(ds, "INSERT INTO ItemDetailsProperty (Code, FloorSpace) VALUES ('D1', 30), ('D2', 20), ('D3', 50), ('D4', 99), ('D5', 10), ('D6', 5)");
            var march = new DateTime(2025, 3, 1);
            Booking(ds, 1, "D1", "D", march, march.AddDays(30), price: 1000, invoiced: true, invoiceNum: "INV1");
            Booking(ds, 2, "D3", "C", march, march.AddDays(30), price: 500);
            Booking(ds, 3, "D2", "P", march.AddDays(1), march.AddDays(19), price: 600);
            Booking(ds, 4, "D4", "D", march, march.AddDays(30), price: 900);
            Booking(ds, 5, "D3", "D", march.AddDays(-14), march.AddDays(14), price: 700);
            Seed(ds, "UPDATE Bookings SET TaxPerc = 15 WHERE BookingNumber = 1");
            // Contract 1 starts on 10 March, contract 2 ends on 20 March, and contract 3 ends on
            // 25 March with ContractType 1.
            Seed(ds, "INSERT INTO Contracts (Id, CustomerCode, DateStart, DateEnd, ContractType, Completed) VALUES " +
                "(1, 'CUST1', @p0, @p1, 0, 0), (2, 'CUST2', @p2, @p3, 0, 0), (3, 'CUST3', @p2, @p4, 1, 0)",
                march.AddDays(9), march.AddYears(1), march.AddYears(-1), march.AddDays(19), march.AddDays(24));
            Seed(ds, "INSERT INTO ContractItems (ContractID, ItemCode) VALUES (1, 'D1'), (2, 'D2'), (3, 'D3')");
            Seed(ds, "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");
            Seed(ds, "INSERT INTO RateReportGroups (ID, ZalvoviaID, Description) VALUES (1, 5, 'Utilities')");
            Seed(ds, "INSERT INTO Rates (Code, Description, AllowTax, ReportGroup) VALUES ('WATER', 'Water', 1, 5)");
            // Reservation 1 gets two type-0 costs and one type-1 cost, and the MISC rate code has
            // no Rates row.
            Seed(ds, "INSERT INTO ReservationAdditionalCosts (ReservationNum, [Type], RateCode, InclCharge) VALUES " +
                "(1, 0, 'WATER', 115), (1, 0, 'MISC', 57.5), (1, 1, 'WATER', 99)");

            JToken answer = _service.Get("api/dashboard/" + ds + "/20250301/20250331/");

            JToken portfolio = answer["PortfolioDashboardData"], size = answer["SizeDashboardData"], money = answer["FinancialDashboardData"];
            AssertOk(portfolio["UtilizationChartData"]);
            Assert.Equal(3, (int)portfolio["UtilizationChartData"]["TotalUnitCount"]);
            Assert.Equal(2, (int)portfolio["UtilizationChartData"]["OccupiedUnitCount"]);
            JToken statuses = portfolio["BookingStatusChartData"];
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { "ConfirmedCount", "CanceledCount", "ReservedCount", "UpdatedCount" }.Select(n => (int)statuses[n]));
            // One move-in and one move-out match contract 1 starting and contract 2 ending in
            // March. Contract 3, of type 1, adds neither.
            Assert.Equal(1, (int)portfolio["MovementChartData"]["MoveInCount"]);
            Assert.Equal(1, (int)portfolio["MovementChartData"]["MoveOutCount"]);
            JToken current = size["CurrentLeasesSizeChartData"];
            // TotalArea 100 is D1+D2+D3 (30+20+50) and CommunalArea 15 is D5 plus D6 (10+5).
            // RentedArea 50 equals D1 plus D2, the rooms of the two type-0 contracts.
            Assert.Equal(new[] { 50.0, 100.0, 15.0 }, new[] { "RentedArea", "TotalArea", "CommunalArea" }.Select(n => (double)current[n]));
            JToken expiring = size["ExpiringLeasesSizeChartData"]["Months"];
            Assert.Equal(6, expiring.Count());
            // The first of the six months holds contract 2's expiry, and 20 is D2's floor space.
            Assert.Equal(1, (int)expiring[0]["ExpireCount"]);
            Assert.Equal(20.0, (double)expiring[0]["ExpireArea"]);
            // A start in mid-month still counts the leases that end in that month.
            JToken midMonth = _service.Get("api/dashboard/" + ds + "/20250315/20250331/")["SizeDashboardData"]["ExpiringLeasesSizeChartData"]["Months"];
            Assert.Equal(1, (int)midMonth[0]["ExpireCount"]);
            // TotalRent 1000 is booking 1, the only invoiced booking. TotalAddCosts 172.5 is its
            // two type-0 costs, 115 + 57.5, without the type-1 cost of 99.
            Assert.Equal(1000.0, (double)money["RentRollChartData"]["TotalRent"]);
            Assert.Equal(172.5, (double)money["RentRollChartData"]["TotalAddCosts"]);
            JToken groups = money["RentRollCostChartData"]["ReportGroupData"]["ReportGroupTotals"];
            // WATER's ReportGroup 5 matches the Utilities row through ZalvoviaID, while MISC has
            // no rate and falls under Unspecified. The 115 including 15% tax splits into 100 plus
            // 15, and MISC's 57.5 carries no tax.
            Assert.Equal(new[] { "Utilities", "Unspecified" }, groups.Select(g => (string)g["ReportGroup"]["Description"]));
            Assert.Equal(new[] { 100.0, 57.5 }, groups.Select(g => (double)g["TotalExcl"]));
            Assert.Equal(new[] { 15.0, 0 }, groups.Select(g => (double)g["TotalTax"]));
            JToken units = money["UnitRepresentationChartData"];
            Assert.Equal(new[] { 3, 1, 1, 2 }, new[] { "RentableUnitCount", "SharedAccomUnitCount", "SharedServiceUnitCount", "OccupiedUnitCount" }.Select(n => (int)units[n]));
            // 800 equals the mean of booking 1 (1000) and booking 3 (600), the bookings on D1 and
            // D2.
            Assert.Equal(800.0, (double)units["AverageRent"]);
        }

        /// <summary>
        /// Each entry is an HTTP method and a route, with {0} standing for the dataset code.
        /// </summary>
        private static readonly string[] PropertyRoutes =
        {
            "GET api/branches/{0}/0", "GET api/rates/{0}", "GET api/rates/{0}/RENT", "GET api/maintenancetypes/{0}",
            "GET api/maintenancetypes/{0}/1", "POST api/maintenancetypes/{0}", "PUT api/maintenancetypes/{0}",
            "DELETE api/maintenancetypes/{0}/1", "GET api/maintenanceitems/{0}", "GET api/maintenanceitems/{0}/1",
            "POST api/maintenanceitems/{0}", "PUT api/maintenanceitems/{0}", "DELETE api/maintenanceitems/{0}/1",
            "GET api/maintenancelocations/{0}/1", "GET api/maintenancelocations/{0}/1/1", "POST api/maintenancelocations/{0}/1",
            "PUT api/maintenancelocations/{0}/1", "DELETE api/maintenancelocations/{0}/1/1", "GET api/items/{0}/true/0/false",
            "GET api/items/{0}/R1", "GET api/items/GetAvailableItems/{0}/20250301/20250331/-1/1/-1/none",
            "GET api/bookings/{0}/none/none/none/none/false", "GET api/bookings/{0}/1/false", "GET api/dashboard/{0}/20250301/20250331/"
        };

        [Fact]
        public void PropertyRoutesRefuseAMissingDataSetOrOneNotUsingTheSoftware()
        {
            _service.CreateDataSet("PROPNZ1", 1, 0, false);

            foreach (string route in PropertyRoutes)
            {
                string[] parts = route.Split(' ');
                var method = new HttpMethod(parts[0]);
                // Only POST and PUT send a body. The expected errors are the dataset ones whatever
                // the body holds.
                object body = method == HttpMethod.Get || method == HttpMethod.Delete ? null : new { ID = 1, Description = "X", LocationType = 1 };
                // The non-software dataset is addressed in lower case, and a code that was never
                // created must give the other error.
                foreach (var (code, error) in new[] { ("propnz1", "Dataset does not use Zalvovia Software."), ("PROPNONE", "Dataset does not exist.") })
                {
                    JToken answer = _service.Call(method, string.Format(parts[1], code), body);
                    // Saves and deletes return the status fields at the top level, and other calls
                    // return them inside Response.
                    JToken response = answer["Response"] ?? answer;
                    Assert.False((bool)response["RequestSuccessful"], route);
                    Assert.Equal(error, (string)response["ResponseError"]);
                }
            }
        }

        [Fact]
        public void PropertyLookupsAnswerNotFoundAndMaintenanceSavesRefuseBadRecords()
        {
            string ds = PropertyDataSet("PROPNF1");
            // Rate answers carry the company tax setting from Parameter, so a Parameter row is
            // seeded here too.
            Seed(ds, "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (0, 0)");

            // Each lookup asks for a code or ID that was never seeded and must answer "No rows
            // returned."
            foreach (string path in new[] { "api/rates/{0}/NONE", "api/maintenancetypes/{0}/9", "api/maintenanceitems/{0}/9",
                "api/maintenancelocations/{0}/1/9", "api/items/{0}/NONE", "api/bookings/{0}/9/false" })
            {
                JToken answer = _service.Get(string.Format(path, ds));
                Assert.False((bool)answer["Response"]["RequestSuccessful"], path);
                Assert.Equal("No rows returned.", (string)answer["Response"]["ResponseError"]);
            }

            // A POST with a nonzero ID, a PUT with ID 0, a blank description, location type 3 and
            // a delete of ID 0 are each refused with their own message.
            Assert.Equal("Maintenance type is not new.", (string)_service.Call(HttpMethod.Post, "api/maintenancetypes/" + ds, new { ID = 4, Description = "Leak" })["ResponseError"]);
            Assert.Equal("Maintenance item does not exist.", (string)_service.Call(HttpMethod.Put, "api/maintenanceitems/" + ds, new { ID = 0, Description = "Tap" })["ResponseError"]);
            Assert.Equal("Maintenance item does not have a valid description.", (string)_service.Call(HttpMethod.Post, "api/maintenanceitems/" + ds, new { ID = 0, Description = "  " })["ResponseError"]);
            Assert.Equal("Maintenance location has an invalid location type value.", (string)_service.Call(HttpMethod.Post, "api/maintenancelocations/" + ds + "/3", new { ID = 0, Description = "Roof", LocationType = 3 })["ResponseError"]);
            Assert.Equal("Maintenance type does not exist.", (string)_service.Call(HttpMethod.Delete, "api/maintenancetypes/" + ds + "/0")["ResponseError"]);
        }
    }
}
