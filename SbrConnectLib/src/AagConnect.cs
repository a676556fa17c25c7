/*
 * Wraps the gateway's HTTP endpoints: posting a batch lodgement, querying its result by request
 * id, and requesting or refreshing an auth token. All instances share one static HttpClient
 * limited to TLS 1.2 or 1.3, and each instance holds only the base URI, to which fixed path
 * suffixes are appended. DoLodge turns the reply body into a typed response through
 * ParseJsonResponse and maps that to a BatchLodgeResult status. The query and token calls instead
 * throw on a non-success HTTP status and deserialize the body directly.
 */
using SbrConnectUtilsLib;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SbrConnectLib
{
    public class AagConnect
    {
        /// <summary>
        /// Suffixes and query strings are concatenated onto this with no separator, so it has to
        /// end with whatever separator the paths need, such as a trailing slash.
        /// </summary>
        private readonly string RequestUri;

        public AagConnect(string requestUri) 
        {
            RequestUri = requestUri;
        }

        private const string UriSuffixBatchLodge = "batch-lodge";
        private const string UriSuffixAuth = "user-auth/onboard";

        /// <summary>
        /// Accepts the server certificate only when the platform reports no SSL policy errors at
        /// all.
        /// </summary>
        private static bool CertificateValidationCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        // Create a static instance of HttpClient
        private static readonly HttpClientHandler clientHandler = new()
        {
            // using tls 1.2 - 1.3
            SslProtocols = System.Security.Authentication.SslProtocols.Tls12 |
                           System.Security.Authentication.SslProtocols.Tls13,

            ServerCertificateCustomValidationCallback = CertificateValidationCallback
        };

        /// <summary>
        /// Static, so every AagConnect reuses the same handler settings and connections whatever
        /// its base URI.
        /// </summary>
        private static readonly HttpClient client = new(clientHandler);

        /// <summary>
        /// Picks a response type by which key the JSON object holds, checked in this order: result,
        /// code, message. A result other than Success, a message other than Unauthorized, none of
        /// these keys, or a null string all yield null. JObject.Parse throws when the body is not a
        /// JSON object, so a non-JSON body raises an exception out of DoLodge.
        /// </summary>
        private static object? ParseJsonResponse(string jsonResponse)
        {
            if (jsonResponse == null)
            {
                return null;
            }

            var jsonObject = JObject.Parse(jsonResponse);

            // result is tested first, so a body holding both result and code is judged by its
            // result value only.
            if (jsonObject.ContainsKey("result"))
            {
                if (jsonObject["result"].ToString() == "Success")
                {
                    return jsonObject.ToObject<BatchLodgeResponseSuccess>();
                }
                return null;
            }

            if (jsonObject.ContainsKey("code"))
            {
                return jsonObject.ToObject<BatchLodgeResponseError>();
            }

            if (jsonObject.ContainsKey("message"))
            {
                if(jsonObject["message"].ToString() == "Unauthorized")
                {
                    return jsonObject.ToObject<BatchLodgeResponseUnauthorised>();
                }
                return null;
            }

            return null;
        }

        /// <summary>
        /// Posts the payload as the JSON body, with the token in an authorizationtoken header and
        /// fixed log-level and correlation-id headers. The HTTP status is checked only when the
        /// body matches no known shape, because error replies are still parsed for their code and
        /// message.
        /// </summary>
        public async Task<BatchLodgeResult> DoLodge(string jsonPayloadString, string aagToken)
        {
            var batchLodgeResult = new BatchLodgeResult();
            var request = new HttpRequestMessage(HttpMethod.Post, RequestUri + UriSuffixBatchLodge);
            request.Headers.Add("authorizationtoken", aagToken);
            request.Headers.Add("x-rkn-loglevel", "Verbose");
            request.Headers.Add("x-rkn-correlation-id", "1");
            request.Content = new StringContent(jsonPayloadString, Encoding.UTF8, "application/json");
            var response = await client.SendAsync(request);
            var responsePayload = await response.Content.ReadAsStringAsync();
            batchLodgeResult.BatchLodgeResponse = ParseJsonResponse(responsePayload);

            if (batchLodgeResult.BatchLodgeResponse is BatchLodgeResponseSuccess successResponse)
            {
                batchLodgeResult.ErrorMessage = "Submission Initiated";
                batchLodgeResult.ResponsePayload = responsePayload.ToString();
                batchLodgeResult.SuccessfulInteraction = true;
                // Success here means only that the gateway accepted the batch; the outcome is
                // fetched later through DoQueryResult.
                batchLodgeResult.Status = AagEnums.AagPayloadStatus.AwaitingResponse;
            }
            else if (batchLodgeResult.BatchLodgeResponse is BatchLodgeResponseUnauthorised unauthorisedResponse)
            {
                batchLodgeResult.ErrorMessage = unauthorisedResponse.Message;
                batchLodgeResult.ResponsePayload = responsePayload.ToString();
                batchLodgeResult.SuccessfulInteraction = false;
                // An unauthorised reply is recorded with the InvalidXml status and the gateway's
                // message.
                batchLodgeResult.Status = AagEnums.AagPayloadStatus.InvalidXml;
            }
            else if (batchLodgeResult.BatchLodgeResponse is BatchLodgeResponseError errorResponse)
            {
                // Code 3 leaves ErrorMessage null. AagWorkflow.SaveResponseToSbrHeader skips
                // saving when that message is null, so the header is left as it was.
                if (errorResponse.Code == 3)
                { // Duplicate id, ignored
                    batchLodgeResult.ErrorMessage = null;
                    batchLodgeResult.ResponsePayload = null;
                    batchLodgeResult.SuccessfulInteraction = false;
                    batchLodgeResult.Status = AagEnums.AagPayloadStatus.NotSent;
                }
                else
                {
                    batchLodgeResult.ErrorMessage = errorResponse.Message;
                    batchLodgeResult.ResponsePayload = responsePayload;
                    batchLodgeResult.SuccessfulInteraction = false;
                    batchLodgeResult.Status = AagEnums.AagPayloadStatus.InvalidXml;
                }
            }
            else
            {
                // Throws HttpRequestException for a non-success status, so only a 2xx reply with
                // an unrecognised body reaches the Unknown status below.
                response.EnsureSuccessStatusCode();
                batchLodgeResult.ErrorMessage = "Unknown payload returned";
                batchLodgeResult.ResponsePayload = responsePayload;
                batchLodgeResult.SuccessfulInteraction = false;
                batchLodgeResult.Status = AagEnums.AagPayloadStatus.Unknown;
            }
            return batchLodgeResult;
        }

        /// <summary>
        /// Unlike DoLodge, this throws on any non-success status before reading the body.
        /// SuccessfulInteraction is true whenever the body deserialized to an object; a body that
        /// is the JSON literal null gives false.
        /// </summary>
        public async Task<BatchLodgeQueryResult> DoQueryResult(string requestID, string aagToken)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, RequestUri + UriSuffixBatchLodge + "?requestId=" + requestID);
            request.Headers.Add("authorizationtoken", aagToken);
            request.Headers.Add("x-rkn-loglevel", "Verbose");
            request.Headers.Add("x-rkn-correlation-id", "1");

            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();

            var responsePayload = await response.Content.ReadAsStringAsync();

            var batchLodgeQueryResult = new BatchLodgeQueryResult(JsonConvert.DeserializeObject<BatchLodgeQueryResponse>(responsePayload))
            {
                ResponsePayload = responsePayload
            };
            batchLodgeQueryResult.SuccessfulInteraction = batchLodgeQueryResult.BatchLodgeQueryResponse != null;

            return batchLodgeQueryResult;
        }

        /// <summary>
        /// Asks for a first-time token with packet type 6, sending the four ids joined by commas as
        /// tertiaryData and no authorization header. Any CR-LF pairs are removed from the
        /// serialized body. A non-success status throws; otherwise the reply is deserialized to
        /// AagAuthTokenResponse.
        /// </summary>
        public async Task<AagAuthTokenResponse> DoGetFirstTimeToken(string id1, string id2, string id3, string id4)
        {
            AagAuthTokenRequest aagAuthTokenRequest = new AagAuthTokenRequest();
            aagAuthTokenRequest.packetType = 6;
            aagAuthTokenRequest.tertiaryData = id1 + "," + id2 + "," + id3 + "," + id4;

            var jsonPayloadString = JsonConvert.SerializeObject(aagAuthTokenRequest).Replace("\r\n", "");

            var request = new HttpRequestMessage(HttpMethod.Post, RequestUri + UriSuffixAuth);
            request.Content = new StringContent(jsonPayloadString, Encoding.UTF8, "application/json");
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<AagAuthTokenResponse>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A refresh uses packet type 7, the req=conskey query and the current token in the
        /// Authorization header; the body is built the same way as for a first-time token.
        /// </summary>
        public async Task<AagAuthTokenResponse> DoGetRefreshedToken(string currentToken, string id1, string id2, string id3, string id4)
        {
            AagAuthTokenRequest aagAuthTokenRequest = new AagAuthTokenRequest();
            aagAuthTokenRequest.packetType = 7;
            aagAuthTokenRequest.tertiaryData = id1 + "," + id2 + "," + id3 + "," + id4;

            var jsonPayloadString = JsonConvert.SerializeObject(aagAuthTokenRequest).Replace("\r\n", "");

            var request = new HttpRequestMessage(HttpMethod.Post, RequestUri + UriSuffixAuth + "?req=conskey");
            request.Headers.Add("Authorization", currentToken);
            request.Content = new StringContent(jsonPayloadString, Encoding.UTF8, "application/json");
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<AagAuthTokenResponse>(await response.Content.ReadAsStringAsync());
        }
    }
}
