/*
 * Starts one SqlServerStandIn server on a free loopback port over a new temporary data folder,
 * builds the settings database from its script, and starts the app from a copied Web.config whose
 * handler backs Client. The steps run in order: the run command creates the settings database
 * before serve opens the folder, and the seed rows are inserted through Sql only once the server
 * listens. Tests then reach the app through RequestToken, Send, Call and Get, which share one
 * cached bearer token, and add datasets with CreateDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// One running service for all tests: the SQL Server stand-in on a free port with a fresh data folder, the settings
    /// database made from 003's schema script, and the app started once through the host (AppHost.Start).
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// The constructor writes these values into the settings database, and RequestToken uses
        /// them as defaults, so a test can change one argument to get one refusal.
        /// </summary>
        public const string ClientId = "mobile-app";
        public const string ClientSecret = "client-secret";
        public const string ApiPassword = "api-password";
        public const string DeviceId = "device-1";

        private readonly Process _sqlServer;
        public readonly string Root;
        public readonly string DataFolder;
        public readonly int SqlPort;
        public readonly HttpClient Client;

        public ServiceFixture()
        {
            Root = FindRoot();
            DataFolder = Path.Combine(Path.GetTempPath(), "obrofen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            SqlPort = FreePort();

            RunStandIn("run", DataFolder, "ObroFenSettings", Path.Combine(Root, "ObroFen", "Database", "SettingsDB.sql"));
            _sqlServer = StartStandIn("serve", SqlPort.ToString(), DataFolder);

            string config = Path.Combine(DataFolder, "Web.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(Root, "ObroFen", "Web.config"))
                .Replace("127.0.0.1,14330", "127.0.0.1," + SqlPort));
            // Requests go through the handler that AppHost.Start returns, and BaseAddress lets
            // tests pass relative paths such as api/test.
            Client = new HttpClient(ObroFenHost.AppHost.Start(config)) { BaseAddress = new Uri("https://localhost/") };

            Sql("ObroFenSettings", "INSERT INTO ZalvoviaClients (ClientID, ClientSecret) VALUES (@p0, @p1)", ClientId, ClientSecret);
            Sql("ObroFenSettings", "INSERT INTO Parameters (AuthPassword) VALUES (@p0)", ApiPassword);
            Sql("ObroFenSettings", "INSERT INTO ZalvoviaAPIUsers (DeviceID, Name, Surname) VALUES (@p0, 'Test', 'Device')", DeviceId);
        }

        /// <summary>
        /// Walks up from the folder holding the test binaries until it finds one with an ObroFen
        /// subfolder, and uses that folder as the root for the scripts, Web.config and the
        /// SqlServerStandIn build.
        /// </summary>
        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "ObroFen"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port, and the listener is
        /// stopped at once so the SQL server process can bind that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private ProcessStartInfo StandInStart(params string[] args)
        {
            // Of all SqlServerStandIn.dll files at any depth under the bin folder, the most
            // recently written one runs, and First throws if none has been built.
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "SqlServer", "bin"), "SqlServerStandIn.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            // Each argument is wrapped in double quotes so that a path containing spaces reaches
            // the process as a single argument.
            return new ProcessStartInfo("dotnet", "\"" + dll + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
        }

        /// <summary>Runs a script file against a database of the data folder through the stand-in's run command.</summary>
        public void RunStandIn(params string[] args)
        {
            using var process = Process.Start(StandInStart(args));
            // Both streams are read to their end before the exit code is checked, so a failing
            // script's messages end up in the exception text.
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0) throw new InvalidOperationException("stand-in " + string.Join(" ", args) + ": " + output);
        }

        private Process StartStandIn(params string[] args)
        {
            var process = Process.Start(StandInStart(args));
            string line;
            // Reads lines until one contains "listening", and a null line means the output ended
            // before the server was ready.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) throw new InvalidOperationException("stand-in did not start: " + process.StandardError.ReadToEnd());
            return process;
        }

        public string ConnectionString(string database) =>
            $"Data Source=127.0.0.1,{SqlPort};Initial Catalog={database};User ID=obrofen;Password=obrofen";

        /// <summary>Runs one statement with values bound as @p0, @p1, ...; returns the first column of the first row.</summary>
        public object Sql(string database, string sql, params object[] values)
        {
            using var connection = new SqlConnection(ConnectionString(database));
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            // A parameter whose value is null would count as not supplied, so null is sent as
            // DBNull.Value.
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            // Returns null for statements that produce no rows, such as the constructor's inserts,
            // and returns the inserted value when the statement has an OUTPUT clause.
            return command.ExecuteScalar();
        }

        public HttpResponseMessage RequestToken(string deviceId = DeviceId, string password = ApiPassword,
            string clientSecret = ClientSecret, string scheme = "https")
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = deviceId, ["password"] = password,
                ["client_id"] = ClientId, ["client_secret"] = clientSecret
            });
            // The absolute URL overrides BaseAddress so that a test can make the request over
            // http.
            return Client.PostAsync(scheme + "://localhost/token/", form).Result;
        }

        /// <summary>
        /// Registers a dataset in the settings database and makes its own database from 002's
        /// schema script; the dataset's correspondence folder lies in the data folder. Returns the dataset ID.
        /// </summary>
        public int CreateDataSet(string code, int zalvoviaClientID, int thirdPartyInterface, bool usesZalvovia, string pastelPath = "")
        {
            // Example: code "A1" gives database DS_A1 and correspondence folder
            // DataFolder/corr_A1/, with a trailing slash.
            string database = "DS_" + code;
            RunStandIn("run", DataFolder, database, Path.Combine(Root, "SeldeMex", "Database", "ZalvoviaDB.sql"));
            string correspondencePath = Path.Combine(DataFolder, "corr_" + code) + "/";
            Directory.CreateDirectory(correspondencePath);
            // The row points back at the same server port and database with fixed credentials and
            // page sizes of 2, and OUTPUT INSERTED makes Sql return the new ID.
            int id = Convert.ToInt32(Sql("ObroFenSettings",
                "INSERT INTO ZalvoviaDataSets (DataSetCode, DataSetName, UsesZalvovia, ZalvoviaClientID, ThirdPartyInterface, " +
                "PastelPath, CorrespondencePath, CustomersPageSize, SuppliersPageSize, ProspectPageSize, ServerName, DatabaseName, " +
                "ServerUser, ServerPass) OUTPUT INSERTED.ZalvoviaDataSetID VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 2, 2, 2, @p7, @p8, 'obrofen', 'obrofen')",
                code, code + " dataset", usesZalvovia, zalvoviaClientID, thirdPartyInterface, pastelPath, correspondencePath,
                "127.0.0.1," + SqlPort, database));
            return id;
        }

        private string _token;

        /// <summary>A bearer token for the test device, asked for once.</summary>
        public string Token => _token ??= (string)JObject.Parse(RequestToken().Content.ReadAsStringAsync().Result)["access_token"];

        /// <summary>
        /// A null token falls back to the cached Token, so every request sent from here carries an
        /// Authorization header, and tests that need no header use Client directly.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null, string token = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token ?? Token);
            return Client.SendAsync(request).Result;
        }

        /// <summary>GET with the test device's token; the JSON answer.</summary>
        public JToken Get(string path) => Call(HttpMethod.Get, path);

        /// <summary>A call with the test device's token and, if given, a JSON body; the JSON answer.</summary>
        public JToken Call(HttpMethod method, string path, object body = null)
        {
            HttpContent content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // The answer is parsed as JSON whatever the status code, so a body that is not JSON
            // makes JToken.Parse throw.
            return JToken.Parse(Send(method, path, content).Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            // Each cleanup step catches its own exception, so a failed kill does not stop the
            // folder from being deleted.
            try { _sqlServer.Kill(); } catch (Exception) { }
            try { Directory.Delete(DataFolder, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// xUnit makes one ServiceFixture for every test class marked [Collection("service")], disposes
    /// it after the last of them, and runs those classes one after another.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
