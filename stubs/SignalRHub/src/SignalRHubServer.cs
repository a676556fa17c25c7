// Stand-in for the remote Web API's SignalR hub, a server that commands other machines and cannot
// be reached from here: a loopback HTTP server for the calls EllaLor's ClientServicesService and SignalRClientLib
// SignalRConnect make. GET huburl answers the hub's own address as a JSON string; under signalr/ it
// speaks the ASP.NET SignalR 2 protocol (negotiate, connect, start, send, abort) over long polling
// (poll) for the one hub SignalRMessageHub. RegisterForHubConnection records the database token
// for the connection and sends it each request this server was given as receiveMessage;
// EndSendMessage and SendMessage take the service's replies, which are printed and kept. No
// credentials are checked and nothing is passed on to a Web API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignalRCore;

namespace SignalRHub
{
    public sealed class SignalRHubServer : IDisposable
    {
        private const string HubName = "SignalRMessageHub";
        private const string ProtocolVersion = "1.5";
        private static readonly TimeSpan PollTimeout = TimeSpan.FromSeconds(20);

        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUri;
        private readonly string[] requests;
        private readonly object sync = new object();
        private readonly Dictionary<string, HubClient> connections = new Dictionary<string, HubClient>();
        private long lastMessageId;

        /// <summary>
        /// The replies the service has sent, in the order they came.
        /// </summary>
        public BlockingCollection<SignalRMessage> Replies { get; } = new BlockingCollection<SignalRMessage>();

        /// <param name="baseUri">The prefix to listen on, such as http://127.0.0.1:18480/.</param>
        /// <param name="requests">The requests sent on each registration: a request type, and
        /// "?name=value&amp;..." for its parameters.</param>
        public SignalRHubServer(string baseUri, params string[] requests)
        {
            this.baseUri = baseUri;
            this.requests = requests;
            listener.Prefixes.Add(baseUri);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using (new SignalRHubServer(args[0], args.Skip(1).ToArray()))
            {
                Console.WriteLine("SignalR hub stand-in listening on " + args[0] + "; Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            listener.Close();
            Replies.CompleteAdding();
        }

        /// <summary>
        /// One connection: the messages waiting for it, the poll held open for them, and the
        /// database tokens registered on it with their user names.
        /// </summary>
        private sealed class HubClient
        {
            public string ConnectionId;
            public readonly Queue<object> Messages = new Queue<object>();
            public HttpListenerContext WaitingPoll;
            public readonly Dictionary<string, string> Registrations = new Dictionary<string, string>();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }

            var status = 200;
            object answer;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (sync)
                {
                    answer = Answer(context, body, ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = ex.Message;
            }
            if (answer != null)
            {
                Respond(context, status, answer);
            }
        }

        private static void Respond(HttpListenerContext context, int status, object answer)
        {
            try
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>
        /// The answer to the request, or null when it is held (a poll) and answered later.
        /// </summary>
        private object Answer(HttpListenerContext context, string body, ref int status)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var query = request.QueryString;

            if (path.EndsWith("/huburl"))
            {
                return baseUri;
            }
            if (path.EndsWith("/signalr/negotiate"))
            {
                var connection = new HubClient { ConnectionId = Guid.NewGuid().ToString() };
                var connectionToken = Guid.NewGuid().ToString("N");
                connections[connectionToken] = connection;
                return new
                {
                    Url = new Uri(baseUri).AbsolutePath + "signalr",
                    ConnectionToken = connectionToken,
                    ConnectionId = connection.ConnectionId,
                    KeepAliveTimeout = (double?)null,
                    DisconnectTimeout = 30.0,
                    ConnectionTimeout = PollTimeout.TotalSeconds,
                    TryWebSockets = false,
                    ProtocolVersion,
                    TransportConnectTimeout = 5.0,
                    LongPollDelay = 0.0
                };
            }

            HubClient client;
            if (!connections.TryGetValue(query["connectionToken"] ?? "", out client))
            {
                status = 403;
                return "Unrecognised connection token";
            }
            if (query["transport"] != "longPolling")
            {
                status = 400;
                return "Only the longPolling transport is served";
            }

            if (path.EndsWith("/signalr/connect"))
            {
                return new { C = NextMessageId(), S = 1, M = new object[0] };
            }
            if (path.EndsWith("/signalr/start"))
            {
                return new { Response = "started" };
            }
            if (path.EndsWith("/signalr/poll") || path.EndsWith("/signalr/reconnect"))
            {
                ReleasePoll(client);
                client.WaitingPoll = context;
                if (client.Messages.Count > 0)
                {
                    ReleasePoll(client);
                }
                else
                {
                    Task.Delay(PollTimeout).ContinueWith(_ => { lock (sync) { if (client.WaitingPoll == context) ReleasePoll(client); } });
                }
                return null;
            }
            if (path.EndsWith("/signalr/send"))
            {
                var data = body.Split('&').Select(pair => pair.Split(new[] { '=' }, 2)).First(pair => pair[0] == "data")[1];
                return Invoke(client, JObject.Parse(WebUtility.UrlDecode(data)));
            }
            if (path.EndsWith("/signalr/abort"))
            {
                connections.Remove(query["connectionToken"]);
                ReleasePoll(client);
                return "";
            }

            status = 404;
            return "Unknown route " + request.HttpMethod + " " + path;
        }

        /// <summary>
        /// Runs a hub invocation {"H","M","A","I"} and gives its result {"I","R"}, or {"I","E"}.
        /// </summary>
        private object Invoke(HubClient client, JObject invocation)
        {
            var id = (string)invocation["I"];
            var arguments = (JArray)invocation["A"];
            if (!string.Equals((string)invocation["H"], HubName, StringComparison.OrdinalIgnoreCase))
            {
                return new { I = id, E = "There is no hub " + invocation["H"] };
            }

            switch ((string)invocation["M"])
            {
                case "RegisterForHubConnection":
                    var token = (string)arguments[0];
                    client.Registrations[token] = (string)arguments[1];
                    Console.WriteLine("Registered database token " + token + " for " + arguments[1] + " on connection " + client.ConnectionId);
                    foreach (var request in requests)
                    {
                        Queue(client, NewRequest(client, token, request));
                    }
                    break;
                case "DisconnectHubConnection":
                    client.Registrations.Remove((string)arguments[0]);
                    break;
                case "DisconnectHubConnections":
                    var userNames = arguments[0].ToObject<List<string>>();
                    foreach (var registeredToken in client.Registrations.Where(registration => userNames.Contains(registration.Value)).Select(registration => registration.Key).ToList())
                    {
                        client.Registrations.Remove(registeredToken);
                    }
                    break;
                case "EndSendMessage":
                case "SendMessage":
                    var reply = arguments[0].ToObject<SignalRMessage>();
                    var response = reply.Response ?? "";
                    Console.WriteLine("Reply to " + reply.RequestType + ": " + (int)reply.ResponseStatusCode + " " + reply.ResponseStatusCode +
                        "; InternalError: " + reply.InternalError + "; Response: " + (response.Length > 200 ? response.Substring(0, 200) + "..." : response));
                    Replies.Add(reply);
                    break;
                default:
                    return new { I = id, E = "SignalRMessageHub has no method " + invocation["M"] };
            }
            return new { I = id, R = (object)null };
        }

        private SignalRMessage NewRequest(HubClient client, string token, string request)
        {
            var parts = request.Split(new[] { '?' }, 2);
            Guid databaseToken;
            Guid.TryParse(token, out databaseToken);
            return new SignalRMessage
            {
                MessageId = Guid.NewGuid(),
                DatabaseToken = databaseToken,
                RequestType = parts[0],
                RequestParams = parts.Length < 2 ? new Dictionary<string, string>() : parts[1].Split('&').Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : ""),
                SenderName = "SignalRHub",
                RequestDate = DateTime.UtcNow,
                ConnectionId = client.ConnectionId
            };
        }

        private void Queue(HubClient client, SignalRMessage message)
        {
            client.Messages.Enqueue(new { H = HubName, M = "receiveMessage", A = new object[] { message } });
            ReleasePoll(client);
        }

        /// <summary>
        /// Answers the held poll, if there is one, with the waiting messages (none when it timed out).
        /// </summary>
        private void ReleasePoll(HubClient client)
        {
            if (client.WaitingPoll == null)
            {
                return;
            }
            var messages = client.Messages.ToArray();
            client.Messages.Clear();
            Respond(client.WaitingPoll, 200, new { C = NextMessageId(), M = messages });
            client.WaitingPoll = null;
        }

        private string NextMessageId()
        {
            return (++lastMessageId).ToString();
        }
    }
}
