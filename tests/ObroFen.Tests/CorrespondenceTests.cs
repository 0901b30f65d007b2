/*
 * Drives the scheduled-task and correspondence endpoints of the service under test over HTTP, and
 * checks both the JSON they return and the files they read or write. Each test creates its own
 * dataset through the shared ServiceFixture, seeds rows with raw SQL and files in that dataset's
 * correspondence folder, then calls the API and asserts on the result. The helpers fix the layout
 * the service is expected to use: a corr_ folder per dataset code with Mail, Mail/Attachments and
 * Documents below it, and rows in the Correspondence or ProspectCorrespondence table. Each test
 * uses a dataset code of its own, so tests that share the fixture never touch each other's data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// Relations scheduled tasks, correspondence records and their files (text, SMS, e-mail, documents and e-mail
    /// attachments) in the dataset's correspondence folder.
    /// </summary>
    [Collection("service")]
    public class CorrespondenceTests
    {
        /// <summary>
        /// xUnit gives every class in the "service" collection this one fixture instance and runs
        /// those classes one after another, so anything the fixture creates lasts across tests.
        /// </summary>
        private readonly ServiceFixture _service;

        public CorrespondenceTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>A Relations dataset with its correspondence folder's Mail, Mail/Attachments and Documents folders.</summary>
        private string RelationsDataSet(string code)
        {
            // The second argument 2 makes a dataset of the kind these endpoints serve; the refusal
            // test makes one with 1 and expects the "only supported" error instead.
            _service.CreateDataSet(code, 2, 0, true);
            // The path is built here rather than asked of the service: "corr_" plus the dataset
            // code under the fixture's data folder, e.g. corr_REL2TASK. Every file assertion
            // depends on the service using this same folder name.
            string folder = Path.Combine(_service.DataFolder, "corr_" + code);
            Directory.CreateDirectory(Path.Combine(folder, "Mail", "Attachments"));
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            return folder;
        }

        private int Correspondence(string code, bool prospect, string personCode, string date, string type, string subject, string fileName)
        {
            string table = prospect ? "ProspectCorrespondence" : "Correspondence";
            string personColumn = prospect ? "ProspCode" : "CustomerId";
            // The date string must be "yyyy-MM-dd HH:mm:ss". The whole string fills [Date], while
            // Substring(11) keeps only "HH:mm:ss", so [Time] holds the time of day on a fixed base
            // day; "… 16:30:00" gives 16:30. The list test relies on this column to order two rows
            // of the same day. OUTPUT INSERTED.[Number] hands back the number the database
            // assigned.
            return Convert.ToInt32(_service.Sql("DS_" + code,
                "INSERT INTO " + table + " ([Date], [Time], [Type], [Subject], " + personColumn + ", Employee, [FileName]) " +
                "OUTPUT INSERTED.[Number] VALUES (@p0, @p1, @p2, @p3, @p4, 'ann', @p5)",
                DateTime.Parse(date), DateTime.Parse("1899-12-30 " + date.Substring(11)), type, subject, personCode, fileName));
        }

        [Fact]
        public void ScheduledTaskIsCreatedUpdatedListedAndGotWithItsNoteFile()
        {
            string folder = RelationsDataSet("REL2TASK");
            // This Users row is what user ID 7 below refers to; the get and list calls are
            // expected to return its user name and surname.
            _service.Sql("DS_REL2TASK", "INSERT INTO Users (Id, Username, Name, Surname) VALUES (7, 'bob', 'Bob', 'Baker')");
            int corr = Correspondence("REL2TASK", false, "C001", "2024-03-10 09:15:00", "Phone", "Called about rent", "");

            // A new task is posted with ID 0. Due and remind days travel as yyyyMMdd strings and
            // the start time as yyyyMMddHHmmss. The response carries the new task's ID in
            // NewRecordID.
            JToken created = _service.Call(HttpMethod.Post, "api/scheduledtasks/REL2TASK", new
            {
                ID = 0, Description = "Call back", ZalvoviaUserID = 7, CorrespondenceID = corr, Subject = "Rent",
                TaskDueDateString = "20240315", RemindDateString = "20240314", TimeStartString = "20240315100000"
            });
            Assert.True((bool)created["RequestSuccessful"]);
            int id = (int)created["NewRecordID"];

            // The update names the task both in the route and in the body's ID.
            // CompletedNoteInFile together with a file name means the completed note is taken from
            // that file in the Mail folder, not from the body.
            JToken updated = _service.Call(HttpMethod.Put, "api/scheduledtasks/REL2TASK/" + id, new
            {
                ID = id, Description = "Called back", ZalvoviaUserID = 7, CorrespondenceID = corr, Subject = "Rent",
                TaskDueDateString = "20240316", StatusTextValue = "Completed", CompletedNoteInFile = true, CompletedNoteFileName = "NOTE1.txt"
            });
            Assert.True((bool)updated["RequestSuccessful"]);
            // The note file is written only after the update, so the service has to read it when
            // the task is fetched. It uses the text-file layout: the whole text wrapped in double
            // quotes, with CRLF line breaks.
            File.WriteAllText(Path.Combine(folder, "Mail", "NOTE1.txt"), "\"Spoke to \"Carl\"\r\nAll paid\"");

            JToken task = _service.Get("api/scheduledtasks/REL2TASK/" + id + "/true/");
            Assert.True((bool)task["Response"]["RequestSuccessful"]);
            Assert.Equal("Called back", (string)task["Description"]);
            Assert.Equal(new DateTime(2024, 3, 16), (DateTime)task["TaskDueDate"]);
            // Reading strips only the outer pair of quotes and turns CRLF into LF; the quotes
            // inside the text stay.
            Assert.Equal("Spoke to \"Carl\"\nAll paid", (string)task["CompletedNote"]);
            Assert.Equal(1, (int)task["LinkedCorrespondenceInstance"]["CorrespondenceType"]); // Phone
            Assert.Equal("C001", (string)task["LinkedCorrespondenceInstance"]["CustCode"]);
            Assert.Equal(new[] { "bob" }, task["ZalvoviaUsers"].Select(u => (string)u["UserName"]));

            // After the dataset the route holds the user ID, the from and to due days (yyyyMMdd,
            // or "none" for an open end), a status group (-1 for all) and a flag. Both bounds are
            // the updated due day, so the task is found only under its new due date.
            JToken list = _service.Get("api/scheduledtasks/REL2TASK/7/20240316/20240316/-1/true");
            Assert.True((bool)list["Response"]["RequestSuccessful"]);
            Assert.Equal(new[] { id }, list["ScheduledTaskModelList"].Select(t => (int)t["ID"]));
            Assert.Equal("Called about rent", (string)list["ScheduledTaskModelList"][0]["LinkedCorrespondenceInstance"]["Subject"]);
            // The user instance is the user named in the route, with the surname taken from the
            // Users row seeded above.
            Assert.Equal("Baker", (string)list["ZalvoviaUserInstance"]["Surname"]);
        }

        [Fact]
        public void CorrespondenceOfCustomerAndProspectIsListedNewestFirst()
        {
            RelationsDataSet("REL2LIST");
            int older = Correspondence("REL2LIST", false, "C001", "2024-03-01 08:00:00", "Email", "Quote", "1C001.txt");
            int newer = Correspondence("REL2LIST", false, "C001", "2024-03-01 16:30:00", "Flagged Note", "Follow up", "");
            Correspondence("REL2LIST", false, "C002", "2024-03-05 08:00:00", "Note", "Other customer", "");
            int prospect = Correspondence("REL2LIST", true, "P001", "2024-02-01 10:00:00", "Sms", "Welcome", "PROSP1P001.txt");

            // Person type 0 in the route asks for customer correspondence and 2 (below) for
            // prospect correspondence. Only rows of the given code come back, so the other
            // customer's row is left out.
            JToken customer = _service.Get("api/correspondence/REL2LIST/0/C001");
            Assert.True((bool)customer["Response"]["RequestSuccessful"]);
            // Both rows share one date, so newest-first has to use the Time column as well: the
            // row with the later time of day comes first.
            Assert.Equal(new[] { newer, older }, customer["CorrespondenceModelList"].Select(c => (int)c["ID"]));
            Assert.Equal(new[] { "Follow up", "Quote" }, customer["CorrespondenceModelList"].Select(c => (string)c["Subject"]));
            // Types come back as numbers: Flagged Note as 4 and Email as 2. Sms is expected as 6
            // below, an uploaded document as 3, and Phone as 1 in the task test.
            Assert.Equal(new[] { 4, 2 }, customer["CorrespondenceModelList"].Select(c => (int)c["CorrespondenceType"]));
            Assert.Equal("C001", (string)customer["CorrespondenceModelList"][0]["CustCode"]);

            JToken prospects = _service.Get("api/correspondence/REL2LIST/2/P001");
            Assert.Equal(new[] { prospect }, prospects["CorrespondenceModelList"].Select(c => (int)c["ID"]));
            Assert.Equal("P001", (string)prospects["CorrespondenceModelList"][0]["ProspCode"]);
            Assert.Equal("PROSP1P001.txt", (string)prospects["CorrespondenceModelList"][0]["FileName"]);
            Assert.Equal(6, (int)prospects["CorrespondenceModelList"][0]["CorrespondenceType"]);
        }

        [Fact]
        public void TextSmsAndEmailFilesAreReadAndParsed()
        {
            string folder = RelationsDataSet("REL2FILE");
            _service.Sql("DS_REL2FILE", "INSERT INTO Users (Id, Username) VALUES (3, 'cy')");
            int note = Correspondence("REL2FILE", false, "C001", "2024-03-01 08:00:00", "Note", "Visit", "1C001.txt");
            int sms = Correspondence("REL2FILE", true, "P001", "2024-03-02 08:00:00", "Sms", "Reminder", "PROSP2P001.txt");
            int email = Correspondence("REL2FILE", false, "C001", "2024-03-03 08:00:00", "Email", "Invoice", "3C001.txt");
            // A note file: quoted text with CRLF breaks. Its name only has to match the FileName
            // column of its row, because the service finds the file through that column.
            File.WriteAllText(Path.Combine(folder, "Mail", "1C001.txt"), "\"Met on site\r\nAll well\"");
            // SMS layout: fields end with "**" plus CRLF, in the order sender, recipients, an
            // empty field, subject, an empty field, body. Recipients are split at ";" and come
            // back without surrounding spaces. Like a note file, the whole text is wrapped in
            // quotes.
            File.WriteAllText(Path.Combine(folder, "Mail", "PROSP2P001.txt"),
                "\"0821234567**\r\n0831112222; 0832223333**\r\n**\r\nReminder**\r\n**\r\nSee you at 10\"");
            // E-mail layout: a leading "***", then the same "**" plus CRLF separators between
            // sender, To, CC and BCC lists (";"-separated), subject, attachment names
            // (comma-separated) and body. A body wrapped in html tags is expected to set
            // HTMLBodyContent.
            File.WriteAllText(Path.Combine(folder, "Mail", "3C001.txt"),
                "\"***ann@firm.example**\r\nbob@client.example**\r\ncc1@client.example;cc2@client.example**\r\n" +
                "boss@firm.example**\r\nInvoice 12**\r\ninv12.pdf,terms.doc**\r\n<html>Please pay</html>\"");

            // With the last segment set to true, the response also carries the Users rows, here
            // the single row seeded above.
            JToken text = _service.Get("api/correspondence/GetTextFileCorrespondence/REL2FILE/0/" + note + "/true");
            Assert.True((bool)text["Response"]["RequestSuccessful"]);
            Assert.Equal("Met on site\nAll well", (string)text["FileContents"]);
            Assert.Equal("Visit", (string)text["CorrespondenceRecord"]["Subject"]);
            Assert.Equal(new[] { "cy" }, text["ZalvoviaUsers"].Select(u => (string)u["UserName"]));

            // The SMS and e-mail routes take no flag, and the e-mail route also takes the customer
            // code.
            JToken smsFile = _service.Get("api/correspondence/GetSMSFileCorrespondence/REL2FILE/2/" + sms);
            Assert.True((bool)smsFile["Response"]["RequestSuccessful"]);
            Assert.Equal("0821234567", (string)smsFile["FromAddress"]);
            Assert.Equal(new[] { "0831112222", "0832223333" }, smsFile["ToAddressList"].Select(a => (string)a));
            Assert.Equal("Reminder", (string)smsFile["Subject"]);
            Assert.Equal("See you at 10", (string)smsFile["BodyText"]);
            Assert.Equal("P001", (string)smsFile["CorrespondenceRecord"]["ProspCode"]);

            JToken mail = _service.Get("api/correspondence/GetEmailFileCorrespondence/REL2FILE/0/C001/" + email);
            Assert.True((bool)mail["Response"]["RequestSuccessful"]);
            Assert.Equal("ann@firm.example", (string)mail["FromAddress"]);
            Assert.Equal(new[] { "bob@client.example" }, mail["ToAddressList"].Select(a => (string)a));
            Assert.Equal(new[] { "cc1@client.example", "cc2@client.example" }, mail["CCAddressList"].Select(a => (string)a));
            Assert.Equal(new[] { "boss@firm.example" }, mail["BCCAddressList"].Select(a => (string)a));
            Assert.Equal("Invoice 12", (string)mail["Subject"]);
            Assert.Equal(new[] { "inv12.pdf", "terms.doc" }, mail["AttachmentFileNamesList"].Select(a => (string)a));
            Assert.True((bool)mail["HTMLBodyContent"]);
            Assert.Equal(email, (int)mail["CorrespondenceRecord"]["ID"]);
        }

        [Fact]
        public void TextFileCorrespondenceIsSavedAsNewAndOverExisting()
        {
            string folder = RelationsDataSet("REL2SAVE");

            // The route gives person type 2 and the prospect code, and ID 0 asks for a new record.
            // The recorded day and time use yyyyMMdd and yyyyMMddHHmmss.
            JToken saved = _service.Call(HttpMethod.Post, "api/correspondence/SaveTextFileCorrespondence/REL2SAVE/2/P009", new
            {
                CorrespondenceRecord = new { ID = 0, RecordedDateString = "20240401", RecordedTimeString = "20240401113000", Subject = "Chat", Employee = "ann", IsText = true },
                FileContents = "Line one\nLine two"
            });
            Assert.True((bool)saved["RequestSuccessful"]);
            int id = (int)saved["NewRecordID"];
            // The service chooses the file name itself: "PROSP", the new Number, then the prospect
            // code, so Number 1 gives PROSP1P009.txt.
            string fileName = "PROSP" + id + "P009.txt";
            // Saving reverses reading: LF becomes CRLF and the text is wrapped in one pair of
            // double quotes.
            Assert.Equal("\"Line one\r\nLine two\"", File.ReadAllText(Path.Combine(folder, "Mail", fileName)));

            JToken record = _service.Get("api/correspondence/GetTextFileCorrespondence/REL2SAVE/2/" + id + "/false");
            Assert.Equal(fileName, (string)record["CorrespondenceRecord"]["FileName"]);
            Assert.Equal("P009", (string)record["CorrespondenceRecord"]["ProspCode"]);
            Assert.Equal(new DateTime(2024, 4, 1), (DateTime)record["CorrespondenceRecord"]["RecordedDate"]);

            // An existing ID together with its FileName is expected to overwrite that file and
            // update the row under the same ID.
            JToken resaved = _service.Call(HttpMethod.Post, "api/correspondence/SaveTextFileCorrespondence/REL2SAVE/2/P009", new
            {
                CorrespondenceRecord = new { ID = id, FileName = fileName, Subject = "Chat again", Employee = "ann", IsText = true },
                FileContents = "Changed"
            });
            Assert.True((bool)resaved["RequestSuccessful"]);
            JToken reread = _service.Get("api/correspondence/GetTextFileCorrespondence/REL2SAVE/2/" + id + "/false");
            Assert.Equal("Changed", (string)reread["FileContents"]);
            Assert.Equal("Chat again", (string)reread["CorrespondenceRecord"]["Subject"]);
        }

        [Fact]
        public void DocumentAndEmailAttachmentAreDownloaded()
        {
            string folder = RelationsDataSet("REL2DOC");
            // In a Document row, Subject holds the name shown to the user and FileName the stored
            // name in the Documents folder. The download goes by the stored name.
            int doc = Correspondence("REL2DOC", false, "C001", "2024-03-01 08:00:00", "Document", "Lease.pdf", "01-03-2024 080000.pdf");
            // A few arbitrary bytes, compared byte for byte after download.
            File.WriteAllBytes(Path.Combine(folder, "Documents", "01-03-2024 080000.pdf"), new byte[] { 37, 80, 68, 70, 1, 2 });
            // For a prospect, an attachment file is named "PROSP" plus the record number plus the
            // attachment name. The route passes person type 2, that number (5), the name and the
            // extension separately, and the download is named name.ext without the prefix. For a
            // customer (type 0) there is no prefix, as "1b.txt" in the refusal test shows.
            File.WriteAllText(Path.Combine(folder, "Mail", "Attachments", "PROSP5terms.txt"), "Terms for P001");

            HttpResponseMessage document = _service.Send(HttpMethod.Get, "api/correspondencefiles/GetDocumentFile/REL2DOC/0/" + doc + "/");
            Assert.Equal(HttpStatusCode.OK, document.StatusCode);
            Assert.Equal(new byte[] { 37, 80, 68, 70, 1, 2 }, document.Content.ReadAsByteArrayAsync().Result);
            // The content type is expected to follow the .pdf extension of the stored name.
            Assert.Equal("application/pdf", document.Content.Headers.ContentType.MediaType);
            // Trim('"') is needed because the header may carry the file name in quotes.
            Assert.Equal("01-03-2024 080000.pdf", document.Content.Headers.ContentDisposition.FileName.Trim('"'));

            HttpResponseMessage attachment = _service.Send(HttpMethod.Get, "api/correspondencefiles/GetEmailAttachmentFile/REL2DOC/2/5/terms/txt");
            Assert.Equal(HttpStatusCode.OK, attachment.StatusCode);
            Assert.Equal("Terms for P001", attachment.Content.ReadAsStringAsync().Result);
            Assert.Equal("terms.txt", attachment.Content.Headers.ContentDisposition.FileName.Trim('"'));
        }

        [Fact]
        public void UploadedDocumentIsRecordedAndDownloadedBack()
        {
            RelationsDataSet("REL2UP");
            // The upload is a multipart form with the part named "file"; the posted file name
            // becomes the record's Subject.
            var upload = new MultipartFormDataContent();
            var file = new ByteArrayContent(Encoding.UTF8.GetBytes("signed lease"));
            file.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
            upload.Add(file, "file", "lease.txt");

            // The route holds person type, customer code, employee, day (yyyyMMdd) and time
            // (yyyyMMddHHmmss). Send returns the raw message, so its JSON body is parsed by hand.
            HttpResponseMessage response = _service.Send(HttpMethod.Post, "api/correspondencefiles/SaveDocumentFile/REL2UP/0/C007/ann/20240402/20240402093000", upload);
            JToken saved = JToken.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.True((bool)saved["RequestSuccessful"]);
            int id = (int)saved["NewRecordID"];

            // Single() also checks that the upload made exactly one record for this customer.
            JToken record = _service.Get("api/correspondence/REL2UP/0/C007")["CorrespondenceModelList"].Single();
            Assert.Equal(id, (int)record["ID"]);
            Assert.Equal("lease.txt", (string)record["Subject"]);
            Assert.Equal(3, (int)record["CorrespondenceType"]);
            Assert.Equal("ann", (string)record["Employee"]);
            // Only the extension is fixed. The stored name is chosen by the service, so the
            // download below uses the ID rather than a predicted name.
            Assert.EndsWith(".txt", (string)record["FileName"]);

            HttpResponseMessage document = _service.Send(HttpMethod.Get, "api/correspondencefiles/GetDocumentFile/REL2UP/0/" + id + "/");
            Assert.Equal(HttpStatusCode.OK, document.StatusCode);
            Assert.Equal("signed lease", document.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void TaskListFiltersByStatusAndDuePeriod()
        {
            RelationsDataSet("REL2FILT");
            // Posts a task for user 4 unless told otherwise and returns its new ID. TaskStarted is
            // set independently of the status text, which the grouping below depends on.
            int Task(string status, bool started, string due, int user = 4) => (int)_service.Call(HttpMethod.Post, "api/scheduledtasks/REL2FILT",
                new { ID = 0, Description = status, StatusTextValue = status, TaskStarted = started, TaskDueDateString = due, ZalvoviaUserID = user })["NewRecordID"];
            int completed = Task("Completed", true, "20240305");
            int inProgress = Task("In Progress", true, "20240302");
            int scheduled = Task("Scheduled", false, "20240301");
            int blankNotStarted = Task("", false, "20240310");
            int blankStarted = Task("", true, "20240304");
            int unknown = Task("Waiting", true, "20240303");
            // Same status and due day as another task, but for user 5. The list route asks for
            // user 4, so this task must never appear.
            Task("Scheduled", false, "20240301", user: 5);

            // The period is "from/to", each yyyyMMdd or "none", and the last segment is false.
            int[] Ids(string period, int status) => _service.Get("api/scheduledtasks/REL2FILT/4/" + period + "/" + status + "/false")
                ["ScheduledTaskModelList"].Select(t => (int)t["ID"]).ToArray();
            // With no filter the list comes in due-date order, not creation order; the due days of
            // the month here run 1, 2, 3, 4, 5, 10.
            Assert.Equal(new[] { scheduled, inProgress, unknown, blankStarted, completed, blankNotStarted }, Ids("none/none", -1));
            // Group 0 takes "Scheduled", an unknown status text, and a blank status on a started
            // task.
            Assert.Equal(new[] { scheduled, unknown, blankStarted }, Ids("none/none", 0));
            Assert.Equal(new[] { inProgress }, Ids("none/none", 1));
            // Group 2 takes "Completed" and a blank status on a task not started, so a blank
            // status is sorted into a group by TaskStarted.
            Assert.Equal(new[] { completed, blankNotStarted }, Ids("none/none", 2));
            // Both bounds are inclusive: due days 2 to 4 keep all three tasks due on those days.
            Assert.Equal(new[] { inProgress, unknown, blankStarted }, Ids("20240302/20240304", -1));
            // "none" as the to-bound leaves the end open, so from day 5 on gives the tasks due on
            // days 5 and 10.
            Assert.Equal(new[] { completed, blankNotStarted }, Ids("20240305/none", -1));
            // Status and period combine: group 0 with due day at most 4 still keeps all three,
            // since each of them is due by day 4.
            Assert.Equal(new[] { scheduled, unknown, blankStarted }, Ids("none/20240304", 0));
        }

        [Fact]
        public void RefusalsForMissingDataSetOtherClientKindMissingRecordOrFileAndMisplacedIDs()
        {
            RelationsDataSet("REL2ERR");
            // Made with kind 1 instead of 2, so the dataset exists but is not one these endpoints
            // serve.
            _service.CreateDataSet("REL2PROP", 1, 0, true);
            const string notFound = "Dataset does not exist.";
            const string relationsOnly = "The requested operation is only supported for Zalvovia Relations datasets.";
            // For both an unknown code and the other kind, every endpoint must give the same error
            // text. Get routes put it inside Response; post and put give it at the top level.
            foreach (var (code, error) in new[] { ("REL2NONE", notFound), ("REL2PROP", relationsOnly) })
            {
                Assert.Equal(error, (string)_service.Get("api/scheduledtasks/" + code + "/4/none/none/-1/false")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Get("api/scheduledtasks/" + code + "/1/false/")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Call(HttpMethod.Post, "api/scheduledtasks/" + code, new { ID = 0 })["ResponseError"]);
                Assert.Equal(error, (string)_service.Call(HttpMethod.Put, "api/scheduledtasks/" + code + "/1", new { ID = 1 })["ResponseError"]);
                Assert.Equal(error, (string)_service.Get("api/correspondence/" + code + "/0/C001")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Get("api/correspondence/GetTextFileCorrespondence/" + code + "/0/1/false")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Get("api/correspondence/GetSMSFileCorrespondence/" + code + "/0/1")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Get("api/correspondence/GetEmailFileCorrespondence/" + code + "/0/C001/1")["Response"]["ResponseError"]);
                Assert.Equal(error, (string)_service.Call(HttpMethod.Post, "api/correspondence/SaveTextFileCorrespondence/" + code + "/0/C001",
                    new { CorrespondenceRecord = new { ID = 0 }, FileContents = "x" })["ResponseError"]);
                Assert.Equal(error, (string)JToken.Parse(_service.Send(HttpMethod.Post, "api/correspondencefiles/SaveDocumentFile/" + code + "/0/C001/ann/20240402/20240402093000",
                    new MultipartFormDataContent()).Content.ReadAsStringAsync().Result)["ResponseError"]);
            }
            // The post refused for the other kind must not have written a task.
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_REL2PROP", "SELECT COUNT(*) FROM Schedule")));

            // The other-kind dataset gets a correspondence folder and files anyway, so the 404s
            // below come from the kind check and not from missing files.
            string folder = Path.Combine(_service.DataFolder, "corr_REL2PROP");
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            Directory.CreateDirectory(Path.Combine(folder, "Mail", "Attachments"));
            int propDoc = Correspondence("REL2PROP", false, "C001", "2024-03-01 08:00:00", "Document", "a.txt", "a.txt");
            File.WriteAllText(Path.Combine(folder, "Documents", "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "Mail", "Attachments", "1b.txt"), "b");
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetDocumentFile/REL2PROP/0/" + propDoc + "/").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetEmailAttachmentFile/REL2PROP/0/1/b/txt").StatusCode);
            // The file download routes answer with 404 instead of a JSON error, for an unknown
            // dataset as well.
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetEmailAttachmentFile/REL2NONE/0/1/b/txt").StatusCode);

            // A Relations dataset: a record that is not there, a record whose file is not there, a task that is not there.
            int noFile = Correspondence("REL2ERR", false, "C001", "2024-03-01 08:00:00", "Document", "gone.txt", "gone.txt");
            // Number 99 is in no table here. Only the unsuccessful flag is checked, not the error
            // text.
            Assert.False((bool)_service.Get("api/correspondence/GetTextFileCorrespondence/REL2ERR/0/99/false")["Response"]["RequestSuccessful"]);
            Assert.False((bool)_service.Get("api/correspondence/GetSMSFileCorrespondence/REL2ERR/2/99")["Response"]["RequestSuccessful"]);
            Assert.False((bool)_service.Get("api/correspondence/GetEmailFileCorrespondence/REL2ERR/0/C001/99")["Response"]["RequestSuccessful"]);
            // The row exists but its file does not. The error text starts with a fixed prefix, and
            // the rest is not checked.
            Assert.StartsWith("File not found: ", (string)_service.Get("api/correspondence/GetTextFileCorrespondence/REL2ERR/0/" + noFile + "/false")["Response"]["ResponseError"]);
            Assert.StartsWith("File not found: ", (string)_service.Get("api/correspondence/GetEmailFileCorrespondence/REL2ERR/0/C001/" + noFile)["Response"]["ResponseError"]);
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetDocumentFile/REL2ERR/0/" + noFile + "/").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetDocumentFile/REL2ERR/0/99/").StatusCode);
            // No attachment file matches number 1 with the name "none", so the answer is 404.
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.Get, "api/correspondencefiles/GetEmailAttachmentFile/REL2ERR/2/1/none/txt").StatusCode);
            // A missing task ID gets an error that names the ID.
            Assert.Equal("Schedule record with id 99 not found.", (string)_service.Get("api/scheduledtasks/REL2ERR/99/false/")["Response"]["ResponseError"]);

            // A new task must not carry an ID, an existing one must, and an update of a task that is not there changes nothing.
            Assert.Equal("New scheduled task must not contain an ID.", (string)_service.Call(HttpMethod.Post, "api/scheduledtasks/REL2ERR", new { ID = 3 })["ResponseError"]);
            // For an update, an ID of 0 counts as no ID.
            Assert.Equal("Existing scheduled task must contain an ID.", (string)_service.Call(HttpMethod.Put, "api/scheduledtasks/REL2ERR/0", new { ID = 0 })["ResponseError"]);
            // Updating a task that is not there reports failure instead of creating the task.
            Assert.False((bool)_service.Call(HttpMethod.Put, "api/scheduledtasks/REL2ERR/99", new { ID = 99 })["RequestSuccessful"]);
            // None of the refused posts and puts above wrote a task.
            Assert.Equal(0, Convert.ToInt32(_service.Sql("DS_REL2ERR", "SELECT COUNT(*) FROM Schedule")));
        }
    }
}
