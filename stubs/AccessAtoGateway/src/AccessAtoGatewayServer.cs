// Stand-in for the Access ATO Gateway (AAG), which cannot be reached from here: a loopback HTTP
// server for the calls SbrConnectLib's AagConnect makes. user-auth/onboard issues an HS256 JWT with an "exp"
// for the tertiary data it receives (packet type 6) and, with ?req=conskey and a live token in
// Authorization, a fresh one (packet type 7). batch-lodge takes a JSON batch under a live
// "authorizationtoken" and keeps its documentId and functionId under a new request id (the same
// documentId again for the same function is a duplicate, code 3); ?requestId= answers with the
// kept batch's status. Nothing is passed to the ATO, so a kept batch stays Pending.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AccessAtoGateway
{
    public sealed class AccessAtoGatewayServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TimeSpan tokenLifetime;
        private readonly byte[] signingKey = Guid.NewGuid().ToByteArray();
        private readonly object sync = new object();

        // Live tokens and the tertiary data each was issued for.
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        // Kept batches ("functionId documentId") by request id.
        private readonly Dictionary<string, string> batches = new Dictionary<string, string>();

        /// <param name="baseUri">The prefix to listen on, such as http://127.0.0.1:18443/.</param>
        public AccessAtoGatewayServer(string baseUri, TimeSpan tokenLifetime)
        {
            this.tokenLifetime = tokenLifetime;
            listener.Prefixes.Add(baseUri);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using (new AccessAtoGatewayServer(args[0], TimeSpan.FromMinutes(args.Length > 1 ? int.Parse(args[1]) : 60)))
            {
                Console.WriteLine("Access ATO Gateway stand-in listening on " + args[0] + "; Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            listener.Close();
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
                    answer = Answer(context.Request, body, ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = new { code = 1, message = ex.Message };
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Answer(HttpListenerRequest request, string body, ref int status)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');

            if (request.HttpMethod == "POST" && path.EndsWith("/user-auth/onboard"))
            {
                var packet = JObject.Parse(body);
                var tertiaryData = (string)packet["tertiaryData"];
                if (request.QueryString["req"] == "conskey")
                {
                    var current = request.Headers["Authorization"] ?? "";
                    if ((int)packet["packetType"] != 7 || !IsLive(current) || tokens[current] != tertiaryData)
                    {
                        status = 401;
                        return new { message = "Unauthorized" };
                    }
                    tokens.Remove(current);
                }
                else if ((int)packet["packetType"] != 6 || tertiaryData == null || tertiaryData.Split(',').Length != 4 || tertiaryData.Split(',').Any(part => part.Length == 0))
                {
                    return new { State = 1, UserIdentifier = "", Message = "The tertiary data must hold four values." };
                }
                return new { State = 0, UserIdentifier = IssueToken(tertiaryData), Message = "" };
            }

            if (path.EndsWith("/batch-lodge"))
            {
                if (!IsLive(request.Headers["authorizationtoken"] ?? ""))
                {
                    status = 401;
                    return new { message = "Unauthorized" };
                }

                if (request.HttpMethod == "GET")
                {
                    var requestId = request.QueryString["requestId"] ?? "";
                    if (!batches.ContainsKey(requestId))
                    {
                        status = 404;
                        return new { code = 2, message = "No batch has request id " + requestId };
                    }
                    return new { status = "Pending", messages = new object[0] };
                }

                // Only functionId and documentId are read from the batch, and the rest of it is
                // neither checked nor kept, unlike the gateway, which takes the batch on for
                // lodgement with the ATO.
                var batch = JObject.Parse(body);
                var documentKey = (string)batch["functionId"] + " " + (string)batch["documentId"];
                if (batch["documentId"] == null)
                {
                    status = 400;
                    return new { code = 1, message = "The batch has no documentId" };
                }
                if (batches.ContainsValue(documentKey))
                {
                    status = 409;
                    return new { code = 3, message = "Duplicate documentId " + batch["documentId"] };
                }
                var newRequestId = Guid.NewGuid().ToString();
                batches[newRequestId] = documentKey;
                return new { result = "Success", requestId = newRequestId };
            }

            status = 404;
            return new { code = 4, message = "Unknown route " + request.HttpMethod + " " + path };
        }

        private string IssueToken(string tertiaryData)
        {
            var expiry = DateTimeOffset.UtcNow.Add(tokenLifetime).ToUnixTimeSeconds();
            var unsigned = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." +
                Base64Url(JsonConvert.SerializeObject(new { sub = tertiaryData.Split(',')[0], exp = expiry, jti = Guid.NewGuid().ToString("N") }));
            using (var hmac = new HMACSHA256(signingKey))
            {
                var token = unsigned + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(unsigned)));
                tokens[token] = tertiaryData;
                return token;
            }
        }

        /// <summary>
        /// A token this server issued whose "exp" has not passed.
        /// </summary>
        private bool IsLive(string token)
        {
            if (!tokens.ContainsKey(token))
            {
                return false;
            }
            var claims = Encoding.UTF8.GetString(FromBase64Url(token.Split('.')[1]));
            return (long)JObject.Parse(claims)["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static string Base64Url(string text)
        {
            return Base64Url(Encoding.UTF8.GetBytes(text));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
        }
    }
}
