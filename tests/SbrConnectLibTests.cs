using System;
using System.Collections.Generic;
using System.Reflection;
using AccessAtoGateway;
using ClientServicesConfigLib;
using SbrConnectLib;
using SbrConnectUtilsLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Access ATO Gateway stand-in listens where the tests' App.config points the gateway for
    /// environment "Test" (RequestURI.AccessATO.Test); one test at a time uses it.
    /// </summary>
    [Collection("EventLog")]
    public class SbrConnectLibTests
    {
        private static LanneLiaParameters AagParameters(string id1 = "client")
        {
            return new LanneLiaParameters
            {
                Option = ProcessingOption.AuthenticateCredential, Gateway = SbrGateway.AccessATO, Environment = "Test",
                DbType = DbTypeEnum.FenteVik.ToString(), DbName = "payroll.mdb", FileName = "",
                id1 = id1, id2 = "agent", id3 = "device", id4 = "secret"
            };
        }

        /// <summary>
        /// The listener uses the same RequestURI the client resolves, and tokenMinutes sets the
        /// lifetime of each token it issues.
        /// </summary>
        private static AccessAtoGatewayServer StartGateway(int tokenMinutes)
        {
            return new AccessAtoGatewayServer(AagParameters().RequestURI, TimeSpan.FromMinutes(tokenMinutes));
        }

        [Fact]
        public void AuthenticateCredentialOnboardsAndSucceeds()
        {
            using (StartGateway(60))
            {
                var logs = new List<string>();
                var workflow = new AagWorkflow(AagParameters());
                workflow.progLogs += logs.Add;

                Assert.Equal(McsExitCodes.Success, workflow.ProcessRequest());
                Assert.Empty(logs);
                // The issued token has three dot-separated segments, as a JSON Web Token does.
                Assert.Equal(3, AagAuthentication.GetToken(AagParameters()).Split('.').Length);
            }
        }

        [Fact]
        public void TokenIsRefreshedWithinFifteenMinutesOfItsExpiry()
        {
            // Both helpers are private and static, so reflection reaches them, and Invoke passes
            // null as the target.
            var needsRefreshing = typeof(AagAuthentication).GetMethod("TokenNeedsRefreshing", BindingFlags.NonPublic | BindingFlags.Static);
            var refresh = typeof(AagAuthentication).GetMethod("GetRefreshedToken", BindingFlags.NonPublic | BindingFlags.Static);

            using (StartGateway(60))
            {
                // A token with 60 minutes left is outside the 15-minute window, so no refresh is
                // due.
                Assert.False((bool)needsRefreshing.Invoke(null, new object[] { AagAuthentication.GetToken(AagParameters()) }));
            }
            using (StartGateway(10))
            {
                var p = AagParameters();
                var token = AagAuthentication.GetToken(p);
                // A 10-minute token is already inside the window.
                Assert.True((bool)needsRefreshing.Invoke(null, new object[] { token }));

                // The secret is passed as AagCrypt.HashAndHex of id4, after the connection, the
                // token and the other three ids, and a new token must come back.
                var refreshed = (string)refresh.Invoke(null, new object[] { new AagConnect(p.RequestURI), token, p.id1, p.id2, p.id3, AagCrypt.HashAndHex(p.id4) });
                Assert.NotEqual(token, refreshed);
            }
        }

        [Fact]
        public void RefusedOnboardingEndsUnauthorised()
        {
            using (StartGateway(60))
            {
                var logs = new List<string>();
                var workflow = new AagWorkflow(AagParameters(id1: ""));
                workflow.progLogs += logs.Add;

                Assert.Equal(McsExitCodes.UnauthorisedError, workflow.ProcessRequest());
                // The first log line names the exception that the refusal raised.
                Assert.Contains("UnauthorizedAccessException", logs[0]);
            }
        }

        [Fact]
        public void LodgeResponsesAreClassifiedByTheirKeys()
        {
            using (StartGateway(60))
            {
                var aagc = new AagConnect(AagParameters().RequestURI);
                var token = AagAuthentication.GetToken(AagParameters());
                var payload = "{\"documentId\":\"41\",\"functionId\":\"Submit\"}";

                // DoLodge is asynchronous, and GetAwaiter().GetResult() blocks until its result is
                // ready.
                var lodged = aagc.DoLodge(payload, token).GetAwaiter().GetResult();
                Assert.Equal(AagEnums.AagPayloadStatus.AwaitingResponse, lodged.Status);
                Assert.True(lodged.SuccessfulInteraction);

                // The same document again: the gateway's duplicate code 3 leaves nothing to save.
                var duplicate = aagc.DoLodge(payload, token).GetAwaiter().GetResult();
                Assert.Equal(AagEnums.AagPayloadStatus.NotSent, duplicate.Status);
                Assert.Null(duplicate.ErrorMessage);

                // A body that is not JSON is reported as InvalidXml with an error message.
                var invalid = aagc.DoLodge("not a batch", token).GetAwaiter().GetResult();
                Assert.Equal(AagEnums.AagPayloadStatus.InvalidXml, invalid.Status);
                Assert.NotNull(invalid.ErrorMessage);

                var unauthorised = aagc.DoLodge(payload, "expired").GetAwaiter().GetResult();
                // A rejected token also lands in InvalidXml and is told apart only by its
                // Unauthorized message.
                Assert.Equal(AagEnums.AagPayloadStatus.InvalidXml, unauthorised.Status);
                Assert.Equal("Unauthorized", unauthorised.ErrorMessage);
            }
        }

        [Fact]
        public void OnlyDatabasesWithSbrAmongTheirIntegrationTypesAreProcessed()
        {
            TestEnvironment.UseFreshEventLog();
            TestEnvironment.UseFreshConfigFolder();
            var config = new ClientServicesConfigClass();
            // The file missing.mdb does not exist, so any attempt to open it throws.
            config.DbListArray.Add(new DbListTable
            {
                DbType = DbTypeEnum.FenteVik, DbName = "missing.mdb", IntegrationTypes = "WebApi", DbDescription = "Web only",
                SbrConfig = new SbrConfiguration { RetrySeconds = 15, MaxRetries = 2 }
            });
            var workflow = new SbrWorkFlow(config);

            // Not an SBR database: its file is never opened.
            workflow.SbrProcessOutstandingRequests();

            config.DbListArray[0].IntegrationTypes = "WebApi,Sbr";
            // Once Sbr is among the integration types, the workflow tries to open the file and the
            // missing database makes it throw.
            Assert.ThrowsAny<Exception>(() => workflow.SbrProcessOutstandingRequests());
        }

        [Fact]
        public void LanneLiaWorkOnAHeaderNeedsThePayrollDatabaseAndAHeaderId()
        {
            var p = AagParameters();
            p.Gateway = SbrGateway.LanneLia;
            p.Option = ProcessingOption.ProcessSbrHeader;
            p.SbrHeaderId = 7;
            // A FenteVik database is refused for header work even when a header id is given.
            Assert.Equal(McsExitCodes.InvalidParamsError, new LanneLiaWorkFlow(p).ProcessRequest());

            p.DbType = DbTypeEnum.Payroll.ToString();
            p.SbrHeaderId = 0;
            // A Payroll database is still refused when the header id is 0.
            Assert.Equal(McsExitCodes.InvalidParamsError, new LanneLiaWorkFlow(p).ProcessRequest());
        }
    }
}
