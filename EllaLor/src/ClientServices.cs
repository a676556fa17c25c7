using System;
using System.Collections.Generic;
using System.ServiceProcess;
using SignalRClientLib;
using Microsoft.AspNet.SignalR.Client;
using SignalRCore;


namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
    }

    /// <summary>
    /// Represents a single entry in the H_Evod_Audit table.
    /// </summary>
    internal sealed class AuditEntry
    {
        public long   IdAudit      { get; set; }
        public string TableName    { get; set; }
        public string TableId      { get; set; }
        public string FieldName    { get; set; }
        public string Application  { get; set; }
        public string AgentName    { get; set; }
        public DateTime UpdateDate { get; set; }
        public string NewValue     { get; set; }
        public int?   ResolvedEmployeeId { get; set; }
    }

    /// <summary>
    /// Helper methods for parsing and grouping audit table rows.
    /// </summary>
    internal static class AuditRowParser
    {
        /// <summary>
        /// Converts a raw result-set row (column array) into a strongly-typed AuditEntry.
        /// Row layout SELECT t.iEvodAuditID, t.cTableName, t.cTableID, t.cFieldName,
        ///   t.cApplication, t.cAgentName, t.cUpdateDate, t.cNewValue, iResolvedEmployeeId.
        /// </summary>
        public static AuditEntry ParseAuditRow(object[] row)
        {
            // Expects at least eight columns in the order listed above; a shorter row throws
            // IndexOutOfRangeException and a null or non-numeric audit ID throws from Convert.
            // Text columns are trimmed and null becomes an empty string.
            return new AuditEntry
            {
                IdAudit             = Convert.ToInt64(row[0]),
                TableName           = row[1] != null ? row[1].ToString().Trim() : string.Empty,
                TableId             = row[2] != null ? row[2].ToString().Trim() : string.Empty,
                FieldName           = row[3] != null ? row[3].ToString().Trim() : string.Empty,
                Application         = row[4] != null ? row[4].ToString().Trim() : string.Empty,
                AgentName           = row[5] != null ? row[5].ToString().Trim() : string.Empty,
                UpdateDate          = row[6] != null ? Convert.ToDateTime(row[6]) : DateTime.UtcNow,
                NewValue            = row[7] != null ? row[7].ToString().Trim() : string.Empty,
                ResolvedEmployeeId  = row.Length > 8 && row[8] != null ? (int?)Convert.ToInt32(row[8]) : null
            };
        }

        /// <summary>
        /// Groups a list of raw audit rows by employee ID using the pre-resolved iResolvedEmployeeId
        /// emitted by the audit-rows SQL. Tracks the highest audit ID seen via the ref parameter.
        /// </summary>
        public static Dictionary<string, List<AuditEntry>> GroupAuditRowsByEmployee(
            IList<object[]> auditRows,
            ref long maxAuditId,
            Action<string> logWarning = null)
        {
            // Groups keep the order in which rows arrive; an empty input returns an empty map and
            // leaves maxAuditId unchanged.
            Dictionary<string, List<AuditEntry>> entryMap = new Dictionary<string, List<AuditEntry>>();

            foreach (object[] row in auditRows)
            {
                AuditEntry entry = ParseAuditRow(row);
                // The maximum is raised before the unresolved check, so skipped rows still advance
                // the high-water mark and are never read again on the next poll.
                if (entry.IdAudit > maxAuditId) maxAuditId = entry.IdAudit;

                // A row whose employee could not be resolved is dropped rather than grouped under
                // a placeholder key; with no logger it is dropped silently.
                if (!entry.ResolvedEmployeeId.HasValue)
                {
                    if (logWarning != null)
                        logWarning(string.Format(
                            "PollAuditTableForWebhooks: Skipping audit row iEvodAuditID={0} — could not resolve idEmployee from cTableName={1}, cTableID={2} (subtable record may have been deleted).",
                            entry.IdAudit, entry.TableName, entry.TableId));
                    continue;
                }

                // Keys use the invariant culture so the same employee always maps to the same
                // string key, whatever culture the service thread runs under.
                string key = entry.ResolvedEmployeeId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (!entryMap.ContainsKey(key)) entryMap[key] = new List<AuditEntry>();
                entryMap[key].Add(entry);
            }

            return entryMap;
        }
    }

    /// <summary>
    /// Handles SignalR client connections associated with the microservice.
    /// </summary>
    public class ClientServicesSignalRClient
    {
        #region Private Members
        public SignalRClientLib.SignalRConnect sigc; 
        ReceiveMessageHandler onReceiveMessage;
        #endregion
        #region Events
        /// <summary>
        /// Pass a message back to the calling process (if there is one)
        /// </summary>
        public event LogMessageHandler LogMesssage;
        private void OnLogMessage(string message, string application = "Application")
        {
            if (LogMesssage != null)
            {
                LogMesssage(message, application);
            }
        }
        #endregion Events
        #region Connect to, and disconnect from, SignalR Hubs
        #region Connect
        /// <summary>
        /// Initial creation of SignalRConnect object. AttachConnectionToApiKey will take things further.
        /// </summary>
        /// <param name="URI"></param>
        /// <param name="OnReceiveMessage"></param>
        public ClientServicesSignalRClient(string URI, ReceiveMessageHandler OnReceiveMessage)
        {
            onReceiveMessage = OnReceiveMessage;

            sigc = new SignalRClientLib.SignalRConnect(URI);
        }
        private void hubConnection_Reconnected()
        {
            OnLogMessage(string.Format("Connection Reconnected. Connection: {0}", sigc.hubConnection.ConnectionId));
        }

        private void sigc_ConnectionClosed()
        {
            OnLogMessage(string.Format("Connection Closed"));
            // A closed connection tears down the whole client; sigc is null afterwards and must be
            // recreated before reuse.
            Disconnect();
        }

        /// <summary>
        /// Register a client ID and API key pair to enable sending and receiving messages with another user with same credentials.
        /// </summary>
        /// <param name="UserName">the login for this client; recorded in hub state along with connection ID for future messages to client</param>
        /// <param name="Password">password associated with login</param>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage()]
        public void AttachConnectionToApiKey(string ApiKey, string UserName, string Password, string ProxyUrl, string ProxyUsername, string ProxyPassword)
        {
            // Runs only while there is no hub connection, so a second call does not subscribe the
            // handlers twice.
            if (sigc.hubConnection == null)
            {
                sigc.StartConnectionToApiKey(UserName, Password, ApiKey, ProxyUrl, ProxyUsername, ProxyPassword);

                sigc.StateChangedEvent += Sigc_StateChangedEvent;

                // The handler captures UserName so each reply is sent back under the name this
                // connection logged in with.
                sigc.signalRHub.On<SignalRMessage>("receiveMessage", (p1) => { DispatchReceivedMessage(p1, UserName); });
            }
        }

        public void DispatchReceivedMessage(SignalRMessage request, string userName)
        {
            // Builds the reply by swapping roles: this client becomes the sender and the original
            // sender the recipient, with ResponseDate stamped in UTC. The remaining request fields
            // are carried over as they are.
            SignalRMessage msg = new SignalRMessage()
            {
                SenderName = userName,
                MessageId = request.MessageId, ConnectionId = request.ConnectionId,
                RecipientName = request.SenderName, RequestDate = request.RequestDate,
                RequestType = request.RequestType, ResponseDate = DateTime.UtcNow,
                RequestParams = request.RequestParams, RequestParamsList = request.RequestParamsList,
                DatabaseToken = request.DatabaseToken
            };

            if (onReceiveMessage != null)
            {
                // The delegate gets this client so the handler can answer over the same
                // connection.
                onReceiveMessage(msg, this);
            }
        }

        private void Sigc_StateChangedEvent(object sender, SignalRClientLib.StateChangedEventArgs e)
        {
            // Routed through OnLogMessage, which does nothing if nothing has subscribed to
            // LogMesssage.
            OnLogMessage(e.Message, "SignalRConnect");
        }

        /// <summary>
        /// Register for the user-based connection in the Hub's stateful dictionary. 
        /// This allows messages to be sent directly to the user connection/s associated with the username.
        /// </summary>
        public void RegisterForHubConnection(string payrollToken, string username, string password, string dbDescription)
        {
            // Uses the current hub connection ID, so it must be called after
            // AttachConnectionToApiKey has started the connection.
            sigc.RegisterForHubConnection(payrollToken, username, password, sigc.hubConnection.ConnectionId, dbDescription);
        }
        #endregion Connect
        #region Disconnect
        /// <summary>
        /// Unregister from the Hub.
        /// </summary>
        public void DisconnectHubConnection(string payrollToken, string username, string password, string dbDescription)
        {
            sigc.DisconnectHubConnection(payrollToken, username, password, sigc.hubConnection.ConnectionId, dbDescription);
        }

        /// <summary>
        /// Sign off all connections for a list of users.
        /// </summary>
        /// <param name="apiConnectionUserNames"></param>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DisconnectHubConnections(List<string> apiConnectionUserNames)
        {
            sigc.DisconnectHubConnections(apiConnectionUserNames, sigc.hubConnection.ConnectionId);
        }

        public void EndSendMessage(SignalRMessage msg)
        {
            sigc.EndSendMessage(msg);
        }

        public void Disconnect()
        {
            // Makes Disconnect safe to call twice, for example from both a close event and an
            // explicit shutdown.
            if (sigc == null)
            {
                return;
            }

            sigc.CloseConnectionToApiKey("");


            // Unsubscribed before disposal so the disposed connection no longer raises events into
            // this object.
            sigc.StateChangedEvent -= Sigc_StateChangedEvent;
            sigc.Dispose();
            sigc = null;

        }
        #endregion Disconnect
        #endregion Connect to, and disconnect from, SignalR Hubs
    }
}
