using System;

namespace WebAPIConnectLib
{
    /// <summary>
    /// The Web API and SignalR hub connection settings of one configured database.
    /// </summary>
    public class ApiConnectClass
    {
        public ApiConnectClass(string apiKey, string userName, string password, string url, string hubUrl,
            string proxyUrl, string proxyUsername, string proxyPassword)
        {
            ApiKey = apiKey;
            UserName = userName;
            Password = password;
            Url = url;
            HubUrl = hubUrl;
            ProxyUrl = proxyUrl;
            ProxyUsername = proxyUsername;
            ProxyPassword = proxyPassword;
        }

        public string ApiKey { get; set; }

        /// <summary>
        /// The key as the hub's messages carry it (their DatabaseToken); Guid.Empty when the key
        /// is not a Guid.
        /// </summary>
        public Guid ApiKeyGuid => Guid.TryParse(ApiKey, out var apiKeyGuid) ? apiKeyGuid : Guid.Empty;

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string HubUrl { get; set; }

        public string ProxyUrl { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }
    }
}
