using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WebAPIConnectLib.Utils
{
    /// <summary>
    /// Plain requests, without the Web API's credentials, through the proxy when one is set; the
    /// service reads the SignalR hub's url with it (GET {HubUrl}/huburl).
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// Sends the request and gives the reply's body, or null when no reply came or it failed.
        /// </summary>
        public async Task<string> Request(HttpMethod method, string url, string proxyUrl, string proxyUsername, string proxyPassword)
        {
            try
            {
                using (var client = new HttpClient(WebApiConnect.CreateHandler(proxyUrl, proxyUsername, proxyPassword)))
                using (var response = await client.SendAsync(new HttpRequestMessage(method, url)).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
