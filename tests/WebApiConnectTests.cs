/*
 * Runs WebApiConnect against TestWebApi, a local HttpListener that replays queued replies and
 * records each request. The tests check the method, path with query, Basic and Api-Key headers and
 * JSON body that are sent. They also check how WebApiConnect turns replies into lists, status
 * codes, error messages, logged errors and retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebAPIConnectLib;
using WebApiViewModels.ViewModels;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A Web API on a free 127.0.0.1 port: it answers each request with the next of the given
    /// replies and keeps what arrived.
    /// </summary>
    internal sealed class TestWebApi : IDisposable
    {
        internal sealed class Arrived
        {
            public string Method;
            public string PathAndQuery;
            public string Authorization;
            public string ApiKey;
            public string ContentType;
            public string Body;
        }

        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Each queued reply answers one request, in order. Serve stops listening once the queue is
        /// empty, so a TestWebApi answers exactly as many requests as it was given replies.
        /// </summary>
        private readonly Queue<Tuple<int, string>> replies = new Queue<Tuple<int, string>>();

        /// <summary>
        /// A request is added here before its reply is sent, so by the time a WebApiConnect call
        /// returns, the list already holds that request.
        /// </summary>
        public readonly List<Arrived> Requests = new List<Arrived>();

        public string Url { get; }

        public TestWebApi(params Tuple<int, string>[] replies)
        {
            foreach (var reply in replies)
            {
                this.replies.Enqueue(reply);
            }
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            // Port 0 picks a free port, which is released at once so HttpListener can use it. The
            // prefix ends in a slash, as HttpListener requires.
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serve runs on a pool thread because GetContext blocks until a request comes in.
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            while (replies.Count > 0)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (Requests)
                {
                    Requests.Add(new Arrived
                    {
                        Method = context.Request.HttpMethod,
                        PathAndQuery = context.Request.Url.PathAndQuery,
                        Authorization = context.Request.Headers["Authorization"],
                        ApiKey = context.Request.Headers["Api-Key"],
                        ContentType = context.Request.ContentType,
                        Body = body,
                    });
                }
                // Item1 is the status code and Item2 the body, which is sent as UTF-8 JSON with
                // its length set. Close finishes the response.
                var reply = replies.Dequeue();
                var bytes = Encoding.UTF8.GetBytes(reply.Item2);
                context.Response.StatusCode = reply.Item1;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The body defaults to empty, which the tests that only care about the status code use.
        /// </summary>
        public static Tuple<int, string> Reply(int status, string body = "") => Tuple.Create(status, body);

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class WebApiConnectTests
    {
        private static string Base64(string text) => Convert.ToBase64String(Encoding.ASCII.GetBytes(text));

        [Fact]
        public void GetByStatusSendsTheCredentialsAndReadsTheList()
        {
            using (var api = new TestWebApi(TestWebApi.Reply(200, "[{\"LeaveApplicationId\":7,\"EmpCode\":\"E1\",\"ChangeStatus\":\"Received\"}]")))
            {
                var leaveApplications = new WebApiConnect("apiuser", "apisecret", "key-1", api.Url)
                    .GetLeaveApplicationByStatus("Received").ToList();

                var arrived = api.Requests.Single();
                Assert.Equal("GET", arrived.Method);
                Assert.Equal("/api/LeaveApplication?changeStatus=Received", arrived.PathAndQuery);
                // These are the same headers that SignalRConnect builds: Base64 of "user:secret"
                // after Basic, and Base64 of the key.
                Assert.Equal("Basic " + Base64("apiuser:apisecret"), arrived.Authorization);
                Assert.Equal(Base64("key-1"), arrived.ApiKey);
                // The JSON fields LeaveApplicationId and EmpCode fill the properties of the same
                // names.
                Assert.Equal(7, leaveApplications.Single().LeaveApplicationId);
                Assert.Equal("E1", leaveApplications.Single().EmpCode);
            }
        }

        [Fact]
        public void PostOfAViewListSendsItAsJson()
        {
            using (var api = new TestWebApi(TestWebApi.Reply(200, "{\"LookupListUpdated\":1}")))
            {
                var lookups = new List<LookupView> { new LookupView { Type = "Location", Code = "SYD", Description = "Sydney", Active = true } };

                var response = new WebApiConnect("apiuser", "apisecret", "key-1", api.Url).PostLookupViewListHttpResponse(lookups);

                var arrived = api.Requests.Single();
                Assert.Equal("POST", arrived.Method);
                Assert.Equal("/api/Lookup", arrived.PathAndQuery);
                Assert.StartsWith("application/json", arrived.ContentType);
                // The LookupView list is sent as a JSON array that deserializes back into the same
                // views.
                Assert.Equal("SYD", JsonConvert.DeserializeObject<List<LookupView>>(arrived.Body).Single().Code);
                Assert.True(response.IsSuccessStatusCode());
                // On success, ErrorMessages carries the raw reply body.
                Assert.Equal("{\"LookupListUpdated\":1}", response.ErrorMessages);
            }
        }

        [Theory]
        [InlineData(200, HttpStatusCode.OK)]
        [InlineData(401, HttpStatusCode.Unauthorized)]
        public void GetConnectApiGivesTheStatus(int status, HttpStatusCode expected)
        {
            using (var api = new TestWebApi(TestWebApi.Reply(status)))
            {
                // GetConnectApi returns the reply's status code, 401 included, rather than
                // throwing.
                Assert.Equal(expected, new WebApiConnect("apiuser", "apisecret", "key-1", api.Url).GetConnectApi());
                Assert.Equal("/api/Connect", api.Requests.Single().PathAndQuery);
            }
        }

        /// <summary>
        /// For a 400 with ModelState, Message and each error are joined with ";". A 400 with no
        /// body gives the status number and reason phrase. A 500 gives only the reason phrase and
        /// leaves the body's Message out.
        /// </summary>
        [Theory]
        [InlineData(400, "{\"Message\":\"The request is invalid.\",\"ModelState\":{\"view.EmpCode\":[\"EmpCode is required\",\"EmpCode is too long\"]}}",
            "The request is invalid.;EmpCode is required;EmpCode is too long")]
        [InlineData(400, "", "API Error: 400 Bad Request")]
        [InlineData(500, "{\"Message\":\"An error has occurred.\"}", "API Error: Internal Server Error")]
        public void AFailedPostGivesItsErrorMessages(int status, string body, string expected)
        {
            using (var api = new TestWebApi(TestWebApi.Reply(status, body)))
            {
                var response = new WebApiConnect("apiuser", "apisecret", "key-1", api.Url)
                    .PostLeaveApplicationStatusUpdate(new LeaveApplicationStatusUpdateView { LeaveApplicationId = 7, ChangeStatus = "Failed" });

                Assert.Equal("/api/LeaveApplication/StatusUpdate", api.Requests.Single().PathAndQuery);
                Assert.False(response.IsSuccessStatusCode());
                Assert.Equal(expected, response.ErrorMessages);
            }
        }

        [Fact]
        public void AFailedGetIsLoggedAndGivesNull()
        {
            using (var api = new TestWebApi(TestWebApi.Reply(404)))
            {
                var logged = new List<string>();
                var connect = new WebApiConnect("apiuser", "apisecret", "key-1", api.Url);
                connect.OnLogError += logged.Add;

                // A failed GET returns null and raises OnLogError once, with the path (without its
                // leading slash) followed by the error text.
                Assert.Null(connect.GetMifDataById(12));
                Assert.Equal("/api/MifData/12", api.Requests.Single().PathAndQuery);
                Assert.Equal("api/MifData/12: API Error: 404 Not Found", logged.Single());
            }
        }

        [Fact]
        public void StatusUpdateWithRetriesPostsAgainUntilItSucceeds()
        {
            // After two 503 replies and then a 200, the update has been posted three times to the
            // same path, and the final successful response is the one returned.
            using (var api = new TestWebApi(TestWebApi.Reply(503), TestWebApi.Reply(503), TestWebApi.Reply(200)))
            {
                var response = new WebApiConnect("apiuser", "apisecret", "key-1", api.Url)
                    .PostChangeEmployeeStatusUpdateWithRetries(new ChangeEmployeeStatusUpdateView { ChangeEmployeeId = 3, ChangeStatus = "Processing" }, 0);

                Assert.True(response.IsSuccessStatusCode());
                Assert.Equal(3, api.Requests.Count);
                Assert.All(api.Requests, arrived => Assert.Equal("/api/ChangeEmployee/StatusUpdate", arrived.PathAndQuery));
            }
        }
    }
}
