/*
 * Runs as a Windows service (ServiceBase) that polls a list of configured databases on two
 * self-rescheduling System.Threading timers. The interval callback reloads settings when due,
 * makes sure a SignalR hub connection exists, then works each database through web API, ZalsaZo
 * SFTP, SBR and periodic lookup jobs, each gated by its own "previous run" timestamp. The webhook
 * callback polls audit records, but only for databases the interval pass last marked eligible in
 * _webhookEligibleDbs. Each callback pauses its own timer before working and rearms it afterwards,
 * so runs of the same callback do not overlap. Both callbacks stop early once StopRequested turns
 * true.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Timers;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using SignalRCore;
using SbrConnectLib;
using EllaLor.Util;
using WebAPIConnectLib.Utils;

namespace EllaLor
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ClientServicesService : ServiceBase
    {
        private const string ErrorBadRequest = "Error: BadRequest";
        private const string ErrorNotFound = "Error: NotFound";
        private const string ParamEmpCode = "empCode";
        private const string ParamIdEmployee = "idEmployee";
        private const string ParamChangedSince = "changedSince";
        private const string MsgEmpLeaveBalancesNotFound = "Employee leave balances not found for employee code: ";
        private const string MsgEmployeeNotFound = "Employee not found for employee code: ";
        private const string MsgEmpLeaveForecastNotFound = "Employee leave forecast not found for employee code: ";
        private const string MsgEmployeeNotFoundForIdEmployee = "Employee not found for idEmployee ";

        /// <summary>
        /// Serialises claiming a callback run against changes to _intervalTimer, so a stop request
        /// and a reschedule cannot interleave.
        /// </summary>
        private readonly object _intervalTimerLock = new object();
        /// <summary>
        /// Starts signalled, meaning no interval run is in progress. It is reset under
        /// _intervalTimerLock when a run is claimed and set again in the finally block of
        /// IntervalTimer_Elapsed, so a waiter can tell when a run has finished.
        /// </summary>
        private readonly ManualResetEventSlim _callbackIdleEvent = new ManualResetEventSlim(true);
        private readonly object _webhookTimerLock = new object();
        /// <summary>
        /// The interval callback first fires 60 seconds after each rearm. Because every run pauses
        /// the timer, the gap is measured from the end of one run to the start of the next.
        /// </summary>
        private TimeSpan mainDelay = new TimeSpan(0, 0, 0, 60, 0);
        /// <summary>
        /// The webhook timer uses the same pause-then-rearm scheme, with a 30-second gap.
        /// </summary>
        private TimeSpan webhookDelay = new TimeSpan(0, 0, 0, 30, 0);
        private System.Threading.Timer _intervalTimer;
        /// <summary>
        /// Volatile because timer threads read it through StopRequested without taking a lock.
        /// </summary>
        private volatile bool _stopRequested;
        private System.Threading.Timer _webhookTimer;

        /// <summary>
        /// Static and shared by both timer callbacks and the static helpers. WebhookTimer_Elapsed
        /// copies it to a local before use.
        /// </summary>
        private static ClientServicesConfigLib.ClientServicesConfigClass _config;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first interval run always reloads the settings.
        /// </summary>
        private DateTime _previousReloadConfig;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first webhook pass always refreshes every database's
        /// webhook setting.
        /// </summary>
        private DateTime _previousWebhookTargetsRefresh;
        /// <summary>
        /// Set by ProcessPeriodicLookups and cleared at the end of each successful interval run. It
        /// is therefore true only for the remainder of a run in which lookups were due.
        /// </summary>
        private static bool _checkEmpById;

        private ClientServicesSignalRClient _signalRClient;

        private const string ApplicationSource = "Application";
        private const string EmployeeTableName = "_iptblEmployee";
        private const string ClientServiceName = "Galnomex Client Service";
        private const string ClientServiceProcessName = "EllaLor";

        private System.ComponentModel.IContainer components;

        public ClientServicesService()
        {
            InitializeComponent();     
        }

        /// <summary>
        /// Returns the position of the first entry that passes isValidWebApiConfig, or -1 when the
        /// list is empty or no entry passes. For example, if entries 0 and 1 lack an API key and
        /// entry 2 is complete, the result is 2.
        /// </summary>
        private int getFirstValidWebApiDbIndex()
        {
            int ret = -1;         
            for (int dbctr = 0; dbctr < _config.DbListArray.Count; dbctr++)
            {
                ClientServicesConfigLib.DbListTable dblt = _config.DbListArray[dbctr];
                if(isValidWebApiConfig(dblt))
                {
                    ret = dbctr;
                    break;
                }
            }
            return ret;            
        }

        private bool isValidWebApiConfig(ClientServicesConfigLib.DbListTable dblt)
        {
            // A blank IntegrationTypes counts as web API enabled. Otherwise the check is a
            // substring match on the enum name, so a list such as "Sbr,WebAPI" qualifies.
            if (string.IsNullOrEmpty(dblt.IntegrationTypes) ||dblt.IntegrationTypes.Contains(ClientServicesConfigLib.IntegrationTypeEnum.WebAPI.ToString()))
            {
                // All three credentials must be non-empty. A key without a user name, for
                // instance, disqualifies the entry.
                if(!string.IsNullOrEmpty(dblt.ApiConnection.ApiKey) && !string.IsNullOrEmpty(dblt.ApiConnection.UserName) && !string.IsNullOrEmpty(dblt.ApiConnection.Password))
                {
                    return true;
                }
            }
            return false;
        }

        private void IntervalTimer_Elapsed(object state)
        {
            // When a stop is already requested, the callback returns without touching the idle
            // event or rearming the timer.
            if (!TryBeginTimerCallback())
            {
                return;
            }
            try
            {
                // Pause the timer so a tick that overran does not start the whole list again
                // from the first database. Rearm only once the run is done.
                PauseIntervalTimer();

                // Pick up service setting changes made since startup, so a DB Connections edit takes
                // effect without a service restart.
                RefreshConfigIfNeeded();

                // Returning here still runs the finally block. RearmIntervalTimer does nothing
                // once a stop is requested, so the timer stays paused.
                if (StopRequested)
                {
                    return;
                }

                // With an empty list there is nothing to connect to or process, so only an error
                // is logged.
                if (_config.DbListArray.Count > 0)
                {
                    // Re-establish the SignalR connection before processing.
                    EnsureSignalRConnection();

                    ProcessAllDatabases();
                }
                else
                {
                    _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error, "Config not loaded correctly, or no DB's setup yet.");
                }

                // Skipped when an exception or the early return leaves the block. In those cases
                // _checkEmpById stays as it was until a later run completes.
                ResetCheckEmpById();
            }
            catch (Exception ex)
            {
                // Any failure that is not caught per database lands here. It is logged so the
                // finally block can still mark the run idle and rearm the timer.
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error, "Unhandled exception on timer: " + ex.Message + "\n" + ex.ToString());
            }
            finally
            {
                // The event is set before rearming. A waiter may therefore see the run as finished
                // just before the timer is rescheduled.
                _callbackIdleEvent.Set();
                RearmIntervalTimer();
            }
        }

        /// <summary>Reserves the timer for this callback, unless a stop has been requested.</summary>
        private bool TryBeginTimerCallback()
        {
            lock (_intervalTimerLock)
            {
                if (StopRequested)
                {
                    return false;
                }
                // Claim the slot while still holding the lock.
                _callbackIdleEvent.Reset();
                return true;
            }
        }

        private void PauseIntervalTimer()
        {
            // An infinite due time and period disables the timer without disposing it.
            ChangeIntervalTimer(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void RearmIntervalTimer()
        {
            ChangeIntervalTimer(mainDelay, mainDelay);
        }

        private void ChangeIntervalTimer(TimeSpan dueTime, TimeSpan period)
        {
            lock (_intervalTimerLock)
            {
                // After a stop, or before the timer exists, no rescheduling is done. This keeps a
                // finishing run from restarting a timer that is being shut down.
                if (StopRequested || _intervalTimer == null)
                {
                    return;
                }
                try
                {
                    _intervalTimer.Change(dueTime, period);
                }
                catch (Exception ex)
                {
                    // A failure from Timer.Change, such as on a disposed timer, is logged as a
                    // warning instead of escaping the callback.
                    LogServiceMessage(ClientServicesConfigLib.MessageEnum.Warning, "Error rescheduling the interval timer. Error: " + ex.Message);
                }
            }
        }

        /// <summary>Writes to the service log, without letting a logging failure escape.</summary>
        private static void LogServiceMessage(ClientServicesConfigLib.MessageEnum messageType, string message)
        {
            try
            {
                // Logging is skipped while no config has been loaded.
                if (_config != null)
                {
                    _config.LogMessage(ApplicationSource, messageType, message);
                }
            }
            catch (Exception)
            {
                // The log file may be locked or the disk full.
            }
        }

        /// <summary>Resets the per-cycle check flag.</summary>
        private static void ResetCheckEmpById()
        {
            _checkEmpById = false;
        }

        /// <summary>
        /// Reloads the service settings every ten minutes.
        /// </summary>
        private void RefreshConfigIfNeeded()
        {
            // For example, a reload at time T is followed by no reload on a tick at T+9 minutes
            // and a reload on the first tick at or after T+10 minutes.
            if (_previousReloadConfig.AddMinutes(10) <= DateTime.Now)
            {
                // If SetConfigDetails throws, the timestamp below is not updated, so the next
                // interval run tries again.
                SetConfigDetails();
                _previousReloadConfig = DateTime.Now;
            }
        }

        /// <summary>
        /// Reconnect if the client was never built, has no connection id, or the connection
        /// reported an error.
        /// </summary>
        private bool NeedsSignalRReconnect()
        {
            // The checks short-circuit from the outermost object inward, so no null member is
            // dereferenced.
            return _signalRClient == null
                || _signalRClient.sigc == null
                || _signalRClient.sigc.hubConnection == null
                || string.IsNullOrEmpty(_signalRClient.sigc.hubConnection.ConnectionId)
                || _signalRClient.sigc.hubConnection.LastError != null;
        }

        private void EnsureSignalRConnection()
        {
            // The hub address is fetched using only the first web-API-valid database, although
            // every database with credentials is registered below.
            int dbIndex = getFirstValidWebApiDbIndex();
            if (dbIndex == -1)
            {
                // No database is configured for the web API, so there is nothing to connect.
                return;
            }
            if (!NeedsSignalRReconnect())
            {
                return;
            }
            // Logs the reason a previously working connection is being replaced, when one was
            // recorded.
            if (_signalRClient != null && _signalRClient.sigc != null
                && _signalRClient.sigc.hubConnection != null
                && _signalRClient.sigc.hubConnection.LastError != null)
            {
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                    _signalRClient.sigc.hubConnection.LastError.ToString());
            }

            ClientServicesConfigLib.DbListTable dbListTable = _config.DbListArray[dbIndex];
            HttpHelper _httpHelper = new HttpHelper();
            // The hub base URL gets "huburl" appended, with a slash inserted only if the base
            // lacks one. Both "base" and "base/" become "base/huburl". The call blocks on .Result
            // until the HTTP request completes.
            var response = _httpHelper.Request(
                HttpMethod.Get,
                (dbListTable.ApiConnection.HubUrl.EndsWith("/") ? dbListTable.ApiConnection.HubUrl + "huburl" : dbListTable.ApiConnection.HubUrl + "/huburl"),
                dbListTable.ApiConnection.ProxyUrl,
                dbListTable.ApiConnection.ProxyUsername,
                dbListTable.ApiConnection.ProxyPassword).Result;
            // The old client is left untouched on this path, because DisposeSignalRClient has not
            // run yet.
            if (response == null)
            {
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error, "Error when connecting to the Hub.");
                // The interval timer stays paused while the callback is still running. The finally
                // block in IntervalTimer_Elapsed rearms it afterwards.
                PauseIntervalTimer();
                return;
            }

            // Strips the double quotes, so a response that arrives as a quoted string becomes the
            // bare hub URL.
            string hubURL = response.Replace("\"", string.Empty);

            // Tear the old connection down properly rather than discarding it.
            DisposeSignalRClient();

            try
            {
                _signalRClient = new ClientServicesSignalRClient(hubURL, new ReceiveMessageHandler(OnRecieveSignalRMessage));
                // Wires the client's log event to the service log. DisposeSignalRClient detaches
                // it again.
                _signalRClient.LogMesssage += new LogMessageHandler(SignalRClient_LogMesssage);

                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error,
                    string.Format("Connecting {0} DBs to SignalR Hub", _config.DbListArray.Count));

                foreach (ClientServicesConfigLib.DbListTable dblt in _config.DbListArray)
                {
                    // Unlike isValidWebApiConfig, this filter ignores IntegrationTypes. Any entry
                    // with all three credentials is registered.
                    if (string.IsNullOrEmpty(dblt.ApiConnection.ApiKey) || string.IsNullOrEmpty(dblt.ApiConnection.UserName) || string.IsNullOrEmpty(dblt.ApiConnection.Password))
                    {
                        continue;
                    }
                    try
                    {
                        // Attaches this database's credentials and proxy to the shared client
                        // first, then registers the database under its description.
                        _signalRClient.AttachConnectionToApiKey(dblt.ApiConnection.ApiKey, dblt.ApiConnection.UserName, dblt.ApiConnection.Password, dblt.ApiConnection.ProxyUrl, dblt.ApiConnection.ProxyUsername, dblt.ApiConnection.ProxyPassword);
                        _signalRClient.RegisterForHubConnection(dblt.ApiConnection.ApiKey, dblt.ApiConnection.UserName, dblt.ApiConnection.Password, dblt.DbDescription);
                    }
                    catch (AggregateException regEx) when (!ContainsUnauthorized(regEx))
                    {
                        _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                            "Error registering " + dblt.DbDescription + " with the SignalR Hub, continuing with the remaining databases. Error: " + GetInnerExceptionMessages(regEx));
                    }
                    catch (Exception regEx) when (!(regEx is AggregateException))
                    {
                        _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                            "Error registering " + dblt.DbDescription + " with the SignalR Hub, continuing with the remaining databases. Error: " + GetInnerExceptionMessages(regEx));
                    }
                }
            }
            catch (AggregateException ex)
            {
                HandleSignalRAggregateException(ex);
            }
            catch (Exception ex)
            {
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                    "Error direct connecting server.  Error: " + GetInnerExceptionMessages(ex));
                // Nulling the client makes NeedsSignalRReconnect true, so the next interval run
                // builds a new client. The AggregateException path above leaves the field as it
                // is.
                _signalRClient = null;
            }
        }

        private void DisposeSignalRClient()
        {
            ClientServicesSignalRClient old = _signalRClient;
            // Clear the field before disconnecting.
            _signalRClient = null;
            if (old == null)
            {
                return;
            }
            try
            {
                // A new delegate for the same static method compares equal to the one added, so
                // this removal detaches the original subscription.
                old.LogMesssage -= new LogMessageHandler(SignalRClient_LogMesssage);
                old.Disconnect();
            }
            catch (Exception ex)
            {
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                    "Error closing the previous SignalR connection. Error: " + GetInnerExceptionMessages(ex));
            }
        }

        /// <summary>True when the aggregate contains an HTTP 401, i.e. the credentials are wrong.</summary>
        private static bool ContainsUnauthorized(AggregateException aggEx)
        {
            // Flatten unwraps nested aggregates, so a 401 buried in an inner AggregateException is
            // still found. Exceptions with no Response are treated as not unauthorized.
            return aggEx.Flatten().InnerExceptions
                .OfType<HttpClientException>()
                .Any(httpEx => httpEx.Response != null && httpEx.Response.StatusCode == HttpStatusCode.Unauthorized);
        }

        private void HandleSignalRAggregateException(AggregateException aggEx)
        {
            // Each flattened inner exception is logged on its own. HTTP errors and other errors
            // get different message text.
            foreach (System.Exception ex in aggEx.Flatten().InnerExceptions)
            {
                HttpClientException httpClientEx = ex as HttpClientException;
                if (httpClientEx != null)
                {
                    bool unauthorized = httpClientEx.Response.StatusCode == HttpStatusCode.Unauthorized;
                    _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                        "Error direct connecting to server, auto restarting MCS: " + GetInnerExceptionMessages(ex)
                        + (unauthorized ? " Most likely the service username or password is incorrect." : string.Empty));

                    // Only a 401 calls AutoRestartService. Other HTTP status codes are logged and
                    // nothing more is done.
                    if (unauthorized)
                    {
                        AutoRestartService();
                    }
                }
                else
                {
                    _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning,
                        "Error direct connecting to server. Error: " + GetInnerExceptionMessages(ex));
                }
            }
        }

        /// <summary>
        /// Runs every configured database through the scheduled checks.
        /// </summary>
        /// <remarks>
        /// A per-database handler guards each database in a timer iteration, so one failing
        /// database can not stop the remaining databases being processed.
        /// </remarks>
        private void ProcessAllDatabases()
        {
            for (int dbctr = 0; dbctr < _config.DbListArray.Count; dbctr++)
            {
                // Checked before each database, so a stop takes effect between databases rather
                // than inside one.
                if (StopRequested)
                {
                    _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error,
                        "Service stop requested, abandoning the remaining databases on this timer cycle.");
                    return;
                }
                try
                {
                    // Exceptions from one database are logged here, so the loop continues with the
                    // next index.
                    ProcessSingleDatabase(dbctr);
                }
                catch (Exception ex)
                {
                    _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error,
                        "Unhandled exception on timer: " + ex.Message + "\n" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// True once a stop has been requested.
        /// </summary>
        private bool StopRequested
        {
            get
            {
                return _stopRequested;
            }
        }

        private void ProcessSingleDatabase(int i)
        {
            if (StopRequested)
            {
                return;
            }

            ClientServicesConfigLib.DbListTable dblt = _config.DbListArray[i];

            // Records which database is being processed on the field _currentDbDescription.
            _currentDbDescription = dblt.DbDescription;

            string machineName;
            // A Valbedor database claimed by another machine within the last day is skipped
            // entirely this run. Its webhooks are disabled until a later run finds it current.
            if (!ourMcsIsCurrent(dblt, out machineName))
            {
                _webhookEligibleDbs[dblt.DbListId] = false;
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Warning, "The MCS cannot connect, connected to by a different MCS Server " + machineName + ".");
            }
            else
            {
                // An entry with a FailCount of 5 or more has all scheduled jobs skipped and is
                // marked ineligible for webhooks.
                if (dblt.FailCount < 5)
                {
                    // Eligibility is recomputed on each pass. ProcessAuditWebhooksForDatabase
                    // reads it on the webhook timer's thread.
                    _webhookEligibleDbs[dblt.DbListId] = isValidWebApiConfig(dblt);
                    // The four job groups run in a fixed order, with a stop check between each, so
                    // a stop request abandons only the groups not yet started.
                    ProcessWebApiScheduledTasks(dblt, i);
                    if (StopRequested)
                    {
                        return;
                    }
                    ProcessZalsaZoTasks(dblt, i);
                    if (StopRequested)
                    {
                        return;
                    }
                    ProcessSbrTasks(dblt, i);
                    if (StopRequested)
                    {
                        return;
                    }
                    ProcessPeriodicLookups(dblt, i);
                }
                else
                {
                    _webhookEligibleDbs[dblt.DbListId] = false;
                }
            }
        }

        private void ProcessWebApiScheduledTasks(ClientServicesConfigLib.DbListTable dblt, int i)
        {
            if(!isValidWebApiConfig(dblt))
            {
                return;
            }
            // Each job group has its own timestamp and interval in seconds. With a 300-second
            // interval and a previous run at T, the group runs on the first tick at or after
            // T+300. The timestamp is written only after the calls return, so a throw leaves it
            // unchanged and the group is retried on the next run.
            if (dblt.PreviousEmployeeChangesDateTime.AddSeconds(dblt.IntervalEmployeeChangesSeconds) <= DateTime.Now)
            {
                if(dblt.DbType == ClientServicesConfigLib.DbTypeEnum.Valbedor)
                {
                    GetChangeEmployeeToStagedTables(_config.DbListArray[i]);
                }
                else if(dblt.DbType == ClientServicesConfigLib.DbTypeEnum.WePortal)
                {
                    WePostChangedEmployeeServices(_config.DbListArray[i]);
                }
                // Advances even for database types that are neither Valbedor nor WePortal, for
                // which no call was made.
                _config.DbListArray[i].PreviousEmployeeChangesDateTime = DateTime.Now;
            }
            if (dblt.PreviousCheckPayrollDateTime.AddSeconds(dblt.IntervalCheckPayrollSeconds) <= DateTime.Now)
            {
                // Every type other than Valbedor takes the WePortal path here, including types
                // that the employee-changes branch above skips.
                if(dblt.DbType == ClientServicesConfigLib.DbTypeEnum.Valbedor)
                {
                    PutChangeEmployeeToWebApi(_config.DbListArray[i]);
                }
                else
                {
                    WePutChangeEmployeeToWebApi(_config.DbListArray[i]);
                }
                _config.DbListArray[i].PreviousCheckPayrollDateTime = DateTime.Now;
            }
            // The leave interval is capped at 900 seconds. A setting of 3600 gives checks every 15
            // minutes, while a setting of 60 stays at 60.
            if (dblt.PreviousCheckLeaveDateTime.AddSeconds(Math.Min(dblt.IntervalCheckLeaveSeconds, 900)) <= DateTime.Now)
            {
                GetChangeLeaveToStagedTables(_config.DbListArray[i]);
                GetLeaveAppToFinaliseLeaveApplicationTable(_config.DbListArray[i]);
                GetAnnualisedSalImportSourceIntoTable(_config.DbListArray[i]);
                _config.DbListArray[i].PreviousCheckLeaveDateTime = DateTime.Now;
            }
            if (dblt.PreviousCheckTransImportDateTime.AddSeconds(dblt.IntervalCheckTransImportSeconds) <= DateTime.Now)
            {
                GetMifDataToTransImportTable(_config.DbListArray[i]);
                _config.DbListArray[i].PreviousCheckTransImportDateTime = DateTime.Now;
            }
        }

        private void WebhookTimer_Elapsed(object state)
        {
            // Pausing first keeps a slow pass from overlapping the next one. A false result means
            // a stop is requested, there is no timer, or the change failed, and in each case no
            // pass runs.
            if (!ChangeWebhookTimer(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan))
            {
                return;
            }

            try
            {
                // Working from a local copy means the whole pass uses one config instance, even if
                // the static field is reassigned meanwhile.
                ClientServicesConfigLib.ClientServicesConfigClass config = _config;
                if (config != null && config.DbListArray.Count > 0)
                {
                    ProcessWebhooksForAllDatabases(config);
                }
            }
            catch (Exception ex)
            {
                _config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error,
                    "Unhandled exception on webhook timer: " + ex.Message + "\n" + ex.ToString());
            }

            // Reached even after a failure, because the catch above absorbs every exception. Once
            // a stop is requested, ChangeWebhookTimer leaves the timer paused.
            ChangeWebhookTimer(webhookDelay, webhookDelay);
        }

        private bool ChangeWebhookTimer(TimeSpan dueTime, TimeSpan period)
        {
            // The lock keeps a stop request from interleaving with the null check and the Change
            // call.
            lock (_webhookTimerLock)
            {
                if (StopRequested || _webhookTimer == null)
                {
                    return false;
                }
                try
                {
                    _webhookTimer.Change(dueTime, period);
                    return true;
                }
                catch (Exception ex)
                {
                    LogServiceMessage(ClientServicesConfigLib.MessageEnum.Warning, "Error rescheduling the webhook timer. Error: " + ex.Message);
                    return false;
                }
            }
        }

        private void ProcessWebhooksForAllDatabases(ClientServicesConfigLib.ClientServicesConfigClass config)
        {
            // Decided once per pass, so either every database in this pass refreshes its webhook
            // setting or none does.
            bool refreshTargets = _previousWebhookTargetsRefresh.AddMinutes(10) <= DateTime.Now;
            // Iterates over a copy rather than the live collection, so changes made elsewhere
            // during the pass do not disturb the loop.
            foreach (ClientServicesConfigLib.DbListTable dblt in config.DbListArray.ToList())
            {
                if (StopRequested)
                {
                    return;
                }

                try
                {
                    if (refreshTargets)
                    {
                        // Pick up webhook setting changes made without a restart.
                        RefreshWebhooksEnabled(dblt);
                    }
                    // Runs after any refresh, so a webhook setting changed in the database takes
                    // effect in the same pass.
                    ProcessAuditWebhooksForDatabase(dblt);
                }
                catch (Exception ex)
                {
                    config.LogMessage(ApplicationSource, ClientServicesConfigLib.MessageEnum.Error,
                        "Unhandled exception on webhook timer: " + ex.Message + "\n" + ex.ToString());
                }
            }

            // A pass abandoned by a stop request does not record the refresh, so the next pass
            // refreshes again.
            if (refreshTargets)
            {
                _previousWebhookTargetsRefresh = DateTime.Now;
            }
        }

        /// <summary>
        /// Polls a database's audit records for webhooks, on that database's configured cadence.
        /// Guarded per database, like the other scheduled checks, so a failure here does not stop
        /// polling the remaining databases.
        /// </summary>
        private void ProcessAuditWebhooksForDatabase(ClientServicesConfigLib.DbListTable dblt)
        {
            // Skip here rather than inside the cadence so a disabled or invalid configuration
            // does not advance the cadence.
            bool eligible;
            // A database missing from the map has not yet been through an interval pass, so its
            // webhooks wait until that pass has run.
            if (!_webhookEligibleDbs.TryGetValue(dblt.DbListId, out eligible) || !eligible)
            {
                return;
            }
            // With a 120-second interval and a previous poll at T, polling resumes on the first
            // webhook tick at or after T+120.
            if (!dblt.WebhooksEnabled
                || dblt.PreviousCheckAuditWebhookDateTime.AddSeconds(dblt.IntervalCheckAuditWebhookSeconds) > DateTime.Now)
            {
                return;
            }
            PollAuditTableForWebhooks(dblt);
            // Stamped only after a poll returns normally. If the poll throws, the timestamp stays
            // unchanged and the next webhook tick retries.
            dblt.PreviousCheckAuditWebhookDateTime = DateTime.Now;
        }

        private void ProcessZalsaZoTasks(ClientServicesConfigLib.DbListTable dblt, int i)
        {
            // Unlike the web API check, a blank IntegrationTypes does not enable this integration.
            // The enum name must appear somewhere in the text.
            if (string.IsNullOrEmpty(dblt.IntegrationTypes) || !dblt.IntegrationTypes.Contains(ClientServicesConfigLib.IntegrationTypeEnum.ZalsaZoSftp.ToString()))
            {
                return;
            }

            // Pay advice and leave balances share one cadence, and the XML import uses a separate
            // one.
            if (dblt.PreviousIntervalZalsaZoCheckPayAdviceChanges.AddSeconds(dblt.IntervalZalsaZoCheckPayAdviceChanges) <= DateTime.Now)
            {
                ExportPayAdviceToZalsaZoSftp(_config.DbListArray[i]);
                ExportLeaveBalancesToZalsaZoSftp(_config.DbListArray[i]);
                _config.DbListArray[i].PreviousIntervalZalsaZoCheckPayAdviceChanges = DateTime.Now;
            }
            if (dblt.PreviousIntervalZalsaZoCheckEmployeeChanges.AddSeconds(dblt.IntervalZalsaZoCheckEmployeeChanges) <= DateTime.Now)
            {
                ImportXmlFromZalsaZoSftp(_config.DbListArray[i]);
                _config.DbListArray[i].PreviousIntervalZalsaZoCheckEmployeeChanges = DateTime.Now;
            }
        }

        private static void ProcessSbrTasks(ClientServicesConfigLib.DbListTable dblt, int i)
        {
            // Requires the Sbr name in IntegrationTypes, matched as a substring like the other
            // integration checks.
            if (string.IsNullOrEmpty(dblt.IntegrationTypes) || !dblt.IntegrationTypes.Contains(ClientServicesConfigLib.IntegrationTypeEnum.Sbr.ToString()))
            {
                return;
            }
            // The cadence comes from SbrConfig.RetrySeconds, not from an interval setting on the
            // entry itself.
            if (dblt.PreviousCheckSBRDateTime.AddSeconds(dblt.SbrConfig.RetrySeconds) <= DateTime.Now)
            {
                // The workflow is built from the whole shared config rather than from this entry
                // alone.
                var sbrWorkFlow = new SbrWorkFlow(_config);
                sbrWorkFlow.SbrProcessOutstandingRequests();
                _config.DbListArray[i].PreviousCheckSBRDateTime = DateTime.Now;
            }
        }

        private void ProcessPeriodicLookups(ClientServicesConfigLib.DbListTable dblt, int i)
        {
            // Lookups run at most once every three hours per database. The stamp is set at the end
            // even when the web API config is invalid, so the next attempt also waits three hours.
            if (_config.DbListArray[i].PreviousPostLookupsDateTime.AddHours(3) > DateTime.Now)
            {
                return;
            }
            _checkEmpById = true;// print error msg only during scheduling lookups , otherwise not 
            try
            {
                if (dblt.DbType == ClientServicesConfigLib.DbTypeEnum.Valbedor)
                {
                    // Writes this machine's claim on a Valbedor database, which ourMcsIsCurrent
                    // reads on later passes. A failed write is logged, and the lookups below still
                    // run.
                    DorriRex.Utils.Helper.setCurrentMCS(dblt.DbServerName, dblt.DbName, dblt.DbUserName, dblt.DbPassword);
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, ClientServicesConfigLib.MessageEnum.Warning, "Error writing current MCS " + ex.ToString(), true);
            }
            if (isValidWebApiConfig(dblt))
            {
                if (dblt.DbType == ClientServicesConfigLib.DbTypeEnum.Valbedor)
                {
                    PostLookupsToWebApi(dblt);
                    PostUserDefinedFieldToWebApi(dblt);
                    PostPayFrequencyToWebApi(dblt);
                    PostLeaveReasonListToApi(dblt);
                    GetLeaveAppToFinaliseLeaveApplicationTable(dblt);
                    GetChangeEmployeeToStagedTables(dblt);
                }
                else if (dblt.DbType == ClientServicesConfigLib.DbTypeEnum.WePortal)
                {
                    WePostLookupsToWebApi(dblt);
                    WePostPayFrequencyToWebApi(dblt);
                }
                // Runs for every database type with a valid web API config, not only Valbedor and
                // WePortal.
                PostServiceInfosToWebApi(dblt);
            }
            _config.DbListArray[i].PreviousPostLookupsDateTime = DateTime.Now;
        }

        /// <summary>
        /// The stored setting has the form "date (machine)". The date is the text before the space
        /// that precedes "(", and the machine name is the text inside the parentheses. This service
        /// may proceed if it owns the claim, or if the claim is more than a day old. A blank
        /// setting, a parse failure or a non-Valbedor type all count as current.
        /// </summary>
        private bool ourMcsIsCurrent(ClientServicesConfigLib.DbListTable dblt, out string machineName)
        {
            machineName = string.Empty;
            // Only Valbedor databases carry a claim. Every other type skips straight to the final
            // return true.
            if (dblt.DbType == ClientServicesConfigLib.DbTypeEnum.Valbedor)
            {
                try
                {
                    string setting = DorriRex.Utils.Helper.getCurrentMCS(dblt.DbServerName, dblt.DbName, dblt.DbUserName, dblt.DbPassword);
                    if (string.IsNullOrEmpty(setting))
                    {
                        return true;
                    }
                    else
                    {
                        // For a setting "D (HOST1)", where D is the date text, IndexOf("(") finds
                        // the parenthesis. Subtracting one also drops the preceding space, leaving
                        // D to parse. A setting without "(" makes Substring throw, which is caught
                        // below.
                        DateTime mcsDate = DateTime.Parse(setting.Substring(0, setting.IndexOf("(") - 1));
                        // Takes everything after "(", giving "HOST1)". The next line removes the
                        // final character to leave "HOST1".
                        machineName = setting.Substring(setting.IndexOf("(") + 1);
                        machineName = machineName.Substring(0, machineName.Length - 1);
                        // Another machine's claim older than one day is treated as abandoned, so
                        // this service may proceed.
                        if (machineName == System.Environment.MachineName || mcsDate.AddDays(1) < DateTime.Now)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After logging, control falls through to return true, so a read or parse
                    // failure never blocks processing.
                    LogMessageToDBAndConfig(dblt, ClientServicesConfigLib.MessageEnum.Warning, "Error getting current MCS details " + ex.ToString(), true);
                }
            }
            return true;
        }

        private static void SignalRClient_LogMesssage(string message, string application = "Application")
        {
            // Every message from the SignalR client is logged at Error level under the application
            // name it supplies.
            _config.LogMessage(application, ClientServicesConfigLib.MessageEnum.Error, message);
        }

        /// <summary>
        /// Scopes the transient-failure retry budget to this inbound message.
        /// </summary>
        private void OnRecieveSignalRMessage(SignalRCore.SignalRMessage msg, ClientServicesSignalRClient receivedOn)
        {
            // The scope is disposed when the core handler returns or throws, so each message gets
            // a fresh budget and never inherits another's.
            using (DorriRex.Utils.TransientSqlRetry.BeginBudgetScope())
            {
                OnRecieveSignalRMessageCore(msg, receivedOn);
            }
        }
    }
}
