using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using WebApiViewModels.ViewModels;

namespace WebAPIConnectLib
{
    /// <summary>
    /// The client of the remote payroll Web API. Every call is an HTTP request to a route under
    /// the configured url, sent with the credentials the way SignalRClientLib.SignalRConnect sends
    /// them (Basic user:password and the base64 Api-Key header), through the proxy when one is set.
    /// </summary>
    public partial class WebApiConnect
    {
        private readonly string _userName;
        private readonly string _password;
        private readonly string _apiKey;
        private readonly string _url;
        private readonly string _proxyUrl;
        private readonly string _proxyUsername;
        private readonly string _proxyPassword;

        public event Action<string> OnLogError;

        /// <summary>
        /// A client with no credentials, for the calls that name their own url.
        /// </summary>
        public WebApiConnect() : this("", "", "", "")
        {
        }

        public WebApiConnect(string userName, string password, string apiKey, string url)
            : this(userName, password, apiKey, url, "", "", "")
        {
        }

        public WebApiConnect(string userName, string password, string apiKey, string url,
            string proxyUrl, string proxyUsername, string proxyPassword)
        {
            _userName = userName ?? "";
            _password = password ?? "";
            _apiKey = apiKey ?? "";
            _url = url ?? "";
            _proxyUrl = proxyUrl ?? "";
            _proxyUsername = proxyUsername ?? "";
            _proxyPassword = proxyPassword ?? "";
        }

        /// <summary>
        /// Posts the databases' connection details to the authorisation database through the Web
        /// API at apiUrl. Returns the reply, or null when the Web API could not be reached (the
        /// reason goes to OnLogError).
        /// </summary>
        public WebApiResponse PostMCSClientConfigtoAuthDB(List<ClientServerConnectionView> clientServerConnections, string apiUrl)
        {
            try
            {
                return new WebApiResponse(Send(HttpMethod.Post, CombineUrl(apiUrl, "api/ClientServerConnection"), clientServerConnections));
            }
            catch (Exception ex)
            {
                LogError("PostMCSClientConfigtoAuthDB: " + ex.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>
        /// The text to show when saving the configuration to the authorisation database failed,
        /// or null when it succeeded.
        /// </summary>
        public static string DescribeConfigSaveFailure(WebApiResponse response, string apiUrl)
        {
            if (response == null)
            {
                return "The configuration was saved locally, but the Web API at " + apiUrl + " could not be reached to save it.";
            }
            if (response.IsSuccessStatusCode())
            {
                return null;
            }
            return "The configuration was saved locally, but the Web API at " + apiUrl + " refused it: " + response.ErrorMessages;
        }

        /// <summary>
        /// A failed reply's status, as a one-line text.
        /// </summary>
        public static string DescribeFailedResponse(HttpResponseMessage response)
        {
            return "API Error: " + (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
        }

        private void LogError(string errorMessage)
        {
            OnLogError?.Invoke(errorMessage);
        }

        private static string CombineUrl(string baseUrl, string route)
        {
            return (baseUrl ?? "").TrimEnd('/') + "/" + route;
        }

        /// <summary>
        /// A handler that goes through the proxy when one is set (with its credentials when a
        /// user is set).
        /// </summary>
        internal static HttpClientHandler CreateHandler(string proxyUrl, string proxyUsername, string proxyPassword)
        {
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(proxyUrl))
            {
                handler.Proxy = !string.IsNullOrEmpty(proxyUsername)
                    ? new WebProxy(proxyUrl, true, null, new NetworkCredential(proxyUsername, proxyPassword))
                    : new WebProxy(proxyUrl);
                handler.UseProxy = true;
            }
            return handler;
        }

        private HttpClient CreateClient()
        {
            var client = new HttpClient(CreateHandler(_proxyUrl, _proxyUsername, _proxyPassword));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_userName}:{_password}")));
            client.DefaultRequestHeaders.Add("Api-Key", Convert.ToBase64String(Encoding.ASCII.GetBytes(_apiKey)));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        /// <summary>
        /// Sends one request; a body, when given, goes as JSON.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string url, object body = null)
        {
            using (var client = CreateClient())
            {
                var request = new HttpRequestMessage(method, url);
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                var response = client.SendAsync(request).Result;
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }
    }
}
