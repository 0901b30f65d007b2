/*
 * Integration tests that drive the service's HTTP API for property work and check both the JSON
 * answers and the rows and files left behind. The areas covered are online applications that
 * create contracts, customers and monthly bookings; work orders and temporary work orders;
 * listing, recording, updating and deleting damages; snag-list layouts and inspections; damage
 * photos; and refusal for a dataset created with usesZalvovia false. Each test seeds its own
 * dataset under a distinct code through the shared ServiceFixture, using CreateDataSet, Sql and
 * Customers.json written into the company folder. It then calls endpoints with Call, Get or Send
 * and reads results back through Rows. The seeding helpers Room, DamagedRoom and SnagListRoom only
 * insert rows, so they must follow PropertyDataSet for the same code.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// The Property jobs on contracts from the online application, work orders, snag lists and damages.
    /// </summary>
    [Collection("service")]
    public class PropertyWorkTests
    {
        /// <summary>
        /// Shared fixture of the "service" collection, which xUnit hands to every class in that
        /// collection. The data folder and databases therefore outlive a single test, and each test
        /// keeps apart by using its own dataset code.
        /// </summary>
        private readonly ServiceFixture _service;

        public PropertyWorkTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>A Property dataset on Pastel with its own company folder.</summary>
        private string PropertyDataSet(string code, bool usesZalvovia = true)
        {
            // The company folder is named from the dataset code under the fixture's data folder.
            // The tests read the service's Customers.json from here and seed it here.
            string pastelPath = Path.Combine(_service.DataFolder, "pastel_" + code);
            // Directory.CreateDirectory does nothing when the folder already exists, so calling
            // this helper twice for the same code does not fail here.
            Directory.CreateDirectory(pastelPath);
            // The folder is handed to CreateDataSet so the dataset's customer files live in it.
            // The Relations dataset in the prospect test passes 2 as the second argument instead
            // of 1.
            _service.CreateDataSet(code, 1, 0, usesZalvovia, pastelPath);
            return pastelPath;
        }

        /// <summary>The rows of a query in the dataset's database, each as its values joined by "|".</summary>
        private string[] Rows(string code, string sql, params object[] values)
        {
            // Uses the same "DS_" + code database name as the _service.Sql calls. The using
            // declarations close the connection, command and reader when the method returns.
            using var connection = new SqlConnection(_service.ConnectionString("DS_" + code));
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            // Values bind to @p0, @p1 and so on in argument order, the same naming _service.Sql
            // uses. A query must therefore refer to its values by those names.
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            using var reader = command.ExecuteReader();
            var rows = new System.Collections.Generic.List<string>();
            // Each field is rendered so assertions can compare plain strings. A DateTime keeps
            // only its date as yyyy-MM-dd. A decimal keeps up to four places and drops trailing
            // zeros, so 480.0000 gives "480" and 99.50 gives "99.5". Anything else goes through
            // invariant Convert.ToString: a bit gives "True" or "False", and a database null gives
            // an empty string, which shows as a trailing "|" in some expectations.
            while (reader.Read())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i =>
                    reader.GetValue(i) is DateTime d ? d.ToString("yyyy-MM-dd") : reader.GetValue(i) is decimal m ? m.ToString("0.####", CultureInfo.InvariantCulture) : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
            // An empty array means no row matched, which Assert.Empty relies on.
            return rows.ToArray();
        }

        /// <summary>
        /// Adds a room item whose description is "Room " plus its code, with ShowOnGrid 1 and
        /// CommunalType 0.
        /// </summary>
        private void Room(string code, string room)
        {
            _service.Sql("DS_" + code, "INSERT INTO Item (Code, Description, ShowOnGrid, CommunalType) VALUES (@p0, @p1, 1, 0)", room, "Room " + room);
        }

        /// <summary>
        /// An application with no existing-customer or prospect code makes a new customer from the
        /// parent fields, then a contract, its room item, a deposit and the bookings.
        /// </summary>
        [Fact]
        public void OnlineApplicationMakesContractForNewCustomer()
        {
            string pastelPath = PropertyDataSet("PROP2OA");
            Room("PROP2OA", "R101");
            // With tax allowed at 15 percent, the new contract is expected to carry TaxPerc 15.
            _service.Sql("DS_PROP2OA", "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");

            // Contract dates are sent as yyyyMMdd strings. The monthly rent and deposit become the
            // contract item amount and the deposit row.
            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OA", new
            {
                ParentName = "Jane", ParentSurname = "O'Neil", ParentCellNo = "0821234567", ParentEmailAddress = "jane@x.com",
                ParentAddress = "1 Main Rd", StudentNumber = "S123", RoomCode = "R101",
                ContractStartDate = "20240115", ContractEndDate = "20240310", StaffCode = "ST1", MonthlyRentAmt = 4500, DepositAmt = 9000
            });

            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // The answer carries the new customer's code. The first contract in a fresh dataset
            // gets ID 1.
            Assert.Equal("ONE001", (string)answer["NewRecordCode"]);
            int contractID = (int)answer["NewRecordID"];
            Assert.Equal(1, contractID);

            // The new customer is written to Customers.json in the company folder, described as
            // surname, comma, first name.
            JArray customers = JArray.Parse(File.ReadAllText(Path.Combine(pastelPath, "Customers.json")));
            Assert.Equal("O'Neil, Jane", (string)customers.Single()["Description"]);

            // The contract row is found by its ID together with the tax percentage taken from the
            // Parameter row.
            Assert.Equal("ONE001", _service.Sql("DS_PROP2OA", "SELECT CustomerCode FROM Contracts WHERE Id = @p0 AND TaxPerc = 15", contractID));
            Assert.Equal(4500m, _service.Sql("DS_PROP2OA", "SELECT InitialAmount FROM ContractItems WHERE ContractID = @p0 AND ItemCode = 'R101'", contractID));
            Assert.Equal(9000m, _service.Sql("DS_PROP2OA", "SELECT Amount FROM ContractDeposits WHERE ContractID = @p0", contractID));
            // One booking a month: 15-31 Jan, 1-29 Feb, 1-10 Mar.
            Assert.Equal(new[] { "2024-01-15|2024-01-31", "2024-02-01|2024-02-29", "2024-03-01|2024-03-10" }, Rows("PROP2OA",
                "SELECT ArrivalDate, DepartureDate FROM Bookings WHERE ContractID = @p0 AND ClientCode = 'ONE001' AND ItemPrice = 4500 " +
                "ORDER BY BookingNumber", contractID));

            // Its bookings now hold the room.
            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OA", new { ExistingCustomerCode = "ONE001", RoomCode = "R101", ContractStartDate = "20240301", ContractEndDate = "20240430" });
            // The second application asks for the month the first contract's last booking covers,
            // so it fails on availability. The same message appears for a seeded booking in
            // OnlineApplicationRefusals.
            Assert.Equal("Room 'R101' is no longer available.", (string)answer["ResponseError"]);
        }

        /// <summary>
        /// Covers two sources of customer: an existing code found in Customers.json, and a prospect
        /// of another dataset that is converted into a customer.
        /// </summary>
        [Fact]
        public void OnlineApplicationMakesContractForExistingCustomerOrConvertedProspect()
        {
            string pastelPath = PropertyDataSet("PROP2OB");
            Room("PROP2OB", "R201");
            Room("PROP2OB", "R202");
            // Seeding Customers.json is what lets ExistingCustomerCode resolve. The booking's
            // ClientDescription is taken from this entry's Description.
            File.WriteAllText(Path.Combine(pastelPath, "Customers.json"), "[{\"Code\":\"SMI001\",\"Description\":\"Smith, J\"}]");

            // A contract that fits inside one month gives a single booking spanning it.
            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OB", new
            {
                ExistingCustomerCode = "SMI001", RoomCode = "R201", ContractStartDate = "20240301", ContractEndDate = "20240331", MonthlyRentAmt = 3000
            });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // For an existing customer the answer returns that customer's own code rather than a
            // new one.
            Assert.Equal("SMI001", (string)answer["NewRecordCode"]);
            Assert.Equal(new[] { "2024-03-01|2024-03-31|Smith, J" }, Rows("PROP2OB",
                "SELECT ArrivalDate, DepartureDate, ClientDescription FROM Bookings WHERE ContractID = @p0 AND ItemCode = 'R201'", (int)answer["NewRecordID"]));

            // A prospect of a Relations dataset becomes a customer of its Pastel company; its contact and correspondence
            // move to the customer: each file is copied under the new record and the original backed up, an e-mail's
            // attachment too, and a flagged note points at the new record of the one it flagged.
            string relationsPastel = Path.Combine(_service.DataFolder, "pastel_PROP2RL");
            // The prospect's dataset gets its own company folder, and the converted customer is
            // expected there rather than in the contract's dataset.
            Directory.CreateDirectory(relationsPastel);
            _service.CreateDataSet("PROP2RL", 2, 0, true, relationsPastel);
            // Prospect correspondence files are named "PROSP", then the correspondence number,
            // then the prospect code. Attachments keep the same prefix in front of their own name.
            string mail = Path.Combine(_service.DataFolder, "corr_PROP2RL", "Mail");
            Directory.CreateDirectory(Path.Combine(mail, "Attachments"));
            File.WriteAllText(Path.Combine(mail, "PROSP1PRO1.txt"), "first call");
            // The e-mail's file names quote.pdf, and its attachment is expected to follow the
            // e-mail to its new number as 3quote.pdf.
            File.WriteAllText(Path.Combine(mail, "PROSP2PRO1.txt"), "ann@x.com**\np1@x.com**\n**\nQuote**\nquote.pdf**\nPlease find the quote.");
            File.WriteAllText(Path.Combine(mail, "Attachments", "PROSP2quote.pdf"), "pdf");
            string ds = "DS_PROP2RL";
            // User 7 is the one the conversion records as FirstContactUserId and as UserID in
            // ProspConversionLogs.
            _service.Sql(ds, "INSERT INTO Users (Id, Username, Name) VALUES (7, 'Zalvovia', 'System')");
            _service.Sql(ds, "INSERT INTO ProspectMaster (Number, Description, Address1, CellPhone, Email) VALUES ('PRO1', 'Prospect One', '9 Hill St', '0831112222', 'p1@x.com')");
            // The flagged-user list "b, a" is expected back sorted and without spaces as "a,b".
            _service.Sql(ds, "INSERT INTO ProspectDetails (ProspCode, IdNumber, Website, FlagedUser) VALUES ('PRO1', '8001015009087', 'p1.example', 'b, a')");
            _service.Sql(ds, "INSERT INTO AdditionalEmailProspects (Email, Person, ProspCode, [Default]) VALUES ('mom@x.com', 'Mom', 'PRO1', 1)");
            // This unrelated correspondence takes number 1, so the converted items are numbered 2,
            // 3 and 4.
            _service.Sql(ds, "INSERT INTO Correspondence ([Type], [Subject], CustomerId) VALUES ('Note', 'Another customer', 'OTHER')");
            // The parameters are @p0 type, @p1 subject, @p2 file name, @p3 flagged user and @p4
            // flagged item.
            const string corr = "INSERT INTO ProspectCorrespondence ([Date], [Time], [Type], [Subject], ProspCode, Employee, [FileName], FlagedUser, FlaggedItemId) " +
                "VALUES ('2024-02-01', '2024-02-01 10:00:00.000', @p0, @p1, 'PRO1', 'Ann', @p2, @p3, @p4)";
            // The three prospect items get IDs 1 to 3 in insert order. This matters for the
            // flagged note at 128, which points at item 2, the e-mail.
            _service.Sql(ds, corr, "Note", "First call", "PROSP1PRO1.txt", null, null);
            _service.Sql(ds, corr, "Email", "Quote", "PROSP2PRO1.txt", null, null);
            // The flagged note has no file. After conversion it is expected to point at 3, the
            // e-mail's new number, and to have "Prospect" in its subject changed to "Customer".
            _service.Sql(ds, corr, "Flagged Note", "Flagged Prospect Note: send quote", "", "Ann", "2");

            // The dataset code is given in lower case and still finds PROP2RL, so the lookup
            // ignores case.
            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OB", new
            {
                ProspectCode = "PRO1", ProspectDSCode = "prop2rl", RoomCode = "R202", ContractStartDate = "20240301", ContractEndDate = "20240331"
            });

            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // A converted prospect keeps its prospect code as the customer code.
            Assert.Equal("PRO1", (string)answer["NewRecordCode"]);
            Assert.Equal("PRO1", _service.Sql("DS_PROP2OB", "SELECT CustomerCode FROM Contracts WHERE Id = @p0", (int)answer["NewRecordID"]));
            Assert.Equal("Prospect One", (string)JArray.Parse(File.ReadAllText(Path.Combine(relationsPastel, "Customers.json"))).Single()["Description"]);
            Assert.Equal(new[] { "8001015009087|p1.example|a,b|7" }, Rows("PROP2RL", "SELECT IdNumber, Website, FlagedUser, FirstContactUserId FROM CustomerDetails WHERE CustCode = 'PRO1'"));
            Assert.Equal(new[] { "mom@x.com|Mom|True" }, Rows("PROP2RL", "SELECT Email, Person, [Default] FROM AdditionalEmail WHERE Cust = 1 AND LinkCode = 'PRO1'"));
            // New numbers follow the existing correspondence, and file names become the new number
            // plus the customer code. The flagged note is still given a file name although it had
            // no file.
            Assert.Equal(new[] { "2|Note|First call|2PRO1.txt|", "3|Email|Quote|3PRO1.txt|", "4|Flagged Note|Flagged Customer Note: send quote|4PRO1.txt|3" },
                Rows("PROP2RL", "SELECT Number, [Type], [Subject], [FileName], FlaggedItemId FROM Correspondence WHERE CustomerId = 'PRO1' ORDER BY Number"));
            Assert.Equal("first call", File.ReadAllText(Path.Combine(mail, "2PRO1.txt")));
            Assert.Equal("pdf", File.ReadAllText(Path.Combine(mail, "Attachments", "3quote.pdf")));
            // Originals go into one subfolder of ProspectBackup. Its name is not asserted, so the
            // test takes the single folder found.
            string backup = Directory.GetDirectories(Path.Combine(mail, "ProspectBackup")).Single();
            Assert.Equal(new[] { "PROSP1PRO1.txt", "PROSP2PRO1.txt", "PROSP2quote.pdf" }, Directory.GetFiles(backup).Select(Path.GetFileName).OrderBy(f => f));
            // Only the renamed files remain in the mail folder, so the prospect-named originals
            // were moved out rather than copied.
            Assert.Equal(new[] { "2PRO1.txt", "3PRO1.txt" }, Directory.GetFiles(mail).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new[] { "PRO1|PRO1|7" }, Rows("PROP2RL", "SELECT SourceProspCode, DestPersonCode, UserID FROM ProspConversionLogs"));
            // One log row per prospect item, mapping its old ID to the new number. The flagged
            // note has no file, so both of its file flags are False.
            Assert.Equal(new[] { "1|2|True|True", "2|3|True|True", "3|4|False|False" },
                Rows("PROP2RL", "SELECT SourceProspCorrID, DestCorrID, FileBackupSuccess, FileTransferSuccess FROM ProspConversionCorrLogs ORDER BY SourceProspCorrID"));
            // After conversion the prospect and its correspondence are removed from the prospect
            // tables.
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2RL", "SELECT COUNT(*) FROM ProspectMaster")));
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2RL", "SELECT COUNT(*) FROM ProspectCorrespondence")));
        }

        [Fact]
        public void OnlineApplicationRefusals()
        {
            // A second dataset without the flag gives the "does not use" refusal at 179.
            PropertyDataSet("PROP2OC");
            PropertyDataSet("PROP2OD", usesZalvovia: false);
            Room("PROP2OC", "R301");
            // Booked 10-20 March; a cancelled booking does not hold the room.
            _service.Sql("DS_PROP2OC", "INSERT INTO Bookings (BookingNumber, ItemCode, Status, ArrivalDate, DepartureDate) VALUES (1, 'R301', '', '2024-03-10', '2024-03-20')");
            // Booking 2 has status 'C', so it is the cancelled booking, covering April.
            _service.Sql("DS_PROP2OC", "INSERT INTO Bookings (BookingNumber, ItemCode, Status, ArrivalDate, DepartureDate) VALUES (2, 'R301', 'C', '2024-04-10', '2024-04-20')");
            // Builds an application for R301 with a customer code that no Customers.json holds, so
            // a request that passes the room check fails on the customer.
            object Application(string start, string end, string customer = "NOBODY") =>
                new { ExistingCustomerCode = customer, RoomCode = "R301", ContractStartDate = start, ContractEndDate = end };

            // The range ends on the day booking 1 starts, and that single shared day is enough to
            // count as taken. The customer is also unknown, yet the room error comes back, so the
            // room is checked first.
            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", Application("20240301", "20240310"));
            Assert.False((bool)answer["RequestSuccessful"]);
            Assert.Equal("Room 'R301' is no longer available.", (string)answer["ResponseError"]);

            // April overlaps only the cancelled booking, so the room is free and the unknown
            // customer is reported.
            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", Application("20240401", "20240430"));
            Assert.Equal("Customer with code 'NOBODY' not found.", (string)answer["ResponseError"]);

            // An unknown prospect dataset is refused before any customer or contract is made.
            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", new { ProspectCode = "PRO9", ProspectDSCode = "NOSUCHDS", RoomCode = "R301",
                ContractStartDate = "20240401", ContractEndDate = "20240430" });
            Assert.Equal("Prospect Relations Dataset not found.", (string)answer["ResponseError"]);
            // None of the refused applications left a contract behind.
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2OC", "SELECT COUNT(*) FROM Contracts")));

            // The dataset code comes from the route, so an unknown code is refused before the body
            // is looked at.
            Assert.Equal("Dataset does not use Zalvovia Software.", (string)_service.Call(HttpMethod.Post, "api/oapp/PROP2OD", Application("20240401", "20240430"))["ResponseError"]);
            Assert.Equal("Dataset does not exist.", (string)_service.Call(HttpMethod.Post, "api/oapp/NOSUCHDS", Application("20240401", "20240430"))["ResponseError"]);
        }

        /// <summary>A room with a booking (number 1, client C1), a door part, a broken type and damage 1 on the booking.</summary>
        private void DamagedRoom(string code, string room)
        {
            // In a fresh dataset the part, the damage type and the damage itself each get ID or
            // number 1, which the fixed values in the damage insert and later queries on Number 1
            // depend on.
            string ds = "DS_" + code;
            Room(code, room);
            _service.Sql(ds, "INSERT INTO Bookings (BookingNumber, ItemCode, ClientCode, ClientDescription, Status) VALUES (1, @p0, 'C1', 'Client One', '')", room);
            _service.Sql(ds, "INSERT INTO Parts (Description) VALUES ('Door')");
            _service.Sql(ds, "INSERT INTO TypeDamage (Description) VALUES ('Broken')");
            // Rate DMG, reservation 1 and importance 2 reappear on the temporary work-order line
            // and in GetDamageByNumber.
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, [Date], Rate, ReservationNum, BillStatus, Description, Importance) " +
                "VALUES (1, 1, 1, '2024-04-01', 'DMG', 1, 0, 'Door hinge', 2)");
        }

        /// <summary>
        /// The route's last segment chooses a permanent (false) or temporary (true) work order when
        /// posting. A PUT carries the order's number instead.
        /// </summary>
        [Fact]
        public void WorkOrdersCreateGetUpdateAndTemporary()
        {
            PropertyDataSet("PROP2WO");
            DamagedRoom("PROP2WO", "R1");

            JToken answer = _service.Call(HttpMethod.Post, "api/workorders/PROP2WO/R1/false", new
            {
                SupplierID = "SUP01", ItemID = "IGNORED", DueDate = "2024-05-01T00:00:00", Remarks = "Fix the door",
                WorkOrderLines = new[] { new { DamageID = 1, DamageNumber = 1, Cost = 250.0, LineDamageDescription = "Door hinge loose" } }
            });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // With lines the answer is the last line's save, which carries no number.
            int number = Convert.ToInt32(_service.Sql("DS_PROP2WO", "SELECT Number FROM WorkOrderHeader WHERE SupplierID = 'SUP01' AND ItemID = 'R1'"));
            // Saving a line marks its damage repaired and replaces the damage's description with
            // the line's description.
            Assert.Equal(new[] { "True|Door hinge loose" }, Rows("PROP2WO", "SELECT Repaired, Description FROM Damages WHERE Number = 1"));

            JToken workOrder = _service.Get("api/workorders/PROP2WO/" + number + "/true");
            Assert.True((bool)workOrder["Response"]["RequestSuccessful"], workOrder.ToString());
            // A new order has no invoice number and its source is "Maintenance".
            Assert.Equal("SUP01|R1||Maintenance|Fix the door", string.Join("|", new[] { "SupplierID", "ItemID", "InvNum", "Source", "Remarks" }.Select(f => (string)workOrder[f])));
            // The total is the sum of the line costs, here the single 250.
            Assert.Equal(250.0, (double)workOrder["Total"]);
            JToken line = workOrder["WorkOrderLines"].Single();
            Assert.Equal("1|Door|Broken|Door hinge loose", $"{line["DamageNumber"]}|{line["LinePartDescription"]}|{line["LineTypeDescription"]}|{line["LineDamageDescription"]}");

            // Updating with no lines drops the line and the damage is no longer repaired.
            answer = _service.Call(HttpMethod.Put, "api/workorders/PROP2WO/R1/" + number, new { WONumber = number, SupplierID = "SUP02", ItemID = "R1", Remarks = "Supplier changed" });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal(new[] { "SUP02|Supplier changed" }, Rows("PROP2WO", "SELECT SupplierID, Remarks FROM WorkOrderHeader WHERE Number = @p0", number));
            Assert.Empty(Rows("PROP2WO", "SELECT * FROM WorkOrderLines"));
            Assert.Equal(false, _service.Sql("DS_PROP2WO", "SELECT Repaired FROM Damages WHERE Number = 1"));

            // A temporary work order keeps the number it was made from and takes the line's damage details.
            answer = _service.Call(HttpMethod.Post, "api/workorders/PROP2WO/R1/true", new
            {
                WONumber = number, SupplierID = "SUP03", WorkOrderLines = new[] { new { DamageID = 1, DamageNumber = 1, Cost = 99.5 } }
            });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // A temporary order takes the room from the route and stores the posted WONumber as
            // OriginalWONumber.
            Assert.Equal(new[] { $"SUP03|R1|{number}" }, Rows("PROP2WO", "SELECT SupplierID, ItemID, OriginalWONumber FROM TempWorkOrderHeader"));
            // Reservation, rate and importance come from damage 1, not from the posted line, which
            // gave only the number and a cost of 99.5.
            Assert.Equal(new[] { "1|1|DMG|99.5|2" }, Rows("PROP2WO", "SELECT DamageNumber, ReservationNum, Rate, Cost, Importance FROM TempWorkOrderLines"));

            // A processed work order (PNNum set) is refused.
            _service.Sql("DS_PROP2WO", "UPDATE WorkOrderHeader SET PNNum = 'PN7' WHERE Number = @p0", number);
            answer = _service.Call(HttpMethod.Put, "api/workorders/PROP2WO/R1/" + number, new { WONumber = number, SupplierID = "SUP04", ItemID = "R1" });
            Assert.Equal($"Work Order {number} has been updated and cannot be edited.", (string)answer["ResponseError"]);
            // The refused update changed nothing, so the supplier is still the one set by the
            // earlier update.
            Assert.Equal("SUP02", _service.Sql("DS_PROP2WO", "SELECT SupplierID FROM WorkOrderHeader WHERE Number = @p0", number));
        }

        [Fact]
        public void DamagesListGetAndRecordOnly()
        {
            PropertyDataSet("PROP2DL");
            DamagedRoom("PROP2DL", "R1");
            Room("PROP2DL", "R2");
            string ds = "DS_PROP2DL";
            // Location 1 is linked to damage 1 below and comes back as LocationOneDesc.
            _service.Sql(ds, "INSERT INTO MaintenanceLocations (Location) VALUES ('Kitchen')");
            // The GUID set here is what GetDamageByNumber returns as DamageGUID.
            _service.Sql(ds, "UPDATE Damages SET LocationOneId = 1, DamageGUID = 'g-1' WHERE Number = 1");
            // Damage 2 on R1, repaired under work order 1 (not yet invoiced); damage 3 is vacant in R2.
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, Repaired, ReservationNum, BillStatus, Description) VALUES (2, 1, 1, 1, 1, 0, 'Scratched door')");
            _service.Sql(ds, "INSERT INTO WorkOrderHeader (SupplierID, ItemID, InvNum, PNNum) VALUES ('SUP01', 'R1', 'None', '')");
            _service.Sql(ds, "INSERT INTO WorkOrderLines (WorkOrderCode, DamageID, Cost) VALUES (1, 2, 100)");
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, EntryVacant, Description) VALUES (1, 1, 1, 1, 'Vacant wall')");
            // Damages 4 and 5 on R1 are repaired under invoiced work orders: 4 processed (PNNum set), 5 billed to the tenant.
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, Repaired, ReservationNum, BillStatus, Description) VALUES (3, 1, 1, 1, 1, 0, 'Bent rail')");
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, Repaired, ReservationNum, BillStatus, Description) VALUES (4, 1, 1, 1, 1, 1, 'Torn blind')");
            _service.Sql(ds, "INSERT INTO WorkOrderHeader (SupplierID, ItemID, InvNum, PNNum) VALUES ('SUP01', 'R1', 'INV2', 'PN2')");
            _service.Sql(ds, "INSERT INTO WorkOrderLines (WorkOrderCode, DamageID, Cost) VALUES (2, 3, 100)");
            _service.Sql(ds, "INSERT INTO WorkOrderHeader (SupplierID, ItemID, InvNum, PNNum) VALUES ('SUP01', 'R1', 'INV3', '')");
            _service.Sql(ds, "INSERT INTO WorkOrderLines (WorkOrderCode, DamageID, Cost) VALUES (3, 4, 100)");
            _service.Sql(ds, "INSERT INTO DamagesVacant (DamageNumber, ItemCode) VALUES (3, 'R2')");
            // Renders a list as "damage number:work-order number" pairs joined by commas, in the
            // order the service returns them.
            string Listed(string filter, string item) =>
                string.Join(",", _service.Get($"api/damages/PROP2DL/{filter}/{item}")["DamageList"].Select(d => $"{d["DamageNumber"]}:{d["WOHNumber"]}"));

            // Filter "0" lists every damage of the room, highest damage number first, with 0 where
            // no work order exists. Damage 3 is missing because it belongs to R2 only through
            // DamagesVacant.
            Assert.Equal("5:3,4:2,2:1,1:0", Listed("0", "R1"));
            // Each named filter picks out one state. Available gives the unrepaired damage 1,
            // Reserved gives damage 2 under uninvoiced order 1, NonBillable gives damage 5 and
            // Billed gives damage 4. Billable and Unbilled match nothing in this data.
            Assert.Equal("1:0", Listed("Available", "R1"));
            Assert.Equal("2:1", Listed("Reserved", "R1"));
            Assert.Equal("", Listed("Billable", "R1"));
            Assert.Equal("5:3", Listed("NonBillable", "R1"));
            Assert.Equal("4:2", Listed("Billed", "R1"));
            Assert.Equal("", Listed("Unbilled", "R1"));
            // Filter "None" on R2 lists the vacant damage through its DamagesVacant row, with no
            // work order.
            Assert.Equal("3:0", Listed("None", "R2"));

            // Client code and description come from booking 1 through the damage's ReservationNum.
            // The part, type and location descriptions come from their own tables.
            JToken damage = _service.Get("api/damages/GetDamageByNumber/PROP2DL/R1/1/");
            Assert.Equal("1|C1|Client One|R1|Door|Broken|Kitchen|Door hinge|g-1", string.Join("|", new[] { "DamageNumber", "BookingClientCode",
                "BookingClientDesc", "BookingItemCode", "MaintenanceItemDesc", "MaintenanceTypeDesc", "LocationOneDesc", "Description", "DamageGUID" }.Select(f => (string)damage[f])));

            // The record-only route needs no room and returns damage 3, which has no booking.
            damage = _service.Get("api/damages/GetDamageRecordOnly/PROP2DL/3/");
            Assert.Equal("3|1|Door|Broken|Vacant wall|True", string.Join("|", new[] { "DamageNumber", "DamageID", "MaintenanceItemDesc",
                "MaintenanceTypeDesc", "Description", "EntryVacant" }.Select(f => (string)damage[f])));
        }

        [Fact]
        public void DamagesRecordUpdateDeleteWithWorkOrderOrBilling()
        {
            PropertyDataSet("PROP2DR");
            DamagedRoom("PROP2DR", "R1");
            string ds = "DS_PROP2DR";
            // Tax is allowed, and the billing row at 323 is expected to carry the rate's TaxCode
            // 1.
            _service.Sql(ds, "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");
            _service.Sql(ds, "INSERT INTO Rates (Code, Description, Rate, TaxCode) VALUES ('DMG', 'Damages', 0, 1)");
            // Builds a damage body with fixed defaults. Merge overwrites a default when extra has
            // the same key, and a null extra leaves the body as it is.
            JObject Damage(string description, JObject extra = null)
            {
                var damage = JObject.FromObject(new
                {
                    MaintenanceItemID = 1, MaintenanceTypeID = 1, RateCode = "DMG", ReservationNum = 1, Description = description,
                    RecordedDate = "2024-04-02T00:00:00", RecordedTime = "2024-04-02T09:30:00"
                });
                damage.Merge(extra ?? new JObject());
                return damage;
            }

            // Recorded only.
            JToken answer = _service.Call(HttpMethod.Post, "api/damages/PROP2DR/R1", Damage("Cracked tile"));
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            int recorded = (int)answer["NewDamageNumber"];
            // New damages get the next DamageID after damage 1's, so this one is 2 and the next is
            // 3. It starts not repaired.
            Assert.Equal(new[] { "2|Cracked tile|False" }, Rows("PROP2DR", "SELECT DamageID, Description, Repaired FROM Damages WHERE Number = @p0", recorded));

            // Recorded with a works order to a supplier: the damage is repaired under a new work order.
            answer = _service.Call(HttpMethod.Post, "api/damages/PROP2DR/R1", Damage("Broken window", new JObject
            {
                ["CreateWorksOrder"] = true, ["WorksOrderSupplierCode"] = "SUP01", ["WorksOrderDueDate"] = "2024-04-10T00:00:00", ["BillAmount"] = 480.0
            }));
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            int withWorkOrder = (int)answer["NewDamageNumber"];
            // Creating a works order marks the new damage repaired.
            Assert.Equal(true, _service.Sql(ds, "SELECT Repaired FROM Damages WHERE Number = @p0", withWorkOrder));
            // The work-order line costs the posted BillAmount, and its due date is the posted
            // WorksOrderDueDate.
            Assert.Equal(new[] { "SUP01|R1|2024-04-10|3|480" }, Rows("PROP2DR",
                "SELECT H.SupplierID, H.ItemID, H.DueDate, L.DamageID, L.Cost FROM WorkOrderHeader H INNER JOIN WorkOrderLines L ON L.WorkOrderCode = H.Number"));

            // Recorded as billable: the amount is charged on the booking under the damage's rate.
            answer = _service.Call(HttpMethod.Post, "api/damages/PROP2DR/R1", Damage("Stained carpet", new JObject { ["BillStatus"] = 1, ["BillAmount"] = 300.0 }));
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // BillStatus 1 charges the booking one unit of the damage's rate, with BillAmount as
            // the inclusive charge and the tax code taken from the Rates row.
            Assert.Equal(new[] { "1|DMG|1|300|1" }, Rows("PROP2DR", "SELECT ReservationNum, RateCode, Qty, InclCharge, TaxCode FROM ReservationAdditionalCosts"));

            // Update, then delete; a repaired damage may not be deleted.
            answer = _service.Call(HttpMethod.Put, "api/damages/PROP2DR/R1/" + recorded, new { MaintenanceItemID = 1, MaintenanceTypeID = 1, Description = "Cracked floor tile", Importance = 3 });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal(new[] { "Cracked floor tile|3" }, Rows("PROP2DR", "SELECT Description, Importance FROM Damages WHERE Number = @p0", recorded));
            // The recorded damage is not repaired, so it may be deleted.
            Assert.True((bool)_service.Call(HttpMethod.Delete, $"api/damages/PROP2DR/R1/{recorded}/")["RequestSuccessful"]);
            Assert.Empty(Rows("PROP2DR", "SELECT * FROM Damages WHERE Number = @p0", recorded));
            // The damage made with a works order is repaired, so its deletion is refused.
            Assert.Equal("Only Recorded damages can be deleted.", (string)_service.Call(HttpMethod.Delete, $"api/damages/PROP2DR/R1/{withWorkOrder}/")["ResponseError"]);
            Assert.Equal("Damage with number 99 not found.", (string)_service.Call(HttpMethod.Delete, "api/damages/PROP2DR/R1/99/")["ResponseError"]);
        }

        /// <summary>Room R1 in snag-list category 5 with layout 3 (Kitchen: Sink, Stove; Bathroom: Bath), let to SMI001 today.</summary>
        private void SnagListRoom(string code)
        {
            // The contract runs from ten days ago to a hundred days ahead, counted from
            // DateTime.Today, so today always falls inside it when the test runs.
            string pastelPath = PropertyDataSet(code);
            string ds = "DS_" + code;
            File.WriteAllText(Path.Combine(pastelPath, "Customers.json"), "[{\"Code\":\"SMI001\",\"Description\":\"Smith, J\"}]");
            // Category 5 links R1 to layout 3 through SnagListPropertyCategories.
            _service.Sql(ds, "INSERT INTO Item (Code, Description, SnagListPropertyCategoryID) VALUES ('R1', 'Room 1', 5)");
            _service.Sql(ds, "INSERT INTO SnagListPropertyCategories (ID, CategoryName, SLLayoutID) VALUES (5, 'Single room', 3)");
            _service.Sql(ds, "INSERT INTO SnagListLayouts (SLLayoutID, HeaderText, OptionOneTitle, OptionTwoTitle) VALUES (3, 'Move-in check', 'Good', 'Damaged')");
            // Area 12 belongs to layout 4, so it must not appear in layout 3's areas or lines.
            _service.Sql(ds, "INSERT INTO SnagListAreas (SLAreaID, AreaTitle, SLLayoutID) VALUES (10, 'Kitchen', 3), (11, 'Bathroom', 3), (12, 'Other layout', 4)");
            _service.Sql(ds, "INSERT INTO SnagListAreaItems (SLAItemID, ItemTitle, SLAreaID) VALUES (100, 'Sink', 10), (101, 'Stove', 10), (102, 'Bath', 11)");
            _service.Sql(ds, "INSERT INTO Contracts (Id, CustomerCode, DateStart, DateEnd) VALUES (1, 'SMI001', @p0, @p1)", DateTime.Today.AddDays(-10), DateTime.Today.AddDays(100));
            _service.Sql(ds, "INSERT INTO ContractItems (ContractID, ItemCode) VALUES (1, 'R1')");
        }

        /// <summary>
        /// Renders an inspection's lines as LineType:AreaID:AreaItemID:LineNumber:LineText joined
        /// by commas, so two inspections can be compared as strings.
        /// </summary>
        private static string Lines(JToken inspection) =>
            string.Join(",", inspection["SnagListInspectionLines"].Select(l => $"{l["LineType"]}:{l["AreaID"]}:{l["AreaItemID"]}:{l["LineNumber"]}:{l["LineText"]}"));

        [Fact]
        public void SnagListLayoutsAndNewInspectionTemplate()
        {
            SnagListRoom("PROP2SL");

            // Areas are numbered from 1 within the layout, and items from 1 within their area, in
            // the order of their seeded IDs.
            JToken layout = _service.Get("api/snaglists/GetSnagListLayoutByID/PROP2SL/3/");
            Assert.Equal("Move-in check|Good|Damaged", $"{layout["HeaderText"]}|{layout["OptionOneTitle"]}|{layout["OptionTwoTitle"]}");
            Assert.Equal("1 Kitchen: 1 Sink, 2 Stove; 2 Bathroom: 1 Bath", string.Join("; ", layout["SnagListAreas"].Select(a =>
                $"{a["AreaNumber"]} {a["AreaTitle"]}: " + string.Join(", ", a["SnagListAreaItems"].Select(i => $"{i["LineNumber"]} {i["ItemTitle"]}")))));

            // The room's layout is found through its category and must be identical to the layout
            // fetched by ID.
            Assert.Equal(layout.ToString(), _service.Get("api/snaglists/GetPropertySnagListLayout/PROP2SL/R1/").ToString());

            // The template is unsaved, so its ID is 0. Contract 1 is picked because it covers
            // today, and the tenant description is read from Customers.json.
            JToken inspection = _service.Get("api/snaglists/GetNewSnagListInspection/PROP2SL/R1/");
            Assert.True((bool)inspection["Response"]["RequestSuccessful"], inspection.ToString());
            Assert.Equal("0|3|1|R1|SMI001|Smith, J|Move-in check", string.Join("|", new[] { "SnagListInspectionID", "SnagListLayoutID", "ContractID",
                "ItemCode", "TenantCode", "TenantDescription", "HeaderText" }.Select(f => (string)inspection[f])));
            // The occupation date is the contract's start date.
            Assert.Equal(DateTime.Today.AddDays(-10), (DateTime)inspection["OccupationDate"]);
            // Each area gives a type-1 line with AreaItemID 0 and the area's number, followed by
            // type-2 lines for its items. The Kitchen line is "1:10:0:1:Kitchen" and the Sink line
            // is "2:10:100:1:Sink".
            Assert.Equal("1:10:0:1:Kitchen,2:10:100:1:Sink,2:10:101:2:Stove,1:11:0:2:Bathroom,2:11:102:1:Bath", Lines(inspection));

            // An item outside any category has no layout.
            _service.Sql("DS_PROP2SL", "INSERT INTO Item (Code, Description) VALUES ('R2', 'Room 2')");
            Assert.Equal("Item with code 'R2' does not belong to a Snag List Property Category.",
                (string)_service.Get("api/snaglists/GetNewSnagListInspection/PROP2SL/R2/")["Response"]["ResponseError"]);
        }

        [Fact]
        public void SnagListInspectionsCreateGetListUpdateDelete()
        {
            SnagListRoom("PROP2SI");
            JObject inspection = (JObject)_service.Get("api/snaglists/GetNewSnagListInspection/PROP2SI/R1/");
            // The template is posted back as the new inspection, and its DateCreated decides which
            // date ranges list it.
            inspection["DateCreated"] = "2024-05-02T00:00:00";

            JToken answer = _service.Call(HttpMethod.Post, "api/snaglists/PROP2SI/", inspection);
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            int id = (int)answer["NewRecordID"];

            // The saved inspection must carry the same lines as the template it was made from.
            JToken saved = _service.Get($"api/snaglists/PROP2SI/{id}/true");
            Assert.Equal($"{id}|1|SMI001|Smith, J|False", $"{saved["SnagListInspectionID"]}|{saved["ContractID"]}|{saved["TenantCode"]}|{saved["TenantDescription"]}|{saved["Completed"]}");
            Assert.Equal(Lines(inspection), Lines(saved));

            // The date range takes inspections created within it, newest first.
            inspection["DateCreated"] = "2024-06-01T00:00:00";
            int later = (int)_service.Call(HttpMethod.Post, "api/snaglists/PROP2SI/", inspection)["NewRecordID"];
            // Both inspections fall inside the range and come newest first. At 398 the range ends
            // before the later one.
            JToken listed = _service.Get("api/snaglists/GetSnagListInspectionsByDate/PROP2SI/R1/20240501/20240630/false/");
            Assert.Equal($"{later}:SMI001,{id}:SMI001", string.Join(",", listed["SnagListInspectionHeaders"].Select(h => $"{h["SnagListInspectionID"]}:{h["TenantCode"]}")));
            Assert.Equal($"{id}", string.Join(",", _service.Get("api/snaglists/GetSnagListInspectionsByDate/PROP2SI/R1/20240501/20240531/false/")
                ["SnagListInspectionHeaders"].Select(h => (string)h["SnagListInspectionID"])));
            // An inspection made later on the range's last day is in the range too.
            inspection["DateCreated"] = "2024-05-31T16:00:00";
            // Created in the afternoon of the range's last day and still listed, so the end date
            // covers the whole day.
            int lastDay = (int)_service.Call(HttpMethod.Post, "api/snaglists/PROP2SI/", inspection)["NewRecordID"];
            Assert.Equal($"{lastDay},{id}", string.Join(",", _service.Get("api/snaglists/GetSnagListInspectionsByDate/PROP2SI/R1/20240501/20240531/false/")
                ["SnagListInspectionHeaders"].Select(h => (string)h["SnagListInspectionID"])));

            // Update a line's answer, then delete the other inspection.
            JObject edited = (JObject)saved;
            // Index 1 is the Sink line; index 0 is the Kitchen area line.
            edited["SnagListInspectionLines"][1]["OptionSelected"] = 2;
            edited["SnagListInspectionLines"][1]["Remarks"] = "Chipped";
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/snaglists/PROP2SI/{id}", edited)["RequestSuccessful"]);
            Assert.Equal(new[] { "2|Chipped" }, Rows("PROP2SI", "SELECT OptionSelected, Remarks FROM SnagListInspectionLines WHERE SnagListInspectionID = @p0 AND Remarks <> ''", id));
            // The update rewrites answers in place: there are still five lines, none duplicated.
            Assert.Equal(5, Rows("PROP2SI", "SELECT * FROM SnagListInspectionLines WHERE SnagListInspectionID = @p0", id).Length);

            // Deleting an inspection removes its lines too.
            Assert.True((bool)_service.Call(HttpMethod.Delete, $"api/snaglists/PROP2SI/{later}")["RequestSuccessful"]);
            Assert.Empty(Rows("PROP2SI", "SELECT * FROM SnagListInspectionLines WHERE SnagListInspectionID = @p0", later));

            // Once completed, neither update nor delete is allowed.
            edited["Completed"] = true;
            // Completion is set through an ordinary update, which is accepted because the stored
            // inspection is still open.
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/snaglists/PROP2SI/{id}", edited)["RequestSuccessful"]);
            string refusal = $"Snag List Inspection with ID {id} has been completed and cannot be edited.";
            // Reopening through the body is attempted and refused, since the check looks at the
            // stored Completed flag.
            edited["Completed"] = false;
            Assert.Equal(refusal, (string)_service.Call(HttpMethod.Put, $"api/snaglists/PROP2SI/{id}", edited)["ResponseError"]);
            Assert.Equal(refusal, (string)_service.Call(HttpMethod.Delete, $"api/snaglists/PROP2SI/{id}")["ResponseError"]);
            Assert.Equal(true, _service.Sql("DS_PROP2SI", "SELECT Completed FROM SnagListInspectionHeader WHERE SnagListInspectionID = @p0", id));
            // An update under an open inspection's route saves that inspection, whatever ID the body carries.
            Assert.True((bool)_service.Call(HttpMethod.Put, $"api/snaglists/PROP2SI/{lastDay}", edited)["RequestSuccessful"]);
            Assert.Equal(true, _service.Sql("DS_PROP2SI", "SELECT Completed FROM SnagListInspectionHeader WHERE SnagListInspectionID = @p0", id));
            Assert.Equal(5, Rows("PROP2SI", "SELECT * FROM SnagListInspectionLines WHERE SnagListInspectionID = @p0", id).Length);
        }

        [Fact]
        public void DamagePhotosUploadGetListDelete()
        {
            PropertyDataSet("PROP2PH");
            // Two short byte arrays of different content, so the served image can be matched byte
            // for byte to the right upload.
            byte[] first = { 0xFF, 0xD8, 1, 2, 3 }, second = { 0xFF, 0xD8, 9, 8 };
            // Both parts use the field name "photo". Their file names, without the extension, are
            // the names used later in the image and delete routes.
            var upload = new MultipartFormDataContent
            {
                { new ByteArrayContent(first), "photo", "d1-a.jpg" },
                { new ByteArrayContent(second), "photo", "d1-b.jpg" }
            };

            // Send is used because the body is multipart form data rather than JSON. The photos
            // are stored under GUID g-1 from the route.
            JToken answer = JToken.Parse(_service.Send(HttpMethod.Post, "api/damagephotos/PROP2PH/g-1", upload).Content.ReadAsStringAsync().Result);
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            // A photo under another GUID is inserted directly to show that lookups and deletes
            // stay within their GUID.
            _service.Sql("DS_PROP2PH", "INSERT INTO DamagePhotos (DamageGUID, [FileName], ImageData) VALUES ('g-2', 'd2-a.jpg', @p0)", new byte[] { 7 });

            // The image is served without a token.
            HttpResponseMessage image = _service.Client.GetAsync("api/damagephotos/PROP2PH/g-1/d1-b").Result;
            // The image comes back with the image/jpg media type and exactly the uploaded bytes.
            Assert.Equal("image/jpg", image.Content.Headers.ContentType.MediaType);
            Assert.Equal(second, image.Content.ReadAsByteArrayAsync().Result);
            // Name d2-a exists but under g-2, so asking for it under g-1 gives 404: both the GUID
            // and the name must match.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, _service.Client.GetAsync("api/damagephotos/PROP2PH/g-1/d2-a").Result.StatusCode);

            // The info list leaves ImageData empty, which shows here as nothing after the last
            // colon.
            string Listed(string guid) => string.Join(",", _service.Get($"api/damagephotos/GetDamagePhotosInfoList/PROP2PH/{guid}/")["DamagePhotoInfoList"]
                .Select(p => $"{p["DamageGUID"]}:{p["FileName"]}:{p["ImageData"]}"));
            Assert.Equal("g-1:d1-a.jpg:,g-1:d1-b.jpg:", Listed("g-1"));

            // The delete route names only the photo, with no GUID. Afterwards g-2's photo is still
            // listed.
            Assert.True((bool)_service.Call(HttpMethod.Delete, "api/damagephotos/PROP2PH/d1-a")["RequestSuccessful"]);
            Assert.Equal("g-1:d1-b.jpg:", Listed("g-1"));
            Assert.Equal("g-2:d2-a.jpg:", Listed("g-2"));
        }

        [Fact]
        public void PropertyWorkRefusedForDataSetWithoutZalvoviaSoftware()
        {
            // A dataset with the flag off is refused by each area's endpoints with the same
            // message.
            PropertyDataSet("PROP2NZ", usesZalvovia: false);
            const string refusal = "Dataset does not use Zalvovia Software.";

            // The refusal comes inside the answer's "Response" object for these GET routes.
            Assert.Equal(refusal, (string)_service.Get("api/workorders/PROP2NZ/1/true")["Response"]["ResponseError"]);
            Assert.Equal(refusal, (string)_service.Get("api/snaglists/GetSnagListLayoutByID/PROP2NZ/3/")["Response"]["ResponseError"]);
            Assert.Equal(refusal, (string)_service.Get("api/damages/PROP2NZ/0/R1")["Response"]["ResponseError"]);
            Assert.Equal(refusal, (string)_service.Get("api/damagephotos/GetDamagePhotosInfoList/PROP2NZ/g-1/")["Response"]["ResponseError"]);
            // The image route answers 404 instead of a JSON refusal.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, _service.Client.GetAsync("api/damagephotos/PROP2NZ/g-1/d1").Result.StatusCode);
            // An unknown dataset code gives "Dataset does not exist." on these routes too.
            Assert.Equal("Dataset does not exist.", (string)_service.Get("api/damages/GetDamageRecordOnly/NOSUCHDS/1/")["Response"]["ResponseError"]);
        }
    }
}
