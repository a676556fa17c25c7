/*
 * Wraps one SignalR client connection to the "SignalRMessageHub" hub, built with a Basic or
 * forwarded Authorization header and an Api-Key header, optionally through a web proxy.
 * StartConnectionToApiKey must run first: it creates and starts the connection, creates signalRHub
 * and wires the connection events, and every hub-call method goes through signalRHub. Connection
 * events and most hub calls are reported as text through StateChangedEvent, tagged with the user
 * name and, for most events, enriched with connection details by ExtendedLogs. Blocking hub calls
 * go through WaitForHubCall with a 30-second limit, and CloseConnectionToApiKey or Dispose stop
 * and release the connection.
 */
using System;
using System.Net;
using System.Collections.Generic;

using Microsoft.AspNet.SignalR.Client;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Security;

namespace SignalRClientLib
{

    public class SignalRConnect : IDisposable
    {
        /// <summary>
        /// Null until a start succeeds, and set back to null by a failed start or
        /// CloseConnectionToApiKey; StartConnectionToApiKey only builds a new connection while this
        /// is null.
        /// </summary>
        public HubConnection hubConnection;
		private string userName;
        private bool disposed;
        public IHubProxy signalRHub;
		private const string LogSource = "SignalRConnect";
		
        /// <summary>
        /// Limit applied by WaitForHubCall to the register and disconnect hub calls.
        /// </summary>
        private static readonly TimeSpan HubCallTimeout = TimeSpan.FromSeconds(30);

        public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);
        public event StateChangedEventHandler StateChangedEvent;

        /// <summary>
        /// Joins the two parts with " : ", e.g. "SignalRConnect : StartConnectionToApiKey", and
        /// attaches the user name from the latest start, which is null before any start.
        /// </summary>
        protected virtual void RaiseStateChangedEvent(string dbDescription, string message)
        {
            StateChangedEvent?.Invoke(this, new StateChangedEventArgs(dbDescription + " : " + message, userName));
        }

        /// <summary>
        /// The connection is stopped only if it has a ConnectionId, then disposed; disposed becomes
        /// true even when disposing is false, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && hubConnection != null)
                {
                    // dispose managed objects

                    if (hubConnection.ConnectionId != null)
                    {
                        hubConnection.Stop();
                    }
                    hubConnection.Dispose();
                }
            }
            disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string URI { get; set; }

        public SignalRConnect(string URI)
        {
            this.URI = URI;
            // These are process-wide ServicePointManager settings, so they affect every HTTPS
            // request in the process, not just this hub.
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateRemoteCertificate);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
        }
		
		/// <summary>
		/// Accepts a server certificate only when the SSL policy check reported no errors.
		/// </summary>
		private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
		
        public HubConnection GetHubConnection(string UserName, string Password, string ApiKey, string ProxyUrl, string ProxyUsername, string ProxyPassword)
        {
            // Reads the Authorization header of the incoming HTTP request through OWIN; outside a
            // request any null in the chain yields null.
            var credentials = HttpContext.Current?.GetOwinContext()?.Request?.Headers["Authorization"];
			
            HubConnection retHubConnection = new HubConnection(URI);
            // An empty ProxyUrl means a direct connection; with a proxy user name, the proxy gets
            // those credentials and bypasses local addresses.
            if (ProxyUrl != "")
            {
                if (ProxyUsername != "")
                {
                    ICredentials cred = new NetworkCredential(ProxyUsername, ProxyPassword);
                    retHubConnection.Proxy = new WebProxy(ProxyUrl, true, null, cred);
                }
                else
                {
                    retHubConnection.Proxy = new WebProxy(ProxyUrl);
                }
            }
			
            // If credentials are in Bearer format, pass them along.
            // Otherwise, pass the info we're configured to pass.
            if (credentials == null || credentials.StartsWith("Basic"))
            {
                //CREDENTIALS in the connection object seems to be the only place we can pass per-session authentication to the signalR hub
                retHubConnection.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{UserName}:{Password}")));

            }
            else
            {
                // Any non-Basic header, such as a Bearer token, is forwarded verbatim to the hub.
                retHubConnection.Headers.Add("Authorization", credentials ?? "");

            }
            // The key is sent as base64 of its ASCII bytes; for example UserName "u" and Password
            // "p" above give "Basic dTpw" by the same encoding.
            retHubConnection.Headers.Add("Api-Key", Convert.ToBase64String(Encoding.ASCII.GetBytes(ApiKey)));

            return retHubConnection;
        }

        [ExcludeFromCodeCoverage]
        public string StartConnectionToApiKey(string UserName, string Password, string ApiKey, string ProxyUrl, string ProxyUsername, string ProxyPassword)
        {
		    // Recorded before the null check, so a repeat call changes the name on events even
		    // when the existing connection is reused.
		    userName = UserName;
			
			RaiseStateChangedEvent(LogSource, "StartConnectionToApiKey");

			// An existing connection is reused as is and its ConnectionId returned, without
			// applying the new credentials.
			if (hubConnection == null)
			{
				hubConnection = GetHubConnection(UserName, Password, ApiKey, ProxyUrl, ProxyUsername, ProxyPassword);
				// The hub proxy has to be created before Start, since the SignalR client rejects
				// new proxies on a started connection.
				signalRHub = hubConnection.CreateHubProxy("SignalRMessageHub");
				hubConnection.DeadlockErrorTimeout = TimeSpan.FromSeconds(240);
				ServicePointManager.DefaultConnectionLimit = 5000;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
				try
				{
					// Blocks until the handshake finishes; Wait wraps failures in an
					// AggregateException, which is rethrown after cleanup so a later call can
					// start over.
					hubConnection.Start().Wait();
				}
				catch
				{
					hubConnection.Dispose();
					hubConnection = null;
					signalRHub = null;
					throw;
				}
				// Handlers are attached only after a successful start, so state changes during the
				// initial start are not reported.
				hubConnection.Error += HubConnection_Error;
				hubConnection.StateChanged += HubConnection_StateChanged;
				hubConnection.Reconnected += HubConnection_Reconnected;
				hubConnection.Reconnecting += HubConnection_Reconnecting;
				hubConnection.Closed += HubConnection_Closed;
				hubConnection.Received += HubConnection_Received;
				RaiseStateChangedEvent(LogSource, ExtendedLogs("HubConnection_Started") ?? "");
			}

            return hubConnection.ConnectionId;
        }

        [ExcludeFromCodeCoverage]
        private void HubConnection_Closed()
        {
            // Closed can fire after the ConnectionId has been cleared, hence the separate NULL
            // message.
            if (hubConnection.ConnectionId == null)
            {
                RaiseStateChangedEvent(LogSource, "HubConnection_Closed: ConnId: NULL");
            }
            else
            {
                RaiseStateChangedEvent(LogSource, "HubConnection_Closed: ConnId: " + hubConnection.ConnectionId);
            }
        }

        [ExcludeFromCodeCoverage]
        private void HubConnection_Reconnecting()
        {
            RaiseStateChangedEvent(LogSource, ExtendedLogs("HubConnection_Reconnecting") ?? "");
        }

        [ExcludeFromCodeCoverage]
        private void HubConnection_Reconnected()
        {
            RaiseStateChangedEvent(LogSource, ExtendedLogs("HubConnection_Reconnected") ?? "");
        }

        [ExcludeFromCodeCoverage]
        void HubConnection_Received(string receivedMessage)
        {
            // The raw received payload goes into the event text along with the connection details.
            var logMessage = ExtendedLogs("HubConnection_Received: " + receivedMessage);

            RaiseStateChangedEvent(LogSource, logMessage);
        }

        [ExcludeFromCodeCoverage]
        private void HubConnection_StateChanged(StateChange obj)
        {
            var logMessage = ExtendedLogs("HubConnection_StateChanged: OldState=" + obj.OldState.ToString() + "; NewState=" + obj.NewState.ToString());

            RaiseStateChangedEvent(LogSource, logMessage);
        }

        [ExcludeFromCodeCoverage]
        private void HubConnection_Error(Exception obj)
        {
            // Errors are reported with the full exception text, without the ExtendedLogs details.
            RaiseStateChangedEvent(LogSource, "HubConnection_Error: " + obj.ToString());
        }

        /// <summary>
        /// Same as the full overload with no proxy.
        /// </summary>
        public string StartConnectionToApiKey(string UserName, string Password, string ApiKey)
        {
            return this.StartConnectionToApiKey(UserName, Password, ApiKey, "", "", "");
        }

        /// <summary>
        /// Stops and disposes the connection, then clears it so the next start builds a fresh one.
        /// </summary>
        public void CloseConnectionToApiKey(string ApiKey)
        {
            // Nothing to close after a failed start or an earlier close.
            if (hubConnection == null)
            {
                return;
            }
            hubConnection.Stop();
            hubConnection.Dispose();
            hubConnection = null;
        }

        public void SendMessageNoResponse(SignalRCore.SignalRMessage message)
        {
            // The returned task is discarded, so the caller neither waits for nor sees a failure
            // of this call.
            signalRHub.Invoke<SignalRCore.SignalRMessage>("SendMessage", message);
        }

        /// <summary>
        /// A null task returns at once; a faulted task makes Wait throw an AggregateException; on
        /// timeout the hub call keeps running and only the caller stops waiting.
        /// </summary>
        public static void WaitForHubCall(Task hubCall, TimeSpan timeout, string description)
        {
            if (hubCall == null)
            {
                return;
            }

            if (!hubCall.Wait(timeout))
            {
                // E.g. "Registering X on hub connection Y did not complete within 00:00:30."
                throw new TimeoutException(string.Format("{0} did not complete within {1}.", description, timeout));
            }
        }

        public void RegisterForHubConnection(string payrollToken, string username, string password, string connectionId, string dbDescription)
        {
            RaiseStateChangedEvent(LogSource, "RegisterForHubConnection requested: Payroll DB Name: " + dbDescription + "; Hub connection Id: " + connectionId);

            // Only the token, user name and password go to the hub; connectionId and dbDescription
            // are used just in log text.
            WaitForHubCall(signalRHub.Invoke<SignalRCore.SignalRMessage>("RegisterForHubConnection", payrollToken, username, password), HubCallTimeout, "Registering " + dbDescription + " on hub connection " + connectionId);

            RaiseStateChangedEvent(LogSource, "RegisterForHubConnection completed: Payroll DB Name: " + dbDescription + "; Hub connection Id: " + connectionId);
        }

        public Task<SignalRCore.SignalRMessage> SendMessage(SignalRCore.SignalRMessage message)
        {
            // Reads message.ConnectionId before the call, so a null message throws here; the hub
            // task is returned for the caller to await.
            RaiseStateChangedEvent(LogSource, "SendMessage: ConnId=" + message.ConnectionId.ToString());
            return signalRHub.Invoke<SignalRCore.SignalRMessage>("SendMessage", message);
        }

        public void EndSendMessage(SignalRCore.SignalRMessage message)
        {
            object[] args = { message };

            // The array fills Invoke's params argument, so the hub receives the message as its
            // single argument.
            signalRHub.Invoke("EndSendMessage", args);
        }

        public void DisconnectHubConnection(string payrollToken, string username, string password, string connectionId, string dbDescription)
        {
            RaiseStateChangedEvent(LogSource, "DisconnectHubConnection requested: Payroll DB Name: " + dbDescription + "; Hub connection Id: " + connectionId);

            WaitForHubCall(signalRHub.Invoke<SignalRCore.SignalRMessage>("DisconnectHubConnection", payrollToken, username, password), HubCallTimeout, "Disconnecting " + dbDescription + " from hub connection " + connectionId);

            RaiseStateChangedEvent(LogSource, "DisconnectHubConnection completed: Payroll DB Name: " + dbDescription + "; Hub connection Id: " + connectionId);
        }

        [ExcludeFromCodeCoverage]
        public void DisconnectHubConnections(List<string> apiConnectionUserNames, string connectionId)
        {
            RaiseStateChangedEvent(LogSource, "DisconnectHubConnections requested: Hub connection Id: " + connectionId);

            // The list and connection id go to the hub; the list count appears only in the timeout
            // text.
            WaitForHubCall(signalRHub.Invoke<SignalRCore.SignalRMessage>("DisconnectHubConnections", apiConnectionUserNames, connectionId), HubCallTimeout, string.Format("Disconnecting the hub connections of {0} databases from hub connection {1}", apiConnectionUserNames.Count, connectionId));

            RaiseStateChangedEvent(LogSource, "DisconnectHubConnections completed: Hub connection Id: " + connectionId);
        } 

        #region EventLog
        /// <summary>
        /// Appends each connection field only when non-empty, while URL and protocol are always
        /// appended; with no connection the result is just the message, the separator and empty URL
        /// and protocol entries.
        /// </summary>
        private string ExtendedLogs(string message)
        {
            var connectionId = hubConnection?.ConnectionId;
            var connectionToken = hubConnection?.ConnectionToken;
            var connectionState = hubConnection?.State.ToString();
            var lastError = hubConnection?.LastError?.ToString();
            var lastMessageId = hubConnection?.MessageId;
            var transportName = hubConnection?.Transport?.Name;
            var url = hubConnection?.Url;
            var protocol = hubConnection?.Protocol;
            
            var connectionDetails = new StringBuilder();
            if (!string.IsNullOrEmpty(connectionId))
                connectionDetails.Append(" ConnectionId: " + connectionId + "; ");
            if (!string.IsNullOrEmpty(connectionToken))
                connectionDetails.Append(" ConnectionToken: " + connectionToken + "; ");
            if (!string.IsNullOrEmpty(connectionState))
                connectionDetails.Append(" State: " + connectionState + "; ");
            if (!string.IsNullOrEmpty(lastError))
                connectionDetails.Append(" LastError: " + lastError + "; ");
            if (!string.IsNullOrEmpty(lastMessageId))
                connectionDetails.Append(" LastMessageId: " + lastMessageId + "; ");
            if (!string.IsNullOrEmpty(transportName))
                connectionDetails.Append(" TransportName: " + transportName + "; ");
            connectionDetails.Append(" SignalR URL:" + url + ".");
            connectionDetails.Append(string.Format(" SignalR Protocol: {0}; ", protocol));

            return message + "  -----  " + connectionDetails.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Immutable payload of StateChangedEvent: the combined message text and the user name from the
    /// latest start.
    /// </summary>
    public class StateChangedEventArgs
    {
        public StateChangedEventArgs(string message, string userName)
        {
            Message = message;
            UserName = userName;
        }
        public string Message { get; }
        public string UserName { get; }
    }
}
