/*
 * Starts and stops the Windows service, and holds the per-database work that the start path and
 * the timers use. OnStart loads configuration through SetConfigDetails, checks the payroll schema
 * and the machine's date format, starts employee-sync setup on a background task, then arms the
 * interval and webhook timers. StopService can end the service when one of these checks fails.
 * OnStop tears down in a fixed order: webhook timer, a bounded wait for a running interval
 * callback, the interval timer, SignalR, then the shared NHibernate session factories. The other
 * methods build a ValbedorDbContext from a DbListTable entry to answer a paged leave-balance
 * request, refresh a database's webhook targets and move pending ChangeEmployee rows into staged
 * tables. Shared state includes _config, the timers and their locks, _callbackIdleEvent,
 * _stopRequested, _checkEmpById and the webhook caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Install;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mime;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using DorriRex.Utils;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using RalreNo;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Http.Headers;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using SignalRCore;

using NHibernate;
using SbrConnectLib;
using Microsoft.AspNet.SignalR.Client.Transports;



namespace EllaLor
{
    /// <summary>
    ///     The Galnomex Client Service is a Window Service project that has the following purposes:
    ///     1. it runs on customer environment to process ESS Web request
    ///     2. Synchronise ESS Web employee information back to Galnomex Payroll database
    ///     3. Payroll Interface use
    ///     There are three DB accesses currently defined by this service:
    ///     1.  Common Database.   This is a Galnomex database that is used to hold _iptblOptions, _iptblLicence settings.
    ///     2.  Payroll Database.  This can either be a SQL server database or a WebApi Server.
    ///     3.  ESS Web Databases, in multiple installations there will be multiple customer DBs that the services will need to access.
    ///     This allows each DB to access to use their own credentials.
    /// </summary>
    public partial class ClientServicesService : ServiceBase
    {
        /// <summary>
        /// Exposes the protected OnStart so code outside the service control manager can run the
        /// same start sequence; StopService returns early under a debugger, so this path is not
        /// stopped or killed.
        /// </summary>
        public void StartForDebug(string[] args)
        {
            OnStart(args);
        }

        /// <summary>
        /// Wires the shared SQL retry policy (DorriRex.Utils.TransientSqlRetry)
        /// to the service logger and reports the tuning in effect, so the failed first
        /// attempt of a request is visible in the ClientServices logs and the
        /// configured budget can be confirmed.
        /// </summary>
        private static void ConfigureSqlRetryLogging()
        {
            TransientSqlRetry.RetryLogger = (attempt, maxAttempts, sqlErrorNumber, message) =>
                _config.LogMessage(ApplicationSource, MessageEnum.Information,
                    $"Transient SQL failure, retrying: attempt {attempt} of {maxAttempts}, SQL error {sqlErrorNumber}. {message}");
            _config.LogMessage(ApplicationSource, MessageEnum.Information,
                $"SQL retry configured: count={TransientSqlRetry.RetryCount}, " +
                $"interval={TransientSqlRetry.RetryIntervalSeconds}s, " +
                $"budget={TransientSqlRetry.TotalBudgetSeconds}s");
        }

        protected override void OnStart(string[] args)
        {
            // Must run first: on the first start it creates _config, and every later step,
            // including the log call that follows, reads it.
            SetConfigDetails();
            _config.LogMessage(ApplicationSource, MessageEnum.Information, "Service started");
            ConfigureSqlRetryLogging();

            // Runs before the date check and the sync setup, so a payroll schema without the
            // expected columns is reported first; when StopService does not end the process, as
            // under a debugger, startup carries on to the later steps.
            ValidatePayrollDb();

            // Every check in this block logs through the first DB entry, so the block needs at
            // least one configured database; the timers further down are armed either way.
            if (_config.DbListArray.Count > 0)
            {
                var dbDescription = _config.DbListArray[0].DbDescription;
                // The first entry's description is swapped for a fixed label so the date-check
                // messages are logged under it, and the saved description is put back once the
                // block's work has been started.
                _config.DbListArray[0].DbDescription = "Date Format Validation";
                string shortDatePattern = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                // A day-first date is parsed with the en-au culture and turned back into text with
                // the current culture; the two strings match only when the machine's short date
                // pattern is also day-first with a two-digit month and slashes, so a month-first
                // pattern gives different text and the service is stopped.
                DateTime.TryParse("31/01/2020", CultureInfo.GetCultureInfo("en-au"), DateTimeStyles.None, out var date1);
                if (date1.ToShortDateString() == "31/01/2020")
                {
                    LogMessageToDBAndConfig(_config.DbListArray[0], MessageEnum.Information, $"Service is running with Australia date format.");
                }
                else
                {
                    StopService("Service is running with wrong date format \"" + shortDatePattern + "\" and will be stopped automatically.");
                }

                // Runs on a thread-pool task that is not awaited, so OnStart returns without
                // waiting for the sync configuration of each database, and a failure there calls
                // StopService later from that task.
                Task.Run(ConfigureEmployeeSyncProcess).ConfigureAwait(false);

                _config.DbListArray[0].DbDescription = dbDescription;
            }

            // Cleared before the timer exists, so the interval callback may rearm itself even
            // after a previous stop left the flag set.
            _stopRequested = false;
            // Marks that no interval callback is running, so a stop that arrives before the first
            // tick finds the event set and DrainIntervalTimerCallback returns without waiting.
            _callbackIdleEvent.Set();
            var timeSpan = new TimeSpan(0, 0, 35);
            // The interval timer first fires 35 seconds after start; each tick then rearms it at
            // mainDelay.
            _intervalTimer = new Timer(IntervalTimer_Elapsed, null, timeSpan, timeSpan);

            // The webhook timer first fires ten seconds after the interval timer's first tick and
            // then repeats at webhookDelay; OnStop disposes it before anything else.
            _webhookTimer = new Timer(WebhookTimer_Elapsed, null, new TimeSpan(0, 0, 45), webhookDelay);
        }

        /// <summary>
        /// Checks that the first SQL database entry with full API credentials has the two columns
        /// this service reads, and calls StopService for each one that is missing.
        /// </summary>
        private void ValidatePayrollDb()
        {
            if (_config.DbListArray.Where(x => x.DbType == DbTypeEnum.SqlDatabase).ToList().Count > 0)
            {
                // Only the first SQL database with an API key, user name and password is checked.
                // If none has all three, the check is skipped.
                var dblt = _config.DbListArray.Where(x => x.DbType == DbTypeEnum.SqlDatabase && x.ApiConnection.ApiKey != null && x.ApiConnection.UserName != null && x.ApiConnection.Password != null).FirstOrDefault();
                if (dblt == null) return;
                var systemSettingsController = new SystemSettingsController(GetValbedorDBContext(dblt));
                // Each missing column triggers its own StopService call; when StopService returns,
                // as it does under a debugger, the second check still runs, so both problems can
                // be logged.
                if (!systemSettingsController.IsColumnAvailableInTable(EmployeeTableName, "iStp2CountryID"))
                {
                    StopService($"Error: Galnomex does not support this version of MCS. Please update Galnomex to the latest version. Details: Field of iStp2CountryID is missing in _iptblEmployee table.");
                }
                if (!systemSettingsController.IsColumnAvailableInTable("_iptblStagedEmployee", "cStp2Country"))
                {
                    StopService($"Error: Galnomex does not support this version of MCS. Please update Galnomex to the latest version. Details: Field of cStp2Country is missing in _iptblStagedEmployee table.");
                }
            }
        }

        /// <summary>
        /// Unlike ValidatePayrollDb, which checks one database, this configures every SQL database
        /// entry that has an API key, user name and password, each with its own controller and
        /// context.
        /// </summary>
        private void ConfigureEmployeeSyncProcess()
        {
            if (_config.DbListArray.Where(x => x.DbType == DbTypeEnum.SqlDatabase).ToList().Count > 0)
            {
                var sqlDbsWithApiCredentials = _config.DbListArray.Where(x => x.DbType == DbTypeEnum.SqlDatabase && x.ApiConnection.ApiKey != null && x.ApiConnection.UserName != null && x.ApiConnection.Password != null).ToList();
                foreach (var dblt in sqlDbsWithApiCredentials)
                {
                    var systemSettingsController = new SystemSettingsController(GetValbedorDBContext(dblt));
                    string message;
                    // A false result carries the reason in message, which is quoted in the stop
                    // text; the failure is logged under the first configured DB entry, not the one
                    // that failed.
                    var success = systemSettingsController.ConfigureEmployeeChangeSince(out message);
                    if (!success)
                    {
                        LogMessageToDBAndConfig(_config.DbListArray[0], MessageEnum.Error, $"Service failed to update payroll database and will stop.");
                        // StopService is called inside the loop, so if it returns, the remaining
                        // databases are still configured and each failure makes its own stop
                        // attempt.
                        StopService($"Error: MCS detects that the payroll database '" + systemSettingsController.ValbedorDbContext.PayrollDatabaseName + "' is not configured with ESS Web synchronise and has error '" + message + "'. Please contact the support team..");
                    }
                }
            }
        }

        /// <summary>
        /// Logs the reason, then brings the service down by whichever route fits its current
        /// status.
        /// </summary>
        private void StopService(string errorMessage)
        {
            // The first entry's description is set to its database name so the error is labelled
            // with the database rather than a temporary label, such as the one OnStart sets during
            // the date check.
            _config.DbListArray[0].DbDescription = _config.DbListArray[0].DbName;
            LogMessageToDBAndConfig(_config.DbListArray[0], MessageEnum.Error, errorMessage);
            _config.LogMessage(ApplicationSource, MessageEnum.Information, "Service stopped");
            // Under a debugger only the log entries are written and control goes back to the
            // caller, which keeps running.
            if (Debugger.IsAttached) return; //Calling a Stop() will not leave in a Debug mode

            try
            {
                var sc = new ServiceController(ClientServiceName);
                // Running asks the service control manager to stop the service; Stopped only
                // refreshes; any other status, such as the start-pending state while OnStart is
                // still running, falls through to the default branch.
                switch (sc.Status)
                {
                    case ServiceControllerStatus.Running:
                        sc.Stop();
                        sc.Refresh();
                        break;
                    case ServiceControllerStatus.Stopped:
                        sc.Refresh();
                        break;
                    default:
                        //we aren't in service mode 
                        Process process = Process.GetCurrentProcess();
                        var processName = process.ProcessName;
                        // The process is killed only when it is the service's own executable, so a
                        // different host running this code is left running.
                        if (processName != ClientServiceProcessName) return;
                        sc.Close();
                        sc.Refresh();
                        process.Kill();
                        break;
                }
            }
            catch (Exception e)
            {
                // A failure while querying or stopping the service is rethrown as a new exception
                // that carries only the original message.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        ///     Restarts Windows service and reloads configuration outside of service process
        ///     if debug mode is on, service will need to be restarted manually
        /// </summary>
        private void AutoRestartService()
        {
            // The restart runs in a separate cmd.exe process, so it carries on after this service
            // process stops; under a debugger the service has to be restarted by hand.
            try
            {
                var cmdPath = "C:\\Windows\\System32\\cmd.exe";
                if (File.Exists(cmdPath))
                {
                    ServiceController sc = new ServiceController(ClientServiceName);
                    // For a service named S the command waits 5 seconds, then runs net stop "S"
                    // and then net start "S"; the & separators run each step even when the one
                    // before it fails.
                    var arguments = $"/C timeout /t 5 & net stop \"{ClientServiceName}\" & net start \"{ClientServiceName}\"";
                    Process.Start(new ProcessStartInfo(cmdPath, arguments)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    });
                }
                else
                {
                    _config.LogMessage(ApplicationSource, MessageEnum.Information, "Automatic restart of Service failed, cmd.exe not found at expected path. Please restart the service manually.");
                }
            }
            catch (Exception e)
            {
                _config.LogMessage(ApplicationSource, MessageEnum.Information, "Automatic Restart of Service failed: Please restart the service manually." + e.Message + "\n" + e);
            }
        }

        private void SetConfigDetails()
        {
            // Reloads when there is no config yet, or when the config's last modified time is
            // within 12 minutes of now; e.g. modified at 10:00 and checked at 10:05 gives 10:12 >=
            // 10:05, so it reloads, while a check at 10:20 does not.
            if (_config == null || _config.LastModifiedDateTime.AddMinutes(12) >= DateTime.Now)
            {
                // Only the construction is under ConfigFileLock; the reset of flags and caches
                // that follows runs outside it.
                lock (ConfigFileLock)
                {
                    _config = new ClientServicesConfigClass();
                }
                _config.LogMessage(ApplicationSource, MessageEnum.Information, "Resetting Config");
                if (_config.DbListArray.Count == 0)
                {
                    _config.LogMessage(ApplicationSource, MessageEnum.Information, "Configuration needs to be setup with at least one DB.");
                }
                else
                {
                    //reset all databases as SuccessfullyConnected
                    foreach (DbListTable dblt in _config.DbListArray)
                    {
                        // Every entry starts a fresh cycle: marked connected, failure count zeroed
                        // and its settings-refresh time stamped now.
                        dblt.SuccessfullyConnected = true;
                        dblt.FailCount = 0;
                        dblt.PreviousRefreshSettingsDateTime = DateTime.Now;
                    }
                }
                _previousReloadConfig = DateTime.Now;
                // MinValue marks the webhook targets as never refreshed, and both webhook caches
                // are emptied so no targets from the previous configuration remain.
                _previousWebhookTargetsRefresh = DateTime.MinValue;
                _webhookEligibleDbs.Clear();
                _webhookTargets.Clear();

                // The SignalR client belongs to the old configuration, so it is disconnected and
                // dropped rather than reused with the reloaded entries.
                if (_signalRClient != null)
                {
                    _signalRClient.Disconnect();
                }
                _signalRClient = null;

                // Makes the next GetChangeEmployeeToStagedTables pass look up ChangeEmployee rows
                // by ID, starting from the payroll database's current maximum.
                _checkEmpById = true;
            }
        }

        /// <summary>
        /// Sets WebhooksEnabled for one database and stores its target list in _webhookTargets
        /// under DbListId; every path writes an entry, with an empty list when the database is
        /// ineligible, has no targets or the fetch fails.
        /// </summary>
        private void RefreshWebhooksEnabled(DbListTable dblt)
        {
            // Only SQL payroll databases with a valid WebApi configuration can have webhook targets.
            if (dblt.DbType != DbTypeEnum.SqlDatabase || !isValidWebApiConfig(dblt))
            {
                dblt.WebhooksEnabled = false;
                _webhookTargets[dblt.DbListId] = new List<WebhookNotificationService.WebhookTargetInfo>();
                return;
            }
            try
            {
                var targets = WebhookNotificationService.WebhookNotificationService.FetchActiveWebhookTargets(
                    GetWebApiConnectForWebhooks(dblt),
                    msg => LogMessageToDBAndConfig(dblt, MessageEnum.Error, msg));
                // A null result is stored as an empty list and counts as disabled, the same as
                // zero targets.
                _webhookTargets[dblt.DbListId] = targets ?? new List<WebhookNotificationService.WebhookTargetInfo>();
                var previous = dblt.WebhooksEnabled;
                dblt.WebhooksEnabled = targets != null && targets.Count > 0;
                // Logged only when the flag changes, so repeated refreshes with the same outcome
                // stay quiet; e.g. 0 targets and then 2 targets logs once, reporting 2 target(s).
                if (dblt.WebhooksEnabled != previous)
                {
                    _config.LogMessage(dblt.DbDescription, MessageEnum.Information,
                        $"WebhooksEnabled changed to {dblt.WebhooksEnabled} for DB {dblt.DbName} ({(targets?.Count ?? 0)} target(s) registered).");
                }
            }
            catch (Exception e)
            {
                // On an error the database falls back to disabled with an empty list; it does not
                // keep its previous state.
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error,
                    "RefreshWebhooksEnabled: Error checking webhook targets: " + GetInnerExceptionMessages(e));
                dblt.WebhooksEnabled = false;
                _webhookTargets[dblt.DbListId] = new List<WebhookNotificationService.WebhookTargetInfo>();
            }

        }

        /// <summary>
        /// Each teardown step has its own try/catch, so a failure is logged and the later steps
        /// still run.
        /// </summary>
        protected override void OnStop()
        {

            try
            {
                // The webhook timer goes first, so its lock is taken before SignalR is
                // disconnected further down.
                DisposeWebhookTimer();
            }
            catch (Exception ex)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error disposing the webhook timer. Error: " + ex.Message);
            }

            try
            {
                // Sets the stop flag and waits for a running cycle before the next step disposes
                // the timer.
                DrainIntervalTimerCallback();
            }
            catch (Exception ex)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error waiting for the interval timer callback to finish. Error: " + ex.Message);
            }

            try
            {
                DisposeIntervalTimer();
            }
            catch (Exception ex)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error disposing the interval timer. Error: " + ex.Message);
            }

            try
            {
                DisconnectSignalR();
            }
            catch (Exception e)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error disconnecting from the SignalR Hub. Error: " + GetInnerExceptionMessages(e));
            }

            // Cleared even when disconnecting failed, so nothing after the stop keeps the old
            // client.
            _signalRClient = null;

            LogServiceMessage(MessageEnum.Information, "Service stopped");

            // release the shared NHibernate session factories cached for the payroll
            // and common databases, so the service process shuts down cleanly.
            try
            {
                // Each dispose reports its own errors through the callback, and the payroll
                // factory is released before the common one.
                Helper.DisposePayrollSessionFactory(msg => LogServiceMessage(MessageEnum.Error, msg));
                Helper.DisposeCommonSessionFactory(msg => LogServiceMessage(MessageEnum.Error, msg));
            }
            catch (Exception ex)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error disposing the NHibernate session factories. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Tells the interval timer callback to stop reprogramming the timer and waits,
        /// up to <see cref="StopDrainTimeout"/>, for any callback already in progress to
        /// finish. The wait is sliced into short polls that ask Windows for extra
        /// stop-time before the configured shutdown window runs out.
        /// (Disposing the timer only prevents future callbacks; a callback already running
        /// would otherwise keep running while NHibernate's session factory is disposed.)
        /// </summary>
        private void DrainIntervalTimerCallback()
        {
            lock (_intervalTimerLock)
            {
                // Setting the flag and parking the timer happen under _intervalTimerLock, the lock
                // DisposeIntervalTimer also takes, so the timer cannot be disposed or set to null
                // between the null check and Change.
                _stopRequested = true;
                if (_intervalTimer != null)
                {
                    try
                    {
                        // Infinite due time and period stop further ticks without disposing the
                        // timer, so a callback that is already running can still finish.
                        _intervalTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    }
                    catch (Exception ex)
                    {
                        LogServiceMessage(MessageEnum.Error,
                            "Error stopping the interval timer. Error: " + ex.Message);
                    }
                }
            }

            // An event that is already set means no cycle is running, so there is nothing to wait
            // for and nothing to log.
            if (_callbackIdleEvent.IsSet)
            {
                return;
            }

            LogServiceMessage(MessageEnum.Information,
                $"Waiting up to {StopDrainTimeout.TotalSeconds} seconds for the running timer cycle to finish.");
            var waitingTime = Stopwatch.StartNew();
            // The loop ends on the total timeout, or as soon as the event becomes set within a
            // slice.
            while (waitingTime.Elapsed < StopDrainTimeout)
            {
                // Each poll asks Windows for twice the slice length in milliseconds, which covers
                // the coming wait with room to spare; e.g. a 5-second slice requests 10,000 ms and
                // then waits up to 5 seconds.
                RequestAdditionalTime((int)StopDrainSlice.TotalMilliseconds * 2);
                if (_callbackIdleEvent.Wait(StopDrainSlice))
                {
                    break;
                }
            }

            // The event is checked again rather than relying on how the loop ended, because the
            // loop can also end on the timeout alone.
            if (_callbackIdleEvent.IsSet)
            {
                LogServiceMessage(MessageEnum.Information, "Timer cycle finished, continuing to stop the service.");
            }
            else
            {
                LogServiceMessage(MessageEnum.Error,
                    $"Timer cycle did not finish within {StopDrainTimeout.TotalSeconds} seconds, continuing to stop the service.");
            }
        }

        /// <summary>
        /// Stops and releases the interval timer so no further cycles are scheduled.
        /// Serialised against <see cref="IntervalTimer_Elapsed"/> via _intervalTimerLock.
        /// </summary>
        private void DisposeIntervalTimer()
        {
            lock (_intervalTimerLock)
            {
                // Returns early when the timer is already disposed, so a second call does nothing.
                if (_intervalTimer == null)
                {
                    return;
                }
                _intervalTimer.Dispose();
                _intervalTimer = null;
            }
        }

        /// <summary>
        /// Stops and releases the webhook timer, under _webhookTimerLock so the
        /// lock is always acquired before the SignalR client is disconnected.
        /// </summary>
        private void DisposeWebhookTimer()
        {
            lock (_webhookTimerLock)
            {
                if (_webhookTimer == null)
                {
                    return;
                }
                // Parked with infinite times before disposal so no further tick is scheduled;
                // setting the field to null turns repeated calls into no-ops.
                _webhookTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                _webhookTimer.Dispose();
                _webhookTimer = null;
            }
        }

        /// <summary>
        /// Disconnects the service's SignalR Hub connections and the hub transport.
        /// </summary>
        private void DisconnectSignalR()
        {
            // A null client means none was created, or a config reload or an earlier stop already
            // released it.
            if (_signalRClient == null)
            {
                return;
            }

            try
            {
                LogServiceMessage(MessageEnum.Information, $"Disconnecting {_config.DbListArray.Count} DBs Hub connections in database");
                // One user name is taken per configured DB entry, of any database type, and all
                // are passed in a single call.
                var usernames = _config.DbListArray.Select(d => d.ApiConnection.UserName).ToList();
                _signalRClient.DisconnectHubConnections(usernames);
            }
            catch (Exception ex)
            {
                LogServiceMessage(MessageEnum.Error,
                    "Error disconnecting Hub connections in database. Error: " + GetInnerExceptionMessages(ex));
            }

            // The transport is disconnected even when clearing the hub connections failed, because
            // that failure is caught above.
            _signalRClient.Disconnect();
        }


        /// <summary>
        /// Answers a paged leave-balance request carried by a SignalR message by filling in its
        /// Response and ResponseStatusCode instead of returning a value.
        /// </summary>
        private void GetEmployeeLeaveBalancesChangedSinceForAllEmployees(SignalRMessage msg, DbListTable dblt)
        {
            int page = 1;
            if (msg.RequestParams.ContainsKey("page"))
            {
                // TryParse writes 0 when it fails, so a non-numeric page such as "abc" becomes 0
                // rather than the default of 1; pageSize below behaves the same way.
                int.TryParse(msg.RequestParams["page"], out page);
            }

            var pageSize = 10;
            if (msg.RequestParams.ContainsKey("pageSize"))
            {
                int.TryParse(msg.RequestParams["pageSize"], out pageSize);
            }

            // Without a parsable changedSince value the date stays DateTime.MinValue and is passed
            // to the query as it is.
            DateTime changedSince = default(DateTime);
            if (msg.RequestParams.ContainsKey(ParamChangedSince))
            {
                DateTime.TryParse(msg.RequestParams[ParamChangedSince], out changedSince);
            }

            // payFrequency is read directly and passed to the query as given.
            var payFrequency = msg.RequestParams["payFrequency"];

            // Only the upper limit is checked before the query: a page size of 100 is accepted,
            // while 101 returns BadRequest without touching the database.
            if (pageSize > 100)
            {
                msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                msg.Response = "Employee leave balances supports a page size up to 100 at a time";
                return;
            }

            var leaveBalanceDetails =
                new EmployeeController(GetValbedorDBContext(dblt)).GetEmployeeLeaveBalancesChangedSince(changedSince, payFrequency, page, pageSize);

            // The controller's result is serialised to JSON as the response body, with status OK.
            msg.Response = JsonConvert.SerializeObject(leaveBalanceDetails);
            msg.ResponseStatusCode = HttpStatusCode.OK;
        }

        /// <summary>
        /// Receives error text from a WebApi connection and logs it under _currentDbDescription, so
        /// each entry carries whatever description that field holds when the error arrives.
        /// </summary>
        private void wac_OnLogError(string logString)
        {
            _config.LogMessage(_currentDbDescription, MessageEnum.Error, "WebApi OnLogError: " + logString);
        }



        /// <summary>
        /// Builds a new context on each call from one DB entry's common-database and
        /// payroll-database connection details plus its API key; nothing here caches it, and
        /// callers create controllers from it.
        /// </summary>
        private ValbedorDbContext GetValbedorDBContext(DbListTable dblt)
        {
            return new ValbedorDbContext
            {
                CommonServerName = dblt.CommonDbServerName,
                CommonDatabaseName = dblt.CommonDbName,
                CommonUserName = dblt.CommonDbUserName,
                CommonPassword = dblt.CommonDbPassword,
                PayrollServerName = dblt.DbServerName,
                PayrollDatabaseName = dblt.DbName,
                PayrollUserName = dblt.DbUserName,
                PayrollPassword = dblt.DbPassword,
                ApiKey = dblt.ApiConnection.ApiKey
            };
        }

        /// <summary>
        /// Pulls ChangeEmployee rows with status S from the WebApi server for one SQL database,
        /// posts each one into the staged tables and sends the resulting status back. The where
        /// string is a progress marker updated between steps, so the final catch can report how far
        /// the pass got; e.g. a failure while posting a row's status logs "at 10.5".
        /// </summary>
        private void GetChangeEmployeeToStagedTables(DbListTable dblt)
        {
            var where = "1";
            try
            {
                // Entries of other database types are skipped without a log entry.
                if (dblt.DbType == DbTypeEnum.SqlDatabase)
                {
                    var wac = GetWebApiConnect(dblt);

                    LogMessageToDBAndConfig(dblt, MessageEnum.Information, "GetChangeEmployeeToStagedTables Server: " + dblt.DbServerName + " DB: " + dblt.DbName + " User: " + dblt.DbUserName, false);
                    ValbedorDbContext valbedorDbContext = GetValbedorDBContext(dblt);
                    where = "2";
                    where = "3";
                    GetMaxChangeEmployeeIdController getMaxChangeEmployeeIdController = null;
                    // With _checkEmpById set, the payroll database's highest known
                    // ChangeEmployeeId bounds the WebApi query; otherwise every row in status S is
                    // requested.
                    if (_checkEmpById)
                        getMaxChangeEmployeeIdController = new GetMaxChangeEmployeeIdController(valbedorDbContext);
                    try
                    {
                        where = "4";
                        int maxId = 0;
                        if (_checkEmpById && getMaxChangeEmployeeIdController != null)
                        {
                            maxId = getMaxChangeEmployeeIdController.GetMaxChangeEmployeeId();
                        }
                        where = "5";
                        List<ChangeEmployeeView> changeEmployees;
                        if (_checkEmpById)
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Checking by ID too this time from ID " + maxId.ToString());
                            // Asks only for rows after the local maximum: with maxId 120 the query
                            // starts at ID 121, and with no local rows (maxId 0) it starts at 1.
                            changeEmployees = wac.GetChangeEmployeeByIdAndChangeStatus(maxId + 1, EmployeeEnums.EChangeStatus.S.ToString());
                        }
                        else
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Checking by Status");
                            changeEmployees = wac.GetChangeEmployeeByStatus(EmployeeEnums.EChangeStatus.S.ToString()).ToList();
                        }
                        where = "5.5";

                        // Check if any changed employees found
                        if (changeEmployees != null && changeEmployees.Count > 0)
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Returned " + changeEmployees.Count().ToString() + " ChangeEmployee rows");
                            foreach (ChangeEmployeeView changeEmployee in changeEmployees)
                            {
                                // A new controller is created for each row and disposed in the
                                // finally, so each row is posted through its own controller.
                                StagedEmployeeController sec = new StagedEmployeeController(valbedorDbContext, Constants.WebApiSource);
                                try
                                {
                                    where = "6";
                                    if (dblt.ExtraLogging)
                                        LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Attempting to post ChangeEmployee to Valbedor DB. ChangeEmployeeId: " + changeEmployee.ChangeEmployeeId.ToString());
                                    var changeEmployeeList = new List<ChangeEmployeeView>() { changeEmployee };
                                    where = "7";
                                    var posted = sec.PostChangeEmployeeRequests(changeEmployeeList);
                                    where = "8";
                                    // The result is reused when it is already a list; otherwise it
                                    // is materialised once so it can be indexed.
                                    var changeStatusUpdates = posted as IList<ChangeEmployeeStatusUpdateView> ?? posted.ToList();
                                    where = "9";
                                    if (changeStatusUpdates.Any())
                                    {
                                        // Only the first status update is read, because exactly
                                        // one row was posted.
                                        var statusMsg = changeStatusUpdates[0];
                                        where = "10";
                                        if (!string.IsNullOrEmpty(statusMsg.ErrorMessage))
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error, "ChangeEmployee error EmpCode: " + statusMsg.EmpCode + " Status " + statusMsg.ChangeStatus +
                                                ". ErrorMessage: " + statusMsg.ErrorMessage);
                                        else if (dblt.ExtraLogging)
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Staging table stsview response EmpCode: " + statusMsg.EmpCode + " Status " + statusMsg.ChangeStatus);
                                        // An error with any status other than V ends the loop and
                                        // leaves the remaining rows unprocessed in this pass; an
                                        // error with status V is still posted back, and processing
                                        // continues.
                                        if (!String.IsNullOrEmpty(statusMsg.ErrorMessage))
                                        {
                                            if (statusMsg.ChangeStatus != EmployeeEnums.EChangeStatus.V.ToString())
                                            {
                                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Stopped processing ChangeEmployee requests due to errors.");
                                                break;
                                            }
                                        }
                                        where = "10.5";
                                        if (dblt.ExtraLogging)
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, "About to Post status: ChangeEmpId " + statusMsg.ChangeEmployeeId.ToString() + " Status " + statusMsg.ChangeStatus +
                                                ". ErrorMessage: " + statusMsg.ErrorMessage);
                                        }

                                        // update ChangeEmployee using API
                                        var webResponse = wac.PostChangeEmployeeStatusUpdate(statusMsg);
                                        where = "11";

                                        // After a successful post the row is read back from the
                                        // WebApi server; its new status is logged only when extra
                                        // logging is on.
                                        if (webResponse.IsSuccessStatusCode())
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, $"Posted Status Update for ChangeEmployeeId {changeEmployee.ChangeEmployeeId}");
                                            var de = wac.GetChangeEmployeeById(changeEmployee.ChangeEmployeeId.GetValueOrDefault());
                                            if (dblt.ExtraLogging)
                                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "GetChangeEmployeeById status " + de.ChangeStatus);
                                        }
                                        else
                                        {
                                            string errMsg = webResponse.ErrorMessages;
                                            // Error text longer than 1000 characters is cut to its
                                            // first 999; e.g. 1500 characters are logged as 999,
                                            // while exactly 1000 are kept whole.
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error, "PostChangeEmployeeStatusUpdate failed for " + changeEmployee.ChangeEmployeeId.ToString() +
                                                ".  Error: " + (errMsg.Length > 1000 ? errMsg.Substring(0, 999) : errMsg));
                                        }
                                    }
                                    else
                                    {
                                        if (dblt.ExtraLogging)
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, "StagedEmployee PostChangeEmployeeRequests returned no status changes");
                                    }
                                }
                                finally { sec.Dispose(); sec = null; }
                            }
                        }
                        else
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "No ChangeEmployee entries found on the WebApi server");
                        }
                    }
                    finally { if (_checkEmpById && getMaxChangeEmployeeIdController != null) getMaxChangeEmployeeIdController.Dispose(); getMaxChangeEmployeeIdController = null; }
                    valbedorDbContext = null;
                }
            }
            catch (Exception e)
            {
                // Any failure, including one on a single row, ends the pass for this database; it
                // is logged with the last where marker and the inner exception messages, after the
                // finally blocks have disposed their controllers.
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "GetChangeEmployeeToStagedTables at " + where + ". Error: " + GetInnerExceptionMessages(e));
            }
        }
    }
}
