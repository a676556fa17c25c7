using System;
using System.Net;
using System.Text;
using SignalRClientLib;
using Xunit;

namespace Tests
{
    public class SignalRConnectTests
    {
        [Fact]
        public void HubConnectionCarriesTheBasicCredentialsAndTheApiKeyThroughTheProxy()
        {
            var connect = new SignalRConnect("http://127.0.0.1:9/signalr");

            var hubConnection = connect.GetHubConnection("apiuser", "apisecret", "key-1", "http://127.0.0.1:8/", "", "");

            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("apiuser:apisecret")), hubConnection.Headers["Authorization"]);
            Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes("key-1")), hubConnection.Headers["Api-Key"]);
            Assert.Equal(new Uri("http://127.0.0.1:8/"), ((WebProxy)hubConnection.Proxy).Address);
        }
    }
}
