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
        private readonly ServiceFixture _service;

        public PropertyWorkTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>A Property dataset on Pastel with its own company folder.</summary>
        private string PropertyDataSet(string code, bool usesZalvovia = true)
        {
            string pastelPath = Path.Combine(_service.DataFolder, "pastel_" + code);
            Directory.CreateDirectory(pastelPath);
            _service.CreateDataSet(code, 1, 0, usesZalvovia, pastelPath);
            return pastelPath;
        }

        /// <summary>The rows of a query in the dataset's database, each as its values joined by "|".</summary>
        private string[] Rows(string code, string sql, params object[] values)
        {
            using var connection = new SqlConnection(_service.ConnectionString("DS_" + code));
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            using var reader = command.ExecuteReader();
            var rows = new System.Collections.Generic.List<string>();
            while (reader.Read())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i =>
                    reader.GetValue(i) is DateTime d ? d.ToString("yyyy-MM-dd") : reader.GetValue(i) is decimal m ? m.ToString("0.####", CultureInfo.InvariantCulture) : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
            return rows.ToArray();
        }

        private void Room(string code, string room)
        {
            _service.Sql("DS_" + code, "INSERT INTO Item (Code, Description, ShowOnGrid, CommunalType) VALUES (@p0, @p1, 1, 0)", room, "Room " + room);
        }

        [Fact]
        public void OnlineApplicationMakesContractForNewCustomer()
        {
            string pastelPath = PropertyDataSet("PROP2OA");
            Room("PROP2OA", "R101");
            _service.Sql("DS_PROP2OA", "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");

            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OA", new
            {
                ParentName = "Jane", ParentSurname = "O'Neil", ParentCellNo = "0821234567", ParentEmailAddress = "jane@x.com",
                ParentAddress = "1 Main Rd", StudentNumber = "S123", RoomCode = "R101",
                ContractStartDate = "20240115", ContractEndDate = "20240310", StaffCode = "ST1", MonthlyRentAmt = 4500, DepositAmt = 9000
            });

            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal("ONE001", (string)answer["NewRecordCode"]);
            int contractID = (int)answer["NewRecordID"];
            Assert.Equal(1, contractID);

            JArray customers = JArray.Parse(File.ReadAllText(Path.Combine(pastelPath, "Customers.json")));
            Assert.Equal("O'Neil, Jane", (string)customers.Single()["Description"]);

            Assert.Equal("ONE001", _service.Sql("DS_PROP2OA", "SELECT CustomerCode FROM Contracts WHERE Id = @p0 AND TaxPerc = 15", contractID));
            Assert.Equal(4500m, _service.Sql("DS_PROP2OA", "SELECT InitialAmount FROM ContractItems WHERE ContractID = @p0 AND ItemCode = 'R101'", contractID));
            Assert.Equal(9000m, _service.Sql("DS_PROP2OA", "SELECT Amount FROM ContractDeposits WHERE ContractID = @p0", contractID));
            // One booking a month: 15-31 Jan, 1-29 Feb, 1-10 Mar.
            Assert.Equal(new[] { "2024-01-15|2024-01-31", "2024-02-01|2024-02-29", "2024-03-01|2024-03-10" }, Rows("PROP2OA",
                "SELECT ArrivalDate, DepartureDate FROM Bookings WHERE ContractID = @p0 AND ClientCode = 'ONE001' AND ItemPrice = 4500 " +
                "ORDER BY BookingNumber", contractID));
        }

        [Fact]
        public void OnlineApplicationMakesContractForExistingCustomerOrConvertedProspect()
        {
            string pastelPath = PropertyDataSet("PROP2OB");
            Room("PROP2OB", "R201");
            Room("PROP2OB", "R202");
            File.WriteAllText(Path.Combine(pastelPath, "Customers.json"), "[{\"Code\":\"SMI001\",\"Description\":\"Smith, J\"}]");

            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OB", new
            {
                ExistingCustomerCode = "SMI001", RoomCode = "R201", ContractStartDate = "20240301", ContractEndDate = "20240331", MonthlyRentAmt = 3000
            });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal("SMI001", (string)answer["NewRecordCode"]);
            Assert.Equal(new[] { "2024-03-01|2024-03-31|Smith, J" }, Rows("PROP2OB",
                "SELECT ArrivalDate, DepartureDate, ClientDescription FROM Bookings WHERE ContractID = @p0 AND ItemCode = 'R201'", (int)answer["NewRecordID"]));

            // A prospect of a Relations dataset becomes a customer of its Pastel company; its contact and correspondence
            // move to the customer, the note's file is copied under the new record and the original backed up.
            string relationsPastel = Path.Combine(_service.DataFolder, "pastel_PROP2RL");
            Directory.CreateDirectory(relationsPastel);
            _service.CreateDataSet("PROP2RL", 2, 0, true, relationsPastel);
            string mail = Path.Combine(_service.DataFolder, "corr_PROP2RL", "Mail");
            Directory.CreateDirectory(mail);
            File.WriteAllText(Path.Combine(mail, "PROSP1PRO1.txt"), "first call");
            _service.Sql("DS_PROP2RL", "INSERT INTO Users (Id, Username, Name) VALUES (7, 'Zalvovia', 'System')");
            _service.Sql("DS_PROP2RL", "INSERT INTO ProspectMaster (Number, Description, Address1, CellPhone, Email) VALUES ('PRO1', 'Prospect One', '9 Hill St', '0831112222', 'p1@x.com')");
            _service.Sql("DS_PROP2RL", "INSERT INTO ProspectDetails (ProspCode, IdNumber, Website, FlagedUser) VALUES ('PRO1', '8001015009087', 'p1.example', 'b, a')");
            _service.Sql("DS_PROP2RL", "INSERT INTO AdditionalEmailProspects (Email, Person, ProspCode, [Default]) VALUES ('mom@x.com', 'Mom', 'PRO1', 1)");
            _service.Sql("DS_PROP2RL", "INSERT INTO ProspectCorrespondence ([Date], [Time], [Type], [Subject], ProspCode, Employee, [FileName]) " +
                "VALUES ('2024-02-01', '2024-02-01 10:00:00.000', 'Note', 'First call', 'PRO1', 'Ann', 'PROSP1PRO1.txt')");

            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OB", new
            {
                ProspectCode = "PRO1", ProspectDSCode = "prop2rl", RoomCode = "R202", ContractStartDate = "20240301", ContractEndDate = "20240331"
            });

            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal("PRO1", (string)answer["NewRecordCode"]);
            Assert.Equal("PRO1", _service.Sql("DS_PROP2OB", "SELECT CustomerCode FROM Contracts WHERE Id = @p0", (int)answer["NewRecordID"]));
            Assert.Equal("Prospect One", (string)JArray.Parse(File.ReadAllText(Path.Combine(relationsPastel, "Customers.json"))).Single()["Description"]);
            Assert.Equal(new[] { "8001015009087|p1.example|a,b|7" }, Rows("PROP2RL", "SELECT IdNumber, Website, FlagedUser, FirstContactUserId FROM CustomerDetails WHERE CustCode = 'PRO1'"));
            Assert.Equal(new[] { "mom@x.com|Mom|True" }, Rows("PROP2RL", "SELECT Email, Person, [Default] FROM AdditionalEmail WHERE Cust = 1 AND LinkCode = 'PRO1'"));
            string[] correspondence = Rows("PROP2RL", "SELECT Number, [Subject], [FileName] FROM Correspondence WHERE CustomerId = 'PRO1'");
            string newID = correspondence.Single().Split('|')[0];
            Assert.Equal(newID + "|First call|" + newID + "PRO1.txt", correspondence.Single());
            Assert.Equal("first call", File.ReadAllText(Path.Combine(mail, newID + "PRO1.txt")));
            Assert.False(File.Exists(Path.Combine(mail, "PROSP1PRO1.txt")));
            Assert.Equal("first call", File.ReadAllText(Directory.GetFiles(Path.Combine(mail, "ProspectBackup"), "PROSP1PRO1.txt", SearchOption.AllDirectories).Single()));
            Assert.Equal(new[] { "PRO1|PRO1|7" }, Rows("PROP2RL", "SELECT SourceProspCode, DestPersonCode, UserID FROM ProspConversionLogs"));
            Assert.Equal(new[] { "1|" + newID + "|True|True" }, Rows("PROP2RL", "SELECT SourceProspCorrID, DestCorrID, FileBackupSuccess, FileTransferSuccess FROM ProspConversionCorrLogs"));
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2RL", "SELECT COUNT(*) FROM ProspectMaster")));
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2RL", "SELECT COUNT(*) FROM ProspectCorrespondence")));
        }

        [Fact]
        public void OnlineApplicationRefusals()
        {
            PropertyDataSet("PROP2OC");
            PropertyDataSet("PROP2OD", usesZalvovia: false);
            Room("PROP2OC", "R301");
            // Booked 10-20 March; a cancelled booking does not hold the room.
            _service.Sql("DS_PROP2OC", "INSERT INTO Bookings (BookingNumber, ItemCode, Status, ArrivalDate, DepartureDate) VALUES (1, 'R301', '', '2024-03-10', '2024-03-20')");
            _service.Sql("DS_PROP2OC", "INSERT INTO Bookings (BookingNumber, ItemCode, Status, ArrivalDate, DepartureDate) VALUES (2, 'R301', 'C', '2024-04-10', '2024-04-20')");
            object Application(string start, string end, string customer = "NOBODY") =>
                new { ExistingCustomerCode = customer, RoomCode = "R301", ContractStartDate = start, ContractEndDate = end };

            JToken answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", Application("20240301", "20240310"));
            Assert.False((bool)answer["RequestSuccessful"]);
            Assert.Equal("Room 'R301' is no longer available.", (string)answer["ResponseError"]);

            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", Application("20240401", "20240430"));
            Assert.Equal("Customer with code 'NOBODY' not found.", (string)answer["ResponseError"]);

            answer = _service.Call(HttpMethod.Post, "api/oapp/PROP2OC", new { ProspectCode = "PRO9", ProspectDSCode = "NOSUCHDS", RoomCode = "R301",
                ContractStartDate = "20240401", ContractEndDate = "20240430" });
            Assert.Equal("Prospect Relations Dataset not found.", (string)answer["ResponseError"]);
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_PROP2OC", "SELECT COUNT(*) FROM Contracts")));

            Assert.Equal("Dataset does not use Zalvovia Software.", (string)_service.Call(HttpMethod.Post, "api/oapp/PROP2OD", Application("20240401", "20240430"))["ResponseError"]);
            Assert.Equal("Dataset does not exist.", (string)_service.Call(HttpMethod.Post, "api/oapp/NOSUCHDS", Application("20240401", "20240430"))["ResponseError"]);
        }

        /// <summary>A room with a booking (number 1, client C1), a door part, a broken type and damage 1 on the booking.</summary>
        private void DamagedRoom(string code, string room)
        {
            string ds = "DS_" + code;
            Room(code, room);
            _service.Sql(ds, "INSERT INTO Bookings (BookingNumber, ItemCode, ClientCode, ClientDescription, Status) VALUES (1, @p0, 'C1', 'Client One', '')", room);
            _service.Sql(ds, "INSERT INTO Parts (Description) VALUES ('Door')");
            _service.Sql(ds, "INSERT INTO TypeDamage (Description) VALUES ('Broken')");
            _service.Sql(ds, "INSERT INTO Damages (DamageID, TypeOfDamage, PartDamaged, [Date], Rate, ReservationNum, BillStatus, Description, Importance) " +
                "VALUES (1, 1, 1, '2024-04-01', 'DMG', 1, 0, 'Door hinge', 2)");
        }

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
            Assert.Equal(new[] { "True|Door hinge loose" }, Rows("PROP2WO", "SELECT Repaired, Description FROM Damages WHERE Number = 1"));

            JToken workOrder = _service.Get("api/workorders/PROP2WO/" + number + "/true");
            Assert.True((bool)workOrder["Response"]["RequestSuccessful"], workOrder.ToString());
            Assert.Equal("SUP01|R1||Maintenance|Fix the door", string.Join("|", new[] { "SupplierID", "ItemID", "InvNum", "Source", "Remarks" }.Select(f => (string)workOrder[f])));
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
            Assert.Equal(new[] { $"SUP03|R1|{number}" }, Rows("PROP2WO", "SELECT SupplierID, ItemID, OriginalWONumber FROM TempWorkOrderHeader"));
            Assert.Equal(new[] { "1|1|DMG|99.5|2" }, Rows("PROP2WO", "SELECT DamageNumber, ReservationNum, Rate, Cost, Importance FROM TempWorkOrderLines"));

            // A processed work order (PNNum set) is refused.
            _service.Sql("DS_PROP2WO", "UPDATE WorkOrderHeader SET PNNum = 'PN7' WHERE Number = @p0", number);
            answer = _service.Call(HttpMethod.Put, "api/workorders/PROP2WO/R1/" + number, new { WONumber = number, SupplierID = "SUP04", ItemID = "R1" });
            Assert.Equal($"Work Order {number} has been updated and cannot be edited.", (string)answer["ResponseError"]);
            Assert.Equal("SUP02", _service.Sql("DS_PROP2WO", "SELECT SupplierID FROM WorkOrderHeader WHERE Number = @p0", number));
        }

        [Fact]
        public void DamagesListGetAndRecordOnly()
        {
            PropertyDataSet("PROP2DL");
            DamagedRoom("PROP2DL", "R1");
            Room("PROP2DL", "R2");
            string ds = "DS_PROP2DL";
            _service.Sql(ds, "INSERT INTO MaintenanceLocations (Location) VALUES ('Kitchen')");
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
            string Listed(string filter, string item) =>
                string.Join(",", _service.Get($"api/damages/PROP2DL/{filter}/{item}")["DamageList"].Select(d => $"{d["DamageNumber"]}:{d["WOHNumber"]}"));

            Assert.Equal("5:3,4:2,2:1,1:0", Listed("0", "R1"));
            Assert.Equal("1:0", Listed("Available", "R1"));
            Assert.Equal("2:1", Listed("Reserved", "R1"));
            Assert.Equal("", Listed("Billable", "R1"));
            Assert.Equal("5:3", Listed("NonBillable", "R1"));
            Assert.Equal("4:2", Listed("Billed", "R1"));
            Assert.Equal("", Listed("Unbilled", "R1"));
            Assert.Equal("3:0", Listed("None", "R2"));

            JToken damage = _service.Get("api/damages/GetDamageByNumber/PROP2DL/R1/1/");
            Assert.Equal("1|C1|Client One|R1|Door|Broken|Kitchen|Door hinge|g-1", string.Join("|", new[] { "DamageNumber", "BookingClientCode",
                "BookingClientDesc", "BookingItemCode", "MaintenanceItemDesc", "MaintenanceTypeDesc", "LocationOneDesc", "Description", "DamageGUID" }.Select(f => (string)damage[f])));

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
            _service.Sql(ds, "INSERT INTO Parameter (TaxAllow, TaxPercentage) VALUES (1, 15)");
            _service.Sql(ds, "INSERT INTO Rates (Code, Description, Rate, TaxCode) VALUES ('DMG', 'Damages', 0, 1)");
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
            Assert.Equal(new[] { "2|Cracked tile|False" }, Rows("PROP2DR", "SELECT DamageID, Description, Repaired FROM Damages WHERE Number = @p0", recorded));

            // Recorded with a works order to a supplier: the damage is repaired under a new work order.
            answer = _service.Call(HttpMethod.Post, "api/damages/PROP2DR/R1", Damage("Broken window", new JObject
            {
                ["CreateWorksOrder"] = true, ["WorksOrderSupplierCode"] = "SUP01", ["WorksOrderDueDate"] = "2024-04-10T00:00:00", ["BillAmount"] = 480.0
            }));
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            int withWorkOrder = (int)answer["NewDamageNumber"];
            Assert.Equal(true, _service.Sql(ds, "SELECT Repaired FROM Damages WHERE Number = @p0", withWorkOrder));
            Assert.Equal(new[] { "SUP01|R1|2024-04-10|3|480" }, Rows("PROP2DR",
                "SELECT H.SupplierID, H.ItemID, H.DueDate, L.DamageID, L.Cost FROM WorkOrderHeader H INNER JOIN WorkOrderLines L ON L.WorkOrderCode = H.Number"));

            // Recorded as billable: the amount is charged on the booking under the damage's rate.
            answer = _service.Call(HttpMethod.Post, "api/damages/PROP2DR/R1", Damage("Stained carpet", new JObject { ["BillStatus"] = 1, ["BillAmount"] = 300.0 }));
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal(new[] { "1|DMG|1|300|1" }, Rows("PROP2DR", "SELECT ReservationNum, RateCode, Qty, InclCharge, TaxCode FROM ReservationAdditionalCosts"));

            // Update, then delete; a repaired damage may not be deleted.
            answer = _service.Call(HttpMethod.Put, "api/damages/PROP2DR/R1/" + recorded, new { MaintenanceItemID = 1, MaintenanceTypeID = 1, Description = "Cracked floor tile", Importance = 3 });
            Assert.True((bool)answer["RequestSuccessful"], answer.ToString());
            Assert.Equal(new[] { "Cracked floor tile|3" }, Rows("PROP2DR", "SELECT Description, Importance FROM Damages WHERE Number = @p0", recorded));
            Assert.True((bool)_service.Call(HttpMethod.Delete, $"api/damages/PROP2DR/R1/{recorded}/")["RequestSuccessful"]);
            Assert.Empty(Rows("PROP2DR", "SELECT * FROM Damages WHERE Number = @p0", recorded));
            Assert.Equal("Only Recorded damages can be deleted.", (string)_service.Call(HttpMethod.Delete, $"api/damages/PROP2DR/R1/{withWorkOrder}/")["ResponseError"]);
            Assert.Equal("Damage with number 99 not found.", (string)_service.Call(HttpMethod.Delete, "api/damages/PROP2DR/R1/99/")["ResponseError"]);
        }
    }
}
