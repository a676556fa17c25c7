/*
 * Drives the EllaLor service in two ways. Command-line switches run the built executable under
 * Mono as a child process, and each run is judged by its exit code and the event-log text it
 * leaves. The service class is built in process and reached through reflection on its private
 * members. ServiceWith gives each in-process test a fresh event log, a fresh config folder and one
 * registered database, so SignalR dispatch, the webhook gate and the SFTP upload can be called
 * directly against it. The last tests call the static mappers and the audit parser with hand-built
 * rows and views.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AccessAtoGateway;
using ClientServicesConfigLib;
using EllaLor;
using EllaLor.Util;
using SignalRCore;
using SignalRHub;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// EllaLor.exe as its command line starts it (a process of its own, since every start ends in
    /// Environment.Exit), and the service's SignalR dispatch and webhook gate in process.
    /// </summary>
    [Collection("EventLog")]
    public class EllaLorTests
    {
        /// <summary>
        /// Private instance members are reached through reflection with these flags; the static
        /// _config field needs Static instead, so it is looked up with its own flags.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Climbs three folders from the test output directory to the EllaLor project's Debug
        /// build, which must already exist; the same path also opens that build's app.config to
        /// find the gateway address.
        /// </summary>
        private static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "EllaLor", "bin", "Debug", "EllaLor.exe"));

        /// <summary>
        /// Runs EllaLor.exe under Mono with an event log of its own; gives the exit code and the
        /// text of the entries it wrote.
        /// </summary>
        private static Tuple<int, string> Run(params string[] args)
        {
            // Each run gets its own folder from NewFolder, used as both event log and working
            // directory, so only this run's entries are read back.
            var eventLog = TestEnvironment.NewFolder();
            // Arguments are joined with single spaces, so one argument such as SbrOptions can
            // carry many switches; only the executable path is quoted.
            var start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args))
            {
                // Mono writes its crash reports (the OLE DB finalizers of /sageapi) where the process runs.
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = eventLog
            };
            // The local event log type makes Mono write entries as files under this folder, which
            // is why they can be read back as *.log files below.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;
            // Lets Mono resolve file paths regardless of case and separator.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Both redirected streams are drained before WaitForExit, because a child blocked
                // on a full pipe would never exit.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                // Files are joined in order of last write time, so the entries read in the order
                // they were written; a missing folder yields empty text rather than an exception.
                var entries = Directory.Exists(eventLog)
                    ? string.Join("\n", Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText))
                    : "";
                return Tuple.Create(process.ExitCode, entries);
            }
        }

        /// <summary>
        /// Every switch /sbr needs for an AuthenticateCredential run except the gateway ones, which
        /// each test appends.
        /// </summary>
        private const string SbrOptions = "/option AuthenticateCredential /clientid 1 /environment Test /dbtype FenteVik /dbname payroll.mdb /bmsname Payroll /bmsvendor Vendor /bmsversion 1";

        [Fact]
        public void AnUnknownSwitchIsLoggedAndExitsOne()
        {
            // An unrecognised switch must fail before any work: exit code 1 and the
            // invalid-parameters entry.
            var run = Run("/nonsense");
            Assert.Equal(1, run.Item1);
            Assert.Contains("Invalid command line parameters.", run.Item2);
        }

        [Fact]
        public void SbrChecksItsOptionsAndTheAccessAtoGatewaysNeeds()
        {
            // With only /option, the other required switches are missing, so the run exits 1.
            Assert.Equal(1, Run("/sbr", "/option", "AuthenticateCredential").Item1);
            // The default gateway, LanneLia, needs a login.
            Assert.Contains("the LanneLia gateway requires login details", Run("/sbr", SbrOptions).Item2);

            // Picking AccessATO without the Common database and subscription switches logs both
            // requirements in one run, so both messages are checked against the same text.
            var noCommonDatabase = Run("/sbr", SbrOptions, "--gateway", "AccessATO");
            Assert.Equal(1, noCommonDatabase.Item1);
            Assert.Contains("The Access ATO gateway requires Common database details.", noCommonDatabase.Item2);
            Assert.Contains("requires softwaresubscriptionid", noCommonDatabase.Item2);

            // The gateway address comes from the executable's own config under its Test key, so
            // the fake server listens exactly where the child will call.
            var gatewayUri = System.Configuration.ConfigurationManager.OpenExeConfiguration(Exe).AppSettings.Settings["RequestURI.AccessATO.Test"].Value;
            // The server stays up until the child has exited and its log has been read.
            using (new AccessAtoGatewayServer(gatewayUri, TimeSpan.FromMinutes(60)))
            {
                // With the Common database, the subscription id and all four ids supplied, the run
                // must exit 0 and log completion.
                var run = Run("/sbr", SbrOptions, "/gateway AccessATO /cmndbserver 127.0.0.1 /cmndbname Common",
                    "/softwaresubscriptionid S1 /id1 client /id2 agent /id3 device /id4 secret");
                Assert.Equal(0, run.Item1);
                Assert.Contains("STP Process completed successfully", run.Item2);
            }
        }

        [Fact]
        public void SageApiSendsEachOptionToItsHost()
        {
            // Mono's OLE DB provider is not implemented: the options that read the Access file
            // first end there; the others first call the Web API, where nothing listens.
            var api = "--dbtype FenteVik --dbpath /nonexistent/payroll.mdb --apiuserid u --apipassword p --apikey k --apiurl http://127.0.0.1:9/ --batchid 1 --option ";
            // Port 9 on loopback is the API URL, so any option that reaches the Web API gets a
            // refused connection instead of a reply.
            foreach (var option in new[] { "ConnectApi", "SendLookups", "SendLeaveBalances", "SendPayAdvices", "SendEmployees" })
            {
                Assert.Contains("could not execute query", Run("/sageapi", api + option).Item2);
            }
            // GetLeaveApplication reaches the network first, so the refused connection shows up in
            // its log.
            Assert.Contains("Connection refused", Run("/sageapi", api + "GetLeaveApplication").Item2);
            // GetEmployees logs its own wrapper message instead of the socket error.
            Assert.Contains("Error for getting change employees FenteVik", Run("/sageapi", api + "GetEmployees").Item2);
            // An option outside the known set is logged with its name as given.
            Assert.Contains("MCS option not found: Bogus", Run("/sageapi", api + "Bogus").Item2);
            // With only dbtype and option, the missing switches make the run exit 1.
            Assert.Equal(1, Run("/sageapi", "--dbtype FenteVik --option ConnectApi").Item1);
        }

        /// <summary>
        /// Builds a service whose config holds one database. It clears the event log and config
        /// folder, adds one AddToDbList entry, then runs the private SetConfigDetails to load it
        /// into the static _config. The database returned is the single DbListArray entry, so
        /// Single throws if the config held anything else. apiUrl fills two positions of the entry.
        /// </summary>
        private static ClientServicesService ServiceWith(string integrationTypes, DbTypeEnum dbType, string apiUrl, out DbListTable database)
        {
            TestEnvironment.UseFreshEventLog();
            TestEnvironment.UseFreshConfigFolder();
            new ClientServicesConfigClass().AddToDbList("Payroll A", dbType, integrationTypes, "", "127.0.0.1", "Valbedor", "sa", "secret",
                "", "", "", "", null, "6f1c2a34-1d2e-4f50-9a7b-0c1d2e3f4a5b", "apiuser", "apisecret", apiUrl, apiUrl, "", "", "",
                60, 600, 60, 60, 600, false, new ZalsaZoConfiguration("", "", "", "", "", "", "", "", "", "", 3600, 3600), new SbrConfiguration());
            var service = new ClientServicesService();
            // SetConfigDetails fills the static _config that the next line reads.
            typeof(ClientServicesService).GetMethod("SetConfigDetails", Private).Invoke(service, null);
            // _config is a static field, so it is shared by every ClientServicesService in the
            // test process.
            database = ((ClientServicesConfigClass)typeof(ClientServicesService).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DbListArray.Single();
            return service;
        }

        [Fact]
        public void HubRequestsAreAnsweredByTokenAndTypeOverTheServicesConnection()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the hub
            // server can bind that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var hubUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            // The hub sends AddEditMultiplePaymentsForEmployees requests, and its Replies
            // collection gathers the service's answers.
            using (var hub = new SignalRHubServer(hubUrl, "AddEditMultiplePaymentsForEmployees"))
            {
                DbListTable database;
                // Only this first database takes SignalRHub; it is FenteVik, for which the hub's
                // request type is unsupported.
                var service = ServiceWith("WebAPI,SignalRHub", DbTypeEnum.FenteVik, hubUrl, out database);
                // A second database registers on the hub too, but takes no hub requests.
                new ClientServicesConfigClass().AddToDbList("Payroll B", DbTypeEnum.FenteVik, "WebAPI", "", "", "Payroll B", "", "", "", "", "", "", null,
                    Guid.NewGuid().ToString(), "apiuser", "apisecret", hubUrl, hubUrl, "", "", "", 60, 600, 60, 60, 600, false,
                    new ZalsaZoConfiguration("", "", "", "", "", "", "", "", "", "", 3600, 3600), new SbrConfiguration());
                // SetConfigDetails runs again so the service loads both databases before it
                // connects.
                typeof(ClientServicesService).GetMethod("SetConfigDetails", Private).Invoke(service, null);

                // Connecting makes the hub send one request per registered database, so two
                // replies are awaited.
                typeof(ClientServicesService).GetMethod("EnsureSignalRConnection", Private).Invoke(service, null);
                // Takes exactly two replies, waiting up to 30 seconds; if the token fires first,
                // GetConsumingEnumerable throws OperationCanceledException, so the test fails
                // instead of hanging.
                var replies = hub.Replies.GetConsumingEnumerable(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token).Take(2).ToList();
                // The connection is closed once both replies are in, while the hub is still
                // running.
                typeof(ClientServicesService).GetMethod("DisposeSignalRClient", Private).Invoke(service, null);

                // The reply carrying the first database's API key GUID is BadRequest, because the
                // request type is not supported for FenteVik.
                var unsupported = replies.Single(reply => reply.DatabaseToken == database.ApiConnection.ApiKeyGuid);
                Assert.Equal(HttpStatusCode.BadRequest, unsupported.ResponseStatusCode);
                Assert.Contains("Request type not supported for this DB type", unsupported.Response);
                // The other reply, for Payroll B, is InternalServerError with the unmatched-key
                // error.
                var unmatched = replies.Single(reply => reply != unsupported);
                Assert.Equal(HttpStatusCode.InternalServerError, unmatched.ResponseStatusCode);
                Assert.Equal("Error: ApiKey couldn't be matched by service", unmatched.InternalError);

                // The in-process service logs to the folder named by MONO_EVENTLOG_TYPE in this
                // process, read here without its local: prefix.
                var eventLog = string.Join("\n", Directory.GetFiles(Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.Contains("Connecting 2 DBs to SignalR Hub", eventLog);
                Assert.Contains("RequestType AddEditMultiplePaymentsForEmployees for DB type DbtypeFenteVik not supported by client service", eventLog);
                // The reply's message id must appear in the log, tying the log entry to the reply
                // the hub received.
                Assert.Contains("SentSignalRMessage=<" + unsupported.MessageId + ">", eventLog);
            }
        }

        [Fact]
        public void WebhookTargetsAreReadOnlyForTheSqlPayrollWithAValidWebApi()
        {
            // One active target with a callback URL and one inactive target; the fake API answers
            // status 200 with this list.
            var targets = "[{\"Name\":\"crm\",\"CallbackUrl\":\"http://127.0.0.1:9/\",\"IsActive\":true},{\"Name\":\"old\",\"IsActive\":false}]";
            using (var api = new TestWebApi(TestWebApi.Reply(200, targets)))
            {
                // Both gate methods are private instance members; isValidWebApiConfig is looked up
                // by its lower-case name.
                var refresh = typeof(ClientServicesService).GetMethod("RefreshWebhooksEnabled", Private);
                var isValidWebApiConfig = typeof(ClientServicesService).GetMethod("isValidWebApiConfig", Private);
                DbListTable database;

                // A database saved with no integration types loads as "WebAPI", which the gate takes.
                var service = ServiceWith("", DbTypeEnum.Valbedor, api.Url, out database);
                // Valbedor with the default WebAPI type passes the gate, so the refresh fetches
                // the webhook list and enables webhooks.
                Assert.True((bool)isValidWebApiConfig.Invoke(service, new object[] { database }));
                refresh.Invoke(service, new object[] { database });
                Assert.True(database.WebhooksEnabled);
                // Exactly one request was made, to /api/Webhooks.
                Assert.Equal("/api/Webhooks", api.Requests.Single().PathAndQuery);

                // The same fake API serves both cases, so its request count carries over from the
                // first case.
                service = ServiceWith("WebAPI", DbTypeEnum.FenteVik, api.Url, out database);
                refresh.Invoke(service, new object[] { database });
                Assert.False(database.WebhooksEnabled);
                // FenteVik stays disabled without asking the API: the count is still the one
                // request from the Valbedor case.
                Assert.Single(api.Requests);
            }
        }

        [Fact]
        public void PayAdvicesWhoseIndexFailsToUploadAreNotTakenAsSent()
        {
            DbListTable database;
            // Only ZalsaZo is set on this database.
            var service = ServiceWith("ZalsaZo", DbTypeEnum.FenteVik, "", out database);
            using (var server = new SftpServer())
            {
                // Points at the local SFTP server with its port, user name and key path; "missing"
                // names a folder the server does not have.
                var sftp = new RalreNo.ZalsaZoSftpContext("127.0.0.1:" + server.Port, server.UserName, "", server.KeyPath, "missing", "", "", "", "", "");

                // No payslips, so only the index CSV is sent, to a folder the server lacks.
                var failure = Assert.Throws<TargetInvocationException>(() => typeof(ClientServicesService).GetMethod("UploadPDFToSftp")
                    .Invoke(service, new object[] { database, new List<PDFExportView>(), sftp, "missing", 1, 1 }));
                Assert.Contains("CSV Mapping", failure.InnerException.Message);
            }
        }

        [Fact]
        public void AuditRowsAreGroupedByTheirEmployeeAndAllRaiseTheWatermark()
        {
            var warnings = new List<string>();
            // The watermark starts at 5 and is passed by ref; each row's first column is its audit
            // id.
            long watermark = 5;
            var rows = new List<object[]>
            {
                new object[] { 7L, " _iptblEmployee ", "12", "cSurname", "Payroll", "admin", new DateTime(2026, 1, 2), "Smith", 12 },
                new object[] { 9L, "_iptblEmpBank", "40", "cAccount", null, "admin", null, null, null },
                new object[] { 8L, "_iptblEmpSuper", "3", "cFund", "Payroll", "admin", new DateTime(2026, 1, 3), "X", 12 },
            };

            // Warnings are collected through warnings.Add so they can be counted afterwards.
            var groups = AuditRowParser.GroupAuditRowsByEmployee(rows, ref watermark, warnings.Add);

            // 9 is the highest of 7, 9 and 8, so the watermark follows the largest id, not the
            // last row, and the skipped row still counts.
            Assert.Equal(9, watermark);
            // The _iptblEmpSuper row is keyed by its last column, 12, not by its third column, 3,
            // so both valid rows share key "12".
            Assert.Equal(new[] { "12" }, groups.Keys.ToArray());
            // Rows keep input order within the group, and the padded table name comes back
            // trimmed.
            Assert.Equal(new[] { "_iptblEmployee", "_iptblEmpSuper" }, groups["12"].Select(e => e.TableName).ToArray());
            // Row 9, with its null fields, yields one warning naming its audit id and no group
            // entry.
            Assert.Contains("iEvodAuditID=9", warnings.Single());
        }

        [Fact]
        public void WeMappingReadsFenteVikCodesByDescription()
        {
            EvlaVo.McsSaExitCode exitCode;
            var employees = WeDataMapper.MapWeEmployeeToEmployeeView(new List<WeEmployeeDetailView> { new WeEmployeeDetailView { EmployeeNo = "E1", Gender = "F",
                WeEmployeeAllowance = new List<WeEmployeeAllowanceView>(), WeEmployeeBank = new List<WeEmployeeBankView>(),
                WeEmployeeLeave = new List<WeEmployeeLeaveView>(), WeEmployeeSuper = new List<WeEmployeeSuperView>() } }, out exitCode);
            // Gender code F maps to the description Female; ToValbedor goes the other way, from
            // Male to M.
            Assert.Equal("Female", employees.Single().Gender);
            Assert.Equal("M", EmployeeEnums.ToValbedor<EmployeeEnums.EWeGender>("Male"));

            var super = new EmployeeSuperContView();
            // A DateTime.MinValue join date is read as no date, while a real OutDate passes
            // through; the description "Salary Sacrifice" becomes the code form without the space.
            WeDataMapper.MapWeSubSuperView(new WeEmployeeSuperView { EmployeeNo = "E1", ContributionType = "Salary Sacrifice", JoinDate = DateTime.MinValue, OutDate = new DateTime(2025, 6, 30) }, super, out exitCode);
            Assert.Equal(EvlaVo.McsSaExitCode.OK, exitCode);
            Assert.Equal("SalarySacrifice", super.ContributionType);
            Assert.Null(super.DateJoined);
            Assert.Equal(new DateTime(2025, 6, 30), super.DateTerminated);

            var unknown = new EmployeeSuperContView();
            // A contribution type given in code form instead of its description matches nothing:
            // ContributionType stays null and ContributionCode becomes empty.
            WeDataMapper.MapWeSubSuperView(new WeEmployeeSuperView { ContributionType = "SalarySacrifice" }, unknown, out exitCode);
            Assert.Null(unknown.ContributionType);
            Assert.Equal(string.Empty, unknown.ContributionCode);
        }
    }
}
