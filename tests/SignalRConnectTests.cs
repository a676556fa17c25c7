/*
 * Tests SignalRConnect. The first test reads the headers and proxy of the hub connection built by
 * GetHubConnection, which it never starts. The second checks that a start which failed can be
 * followed by a working start, and that a closed connection can be started again.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SignalRClientLib;
using SignalRHub;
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

            // The Authorization header is Basic followed by "user:secret" in Base64, and the
            // Api-Key header is the key in Base64.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("apiuser:apisecret")), hubConnection.Headers["Authorization"]);
            Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes("key-1")), hubConnection.Headers["Api-Key"]);
            Assert.Equal(new Uri("http://127.0.0.1:8/"), ((WebProxy)hubConnection.Proxy).Address);
        }

        [Fact]
        public void AFailedOrClosedHubConnectionStartsAgain()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            // A free port is taken and released, so at first nothing listens at hubUrl.
            var hubUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var connect = new SignalRConnect(hubUrl);

            // Nothing listens yet, so the first start fails; closing it then is no error.
            Assert.ThrowsAny<Exception>(() => connect.StartConnectionToApiKey("apiuser", "apisecret", "key-1"));
            connect.CloseConnectionToApiKey("");
            using (new SignalRHubServer(hubUrl))
            {
                Assert.NotNull(connect.StartConnectionToApiKey("apiuser", "apisecret", "key-1"));
                connect.CloseConnectionToApiKey("");
                // Starting again after a close must give a connection as well.
                Assert.NotNull(connect.StartConnectionToApiKey("apiuser", "apisecret", "key-1"));
                connect.CloseConnectionToApiKey("");
            }
        }
    }
}
