/*
 * Tests ClientServicesConfigClass against the ClientServicesConfig.xml in the folder
 * TestEnvironment.UseFreshConfigFolder gives each test. Each step writes through one instance and
 * reads back through a new one, so every assertion sees what the file holds rather than what an
 * instance kept. One test adds, edits and deletes an entry and checks its passwords are not in the
 * file as plain text yet come back deciphered. One writes the XML by hand to check the defaults
 * and database kinds the loader fills in, and one checks that saving a hosted entry posts it to
 * that entry's own Web API.
 */
using System;
using System.IO;
using System.Linq;
using ClientServicesConfigLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs in the xUnit collection named EventLog, whose tests do not run in parallel with one
    /// another.
    /// </summary>
    [Collection("EventLog")]
    public class ClientServicesConfigTests
    {
        [Fact]
        public void AddEditDeleteRoundTripKeepsSecretsEnciphered()
        {
            // The returned folder is where the class reads and writes ClientServicesConfig.xml, as
            // the reads of that path below rely on.
            var folder = TestEnvironment.UseFreshConfigFolder();
            var config = new ClientServicesConfigClass();
            // The arguments are positional; only the third, the SFTP password, is checked again
            // below, through db.SFTPPassword.
            var zalsaZo = new ZalsaZoConfiguration("sftp.local", "sftpuser", "sftppass", "", "in", "out", "leave", "", "", "", 3600, 3600);
            // AddToDbList saves at once, so the file read next already holds this entry; dbsecret,
            // commonsecret, apisecret and sftppass are the plain values the reload must give back.
            config.AddToDbList("Payroll A", DbTypeEnum.Valbedor, "WebApi,Sbr", "", "127.0.0.1", "Valbedor", "sa", "dbsecret",
                "Common", "127.0.0.1", "sa", "commonsecret", null, "6f1c2a34-1d2e-4f50-9a7b-0c1d2e3f4a5b", "apiuser", "apisecret",
                "http://127.0.0.1:9/", "http://127.0.0.1:9/hub", "", "", "", 60, 600, 60, 60, 600, false, zalsaZo,
                new SbrConfiguration { MaxRetries = 5, RetrySeconds = 30 });

            var written = File.ReadAllText(Path.Combine(folder, "ClientServicesConfig.xml"));
            // Only the database and API passwords are checked as absent from the text; the others
            // are checked only on the way back.
            Assert.DoesNotContain("dbsecret", written);
            Assert.DoesNotContain("apisecret", written);

            // A new instance loads the file again, and Single fails unless exactly one entry was
            // written.
            var db = new ClientServicesConfigClass().DbListArray.Single();
            Assert.Equal(DbTypeEnum.Valbedor, db.DbType);
            Assert.Equal("dbsecret", db.DbPassword);
            Assert.Equal("commonsecret", db.CommonDbPassword);
            Assert.Equal("apiuser", db.ApiConnection.UserName);
            Assert.Equal("apisecret", db.ApiConnection.Password);
            Assert.Equal("sftppass", db.SFTPPassword);
            Assert.Equal(5, db.SbrConfig.MaxRetries);

            var reloaded = new ClientServicesConfigClass();
            // Edits by the id the load gave, changing the kind to FenteVik and the database
            // password; the API key is passed back unchanged from the loaded entry.
            reloaded.EditFromDbList(db.DbListId, "Payroll A", DbTypeEnum.FenteVik, "WebApi", "c:\\payroll.mdb", "", "", "", "newsecret",
                "", "", "", "", null, db.ApiConnection.ApiKey, "apiuser", "apisecret", "http://127.0.0.1:9/", "", "", "", "",
                60, 600, 60, 60, 600, false, "", "", "", "", "", "", "", "", "", "", 3600, 3600, new SbrConfiguration());
            // Read again from disk, the edit must have replaced the entry rather than added one,
            // or Single throws.
            db = new ClientServicesConfigClass().DbListArray.Single();
            Assert.Equal(DbTypeEnum.FenteVik, db.DbType);
            Assert.Equal("newsecret", db.DbPassword);

            var last = new ClientServicesConfigClass();
            // Deleting through yet another fresh instance must leave the file with no entries.
            last.DeleteFromDbList(db.DbListId);
            Assert.Empty(new ClientServicesConfigClass().DbListArray);
        }

        [Fact]
        public void ReadingFillsDefaultsAndMapsTheDatabaseKind()
        {
            var folder = TestEnvironment.UseFreshConfigFolder();
            // Enciphered with the Blowfish key the loader deciphers DBPassword with; the
            // DbPassword assertion below passes only if the two keys match.
            var password = new Blowfish("hardcodedkey").EncipherToHexString("dbsecret");
            // Two hand-written entries that leave out most elements: the first has an empty
            // IntegrationTypes and no audit webhook interval, the second sets that interval to 0
            // and has no password at all.
            File.WriteAllText(Path.Combine(folder, "ClientServicesConfig.xml"),
                "<NewDataSet><DBList><DBListId>1</DBListId><DBDescription>Payroll A</DBDescription><DBType>Valbedor</DBType>" +
                "<IntegrationTypes></IntegrationTypes><DBPassword>" + password + "</DBPassword>" +
                "<IntervalEmployeeChangesSeconds>60</IntervalEmployeeChangesSeconds><IntervalRefreshSettingsSeconds>600</IntervalRefreshSettingsSeconds>" +
                "<IntervalCheckPayrollSeconds>60</IntervalCheckPayrollSeconds><IntervalCheckLeaveSeconds>60</IntervalCheckLeaveSeconds>" +
                "<ExtraLogging>false</ExtraLogging></DBList>" +
                "<DBList><DBListId>2</DBListId><DBType>FenteVik</DBType><IntegrationTypes>WebApi</IntegrationTypes>" +
                "<IntervalEmployeeChangesSeconds>60</IntervalEmployeeChangesSeconds><IntervalRefreshSettingsSeconds>600</IntervalRefreshSettingsSeconds>" +
                "<IntervalCheckPayrollSeconds>60</IntervalCheckPayrollSeconds><IntervalCheckLeaveSeconds>60</IntervalCheckLeaveSeconds>" +
                "<ExtraLogging>true</ExtraLogging><IntervalCheckAuditWebhookSeconds>0</IntervalCheckAuditWebhookSeconds></DBList></NewDataSet>");

            var dbs = new ClientServicesConfigClass().DbListArray;

            var sql = dbs[0];
            Assert.Equal("dbsecret", sql.DbPassword);
            // An empty IntegrationTypes is read as WebAPI.
            Assert.Equal(IntegrationTypeEnum.WebAPI.ToString(), sql.IntegrationTypes);
            // Elements left out take defaults: 600 seconds for the trans import check, 3 retries
            // 120 seconds apart for Sbr, and 60 seconds for the audit webhook check.
            Assert.Equal(600, sql.IntervalCheckTransImportSeconds);
            Assert.Equal(3, sql.SbrConfig.MaxRetries);
            Assert.Equal(120, sql.SbrConfig.RetrySeconds);
            Assert.Equal(60, sql.IntervalCheckAuditWebhookSeconds);
            // The service's SQL Server gates test these names: they are the kind the loader gives.
            Assert.Equal(DbTypeEnum.SqlDatabase, sql.DbType);
            // This and the SqlDatabase check both pass only while SqlDatabase and Reader are the
            // same enum value, the one the stored Valbedor kind loads as.
            Assert.Equal(DbTypeEnum.Reader, sql.DbType);

            var access = dbs[1];
            Assert.Equal(DbTypeEnum.WePortal, access.DbType);
            // An audit webhook interval written as 0 is read as 60, the same as one left out.
            Assert.Equal(60, access.IntervalCheckAuditWebhookSeconds);
            // FenteVik loads as WePortal, which must be a different value from Payroll.
            Assert.NotEqual(DbTypeEnum.Payroll, access.DbType);
        }

        [Fact]
        public void AHostedConfigIsPostedToTheSavedDatabasesOwnWebApi()
        {
            var folder = TestEnvironment.UseFreshConfigFolder();
            // Two listeners that answer 200 and record each request; each database points its API
            // and hub URLs at its own listener.
            using (var first = new TestWebApi(TestWebApi.Reply(200)))
            using (var second = new TestWebApi(TestWebApi.Reply(200)))
            {
                // Order matters: Payroll A is saved while the file is not yet hosted, Payroll B
                // after the flag has been turned on.
                foreach (var database in new[] { Tuple.Create("Payroll A", first), Tuple.Create("Payroll B", second) })
                {
                    var url = database.Item2.Url;
                    new ClientServicesConfigClass().AddToDbList(database.Item1, DbTypeEnum.Valbedor, "WebAPI", "", "127.0.0.1", database.Item1, "sa", "dbsecret",
                        "", "", "", "", null, Guid.NewGuid().ToString(), "apiuser", "apisecret", url, url, "", "", "",
                        60, 600, 60, 60, 600, false, new ZalsaZoConfiguration("", "", "", "", "", "", "", "", "", "", 3600, 3600), new SbrConfiguration());
                    // Hosted from here on: saving the second database posts its connection.
                    var file = Path.Combine(folder, "ClientServicesConfig.xml");
                    // The second AddToDbList then runs with a hosted configuration already in the
                    // file; the Replace does nothing unless the file holds exactly
                    // <IsHosted>False</IsHosted>.
                    File.WriteAllText(file, File.ReadAllText(file).Replace("<IsHosted>False</IsHosted>", "<IsHosted>True</IsHosted>"));
                }

                // Nothing reaches the first API: it was saved while not hosted, and the second
                // save posts only to the second entry's URL.
                Assert.Empty(first.Requests);
                // Exactly one request reaches /api/ClientServerConnection, and its body names the
                // entry being saved.
                Assert.Equal("/api/ClientServerConnection", second.Requests.Single().PathAndQuery);
                Assert.Contains("Payroll B", second.Requests.Single().Body);
            }
        }
    }
}
