/*
 * Moves payroll and employee data between FenteVik company databases, a Web API and an SFTP
 * server, as part of a Windows service class. Each FenteVik method builds a fresh database context
 * from the DbListTable connection string with GetFenteVikDbContect, wraps it in a controller that
 * a using block disposes, and reaches the Web API through GetWebApiConnect. The push methods read
 * rows from one side and post them to the other, while the two SignalR handlers read employees and
 * write the serialized result and an HTTP status code into the message they were given. Most
 * methods log failures through _config and swallow exceptions, but WePutChangeEmployeeToWebApi
 * lets them reach its caller, and UploadLeaveBalancesToSftp lets them pass after disposing its
 * connections.
 */
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using DorriRex.Models;
using DorriRex.Utils;
using Newtonsoft.Json;
using NHibernate;
using RalreNo;
using SignalRCore;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Net;
using System.Collections.Generic;
using EvlaVo;
using WebAPIConnectLib;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.ViewModels;
using WebApiViewModels.Utils;
using static WebApiViewModels.Utils.EmployeeEnums;
using EvlaVo.Controllers;
using WebApiViewModels.FenteVikViewModels;
using WebAPIConnectLib.Models;
using WebApiViewModels.FenteVikPayrollViewModels;
using SbrConnectLib;
using System.Collections.Concurrent;
using WebhookNotificationService;

namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
        // Tracks the current DB name for logging purposes.
        private static string _currentDbDescription = "";

        /// <summary>
        /// Static, so every instance of this service shares one map, and concurrent, so entries
        /// keyed by string can be read and changed from several threads without a separate lock.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _webhookEligibleDbs = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// The dictionary itself is thread-safe, but each List stored in it is an ordinary List,
        /// which is not, so a list that one thread changes while another reads it needs its own
        /// guarding.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<WebhookTargetInfo>> _webhookTargets = new ConcurrentDictionary<string, List<WebhookTargetInfo>>();
        /// <summary>
        /// Static lock object, so every instance that locks on it waits for every other holder of
        /// the same lock.
        /// </summary>
        private static readonly object ConfigFileLock = new object();
        // OnStop waits up to this long for a running interval timer callback to finish.
        private static readonly TimeSpan StopDrainTimeout = new TimeSpan(0, 0, 45);
        /// <summary>
        /// Five seconds, so the 45-second StopDrainTimeout spans nine such slices.
        /// </summary>
        private static readonly TimeSpan StopDrainSlice = new TimeSpan(0, 0, 5);

        // Tables the webhook triggers are limited to, sourced from AuditFieldMapping.
        private static readonly string[] WebhookTriggerTables = AuditFieldMapping.TrackedTableNames.ToArray();


        /// <summary>
        /// Writes the leave balances to a local CSV file and uploads it over SFTP. Returns true
        /// only when the upload result reports success and false when it does not. Exceptions from
        /// the file or SFTP work are not caught here: they reach the caller after the finally block
        /// has disposed both objects.
        /// </summary>
        public bool UploadLeaveBalancesToSftp(
            DbListTable dblt,
            List<LeaveBalanceExportView> leaveList,
            ZalsaZoSftpContext sftpContext,
            string remotePath,
            string fileName)
        {
            // Both objects are created before the try so that the finally block can dispose them
            // on every exit from it.
            var sftp = new ZalsaZoConnect(sftpContext);

            var payAdviceController = new PayAdviceController();

            try
            {

                // Makes sure remotePath ends in a slash so the file name can be appended directly;
                // for example /exports becomes /exports/, and the remote file is then /exports/
                // followed by fileName.
                if (!remotePath.EndsWith("/"))
                {
                    remotePath = remotePath + "/";
                }

                // Directory.CreateDirectory returns the existing folder without error when it is
                // already there, so this is safe to run on every export. The folder is upLoadCSV
                // inside the config folder, whose name ends in a backslash.
                var directoryInfo = Directory.CreateDirectory(string.Format("{0}\\upLoadCSV",
                                                                             Path.GetDirectoryName(_config.ClientServicesConfigFolderName)));
                // The backslash separators tie the local path to Windows. File.CreateText below
                // overwrites any earlier file with the same name, so each export starts from an
                // empty file.
                var localFilePath = string.Format("{0}\\{1}", directoryInfo.FullName, fileName);
                var remoteFilePath = string.Format("{0}{1}", remotePath, fileName);

                LogMessageToDBAndConfig(dblt, MessageEnum.Debug, "Export leave balances: Local path=" + localFilePath + ". Remote path=" + remoteFilePath);

                // Six placeholders, one for each of the six header columns written below.
                var lineData = "{0},{1},{2},{3},{4},{5}";

                // Leaving the using block flushes and closes the writer before the upload starts,
                // so the SFTP call sees the complete file and not a partly written one.
                using (var sw = File.CreateText(localFilePath))
                {
                    sw.WriteLine("Employee,Absence_Accrual_Rule,Effective_Date,Accrual,Carry_Over,Time_In_Lieu");

                    foreach (var leave in leaveList)
                    {
                        // Each row follows the header order. The date is written as a four-digit
                        // year, an abbreviated month name and a two-digit day, and each amount is
                        // formatted by its own ToString.
                        sw.WriteLine(string.Format(lineData
                                                   , leave.ZalsaZoId
                                                   , leave.AbsenceAccrualRule
                                                   , leave.EffectiveDate.ToString("yyyy-MMM-dd")
                                                   , leave.AccrualAmount.ToString()
                                                   , leave.CarryOverAmount.ToString()
                                                   , leave.TimeInLieuAmount.ToString()));
                    }
                }

                // Only the IsSuccess flag of the result decides the return value. A failure is
                // logged at Error level with both the local and the remote path, so the file that
                // was not sent can be found.
                var uploadSessionResult = sftp.uploadFile(localFilePath, remoteFilePath);
                if (!uploadSessionResult.IsSuccess)
                {
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, string.Format("Export leave balances: Upload of CSV file failed, local path is: {0}", localFilePath) +
                                                                                 string.Format(". Attemped/Failed to upload to remote path: {0}", remoteFilePath));
                    return false;
                }

                return true;
            }
            finally
            {
                // Runs on success, on a failed upload and on an exception alike, so the connection
                // is always released.
                sftp.Dispose();
                payAdviceController.Dispose();
            }
        }

        /// <summary>
        /// Only Valbedor databases get a row written to their own log table. Any failure while
        /// writing that row is swallowed by the empty catch, so logging can never interrupt the
        /// caller. The event/config log below is written for every database type unless logInEvent
        /// is false.
        /// </summary>
        public void LogMessageToDBAndConfig(DbListTable dblt, MessageEnum errorLevel, string errorMessage, bool logInEvent = true)
        {
            // The try covers getting the context and the session factory as well as the write
            // itself, so a failure in any of these only drops the database row. The event log
            // below still runs because it sits outside the try.
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var valbedorDbContext = GetValbedorDBContext(dblt);
                    // The session factory is the one Helper caches for this database, shared with
                    // the controllers and released when the service stops.
                    ISessionFactory valbedorSessionFactory = Helper.CreatePayrollSession(valbedorDbContext);
                    ISession session = null;
                    try
                    {
                        session = valbedorSessionFactory.OpenSession();
                        // Error maps to level 2, and every other level, Debug included, maps to 0.
                        Helper.LogMessageToDB(session, errorLevel == MessageEnum.Error ? 2 : 0, errorMessage);
                    }
                    finally
                    {
                        if (session != null)
                        {
                            // Any transaction left open by the write is rolled back, so the
                            // session is never closed while a transaction is still active.
                            if (session.Transaction.IsActive)
                            {
                                session.Transaction.Rollback();
                            }
                            session.Close();
                            session.Dispose();
                        }       
                    }
                    
                }
            }
            catch
            { }


            if (logInEvent)
            {
                // The database description is passed as the source, so event entries from
                // different databases can be told apart.
                _config.LogMessage(dblt.DbDescription, errorLevel, errorMessage);
            }
        }

        /// <summary>
        /// Designer-style dispose: the components container is released only on an explicit Dispose
        /// call, not from the finalizer, and ServiceBase then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name that the service controller uses to identify this service.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "DataTransferService";
        }

        /// <summary>
        /// Builds a new context on every call, carrying only the DbString from the list entry, so
        /// no context is shared between calls or between methods.
        /// </summary>
        private static FenteVikDbContext GetFenteVikDbContect(DbListTable dblt)
        {
            return new FenteVikDbContext
            {
                WePayrollDbFullName = dblt.DbString
            };
        }

        public void WeGetEmployeeServices(SignalRMessage msg, DbListTable dblt)
        {
            var weDbContext = GetFenteVikDbContect(dblt);
        }


        /// <summary>
        /// Pulls employee changes with status Added from the Web API, posts each one into the
        /// FenteVik staging table, and reports the staging result back to the Web API. Rows are
        /// handled in list order, and a validation error stops the rest of the batch, so the later
        /// rows wait for the next run.
        /// </summary>
        public void WePostChangedEmployeeServices(DbListTable dblt)
        {
            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WePostChangedEmployeeServices FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);

            try
            {
                var weDbContext = GetFenteVikDbContect(dblt);
                using (var weChangeEmployeeController = new WeStagedEmployeeController(weDbContext))
                {
                    var connect = GetWebApiConnect(dblt);
                    //Check for FenteVik changed Employees'
                    List<WeChangeEmployeeView> changeEmployeeList;

                    // Declared outside the branch so that the finally block below can dispose it
                    // on either path.
                    WeMaxChangeEmployeeIdController weMaxChangeEmployeeIdController = null;
                    // When _checkEmpById is set, only Added rows whose id is above the highest id
                    // already staged in FenteVik are fetched. For example, a max of 120 asks from
                    // 121 onward, which skips rows that were already pulled.
                    if (_checkEmpById)
                    {
                        weMaxChangeEmployeeIdController = new WeMaxChangeEmployeeIdController(weDbContext);
                        var maxChangeEmployeeId = weMaxChangeEmployeeIdController.GetMaxChangeEmployeeId();
                        if (dblt.ExtraLogging)
                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Checking by ID too this time.");

                        changeEmployeeList = connect.GetWeChangeEmployeeByIdAndChangeStatus(maxChangeEmployeeId + 1, EChangeStatus.Added.ToString());
                    }
                    else
                        changeEmployeeList = connect.GetWeChangeEmployeeByStatus(EChangeStatus.Added.ToString()).ToList();
                    try
                    {
                        // A null list is logged as no entries found; it is not treated as an
                        // error.
                        if ((changeEmployeeList != null))
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Returned " + changeEmployeeList.Count().ToString() + " WeChangeEmployee rows");

                            // Each row is staged and then reported back before the next row
                            // starts, so a break leaves the remaining rows untouched.
                            foreach (WeChangeEmployeeView changeEmployeeView in changeEmployeeList)
                            {
                                if (dblt.ExtraLogging)
                                    _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Attempting to post WeChangeEmployee: ChangeEmployeeId to FenteVik DB" + changeEmployeeView.ChangeEmployeeId.ToString());

                                //This trigger the trigger on the Staging table to validate that this process will be done with the Update
                                WeChangeEmployeeStatusUpdateView statusUpdate = weChangeEmployeeController.PostChangeEmployee(changeEmployeeView);

                                // A null status update means staging produced no change; the row
                                // is then skipped without telling the Web API anything.
                                if (statusUpdate != null)
                                {
                                    if (!string.IsNullOrEmpty(changeEmployeeView.ErrorMessage))
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Staging table statusUpdate response: " + statusUpdate.ChangeStatus + ". ErrorMessage: " + statusUpdate.ErrorMessage);
                                    else
                                        if (dblt.ExtraLogging)
                                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Staging table statusUpdate response: " + statusUpdate.ChangeStatus);

                                    // An error on a NewEmployee status does not stop the loop, and
                                    // that row is still posted back together with its error. Any
                                    // other status that carries an error breaks out before its own
                                    // status is posted, so neither that row nor any row after it
                                    // is reported.
                                    if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                                        if (statusUpdate.ChangeStatus != EChangeStatus.NewEmployee.ToString())
                                        {
                                            // Validation error and is not new employee - stop processing
                                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Stopped processing WeChangeEmployee requests due to errors.");
                                            break;
                                        }

                                    if (dblt.ExtraLogging)
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "About to Post status: ChangeEmployeeId " + statusUpdate.ChangeEmployeeId.ToString() + " Status " + statusUpdate.ChangeStatus + ". ErrorMessage: " + statusUpdate.ErrorMessage);
                                    WebApiResponse postWeChangeEmployeeStatusUpdateResult = connect.PostWeChangeEmployeeStatusUpdate(statusUpdate);
                                    // On success the row is fetched again by id only to log its
                                    // new status. A null ChangeEmployeeId is sent as 0 through
                                    // GetValueOrDefault.
                                    if (postWeChangeEmployeeStatusUpdateResult.IsSuccessStatusCode())
                                    {
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Posted Status Update for " + changeEmployeeView.ChangeEmployeeId.ToString());
                                        //Fetch the change employee again to get the updated Status.

                                        var changeEmployee = connect.GetWeChangeEmployeeById(changeEmployeeView.ChangeEmployeeId.GetValueOrDefault());
                                        if (dblt.ExtraLogging)
                                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "GetWeChangeEmployeeById status " + changeEmployee.ChangeStatus);
                                    }
                                    else
                                    {
                                        // Messages over 1000 characters are cut to their first
                                        // 999; for example a 1500-character message logs 999
                                        // characters, while one of exactly 1000 characters is kept
                                        // whole.
                                        var errMessage = postWeChangeEmployeeStatusUpdateResult.ErrorMessages;
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "PostWeChangeEmployeeStatusUpdate failed for " + changeEmployeeView.ChangeEmployeeId.ToString()
                                                                                                           + ".  Error: " + (errMessage.Length > 1000 ? errMessage.Substring(0, 999) : errMessage));
                                    }

                                }
                                else
                                {
                                    if (dblt.ExtraLogging)
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "FenteVik StagedEmployee PostWeChangeEmployee requests returned no status changes");
                                }
                            }
                        }
                        else
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "No WeChangeEmployee entries found on the WebApi server");
                        }
                    }
                    finally
                    {
                        // Disposed here instead of in a using block because the controller exists
                        // only on the id-checking path.
                        if (_checkEmpById)
                        {
                            if (weMaxChangeEmployeeIdController != null)
                                weMaxChangeEmployeeIdController.Dispose();
                            weMaxChangeEmployeeIdController = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, from building the context to posting statuses, ends the run here
                // and is logged with its inner messages; it never reaches the caller.
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Unhandled Exception WePostChangedEmployeeServices: " + GetInnerExceptionMessages(ex));
            }
        }

        /// <summary>
        /// Sends FenteVik-side status changes back to the Web API and then clears the
        /// ChangedByFenteVik flag for each row that posted. Unlike the other push methods,
        /// exceptions are not logged here; they reach the caller.
        /// </summary>
        public void WePutChangeEmployeeToWebApi(DbListTable dblt)
        {
            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WePutChangeEmployeeToWebApi FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);

            try
            {
                using (var weChangeEmployeeController = new WeStatusUpdateController(GetFenteVikDbContect(dblt)))
                {
                    var connect = GetWebApiConnect(dblt);
                    try
                    {
                        // ToList runs the query once, so the logged count and the loop work on the
                        // same rows.
                        var changeEmployeeStatusList = weChangeEmployeeController.WeGetChangeEmployeeStatusUpdateList(0).ToList();
                        // An empty list skips every Web API call and logs nothing beyond the
                        // opening line.
                        if (changeEmployeeStatusList.Any())
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "FenteVik changed " + changeEmployeeStatusList.Count().ToString() + " records");

                            foreach (var weChangeEmployeeStatusUpdateView in changeEmployeeStatusList)
                            {
                                // Approved rows are skipped completely: they are not posted, and
                                // their flag is not reset here.
                                if (weChangeEmployeeStatusUpdateView.ChangeStatus != EChangeStatus.Approved.ToString())
                                {
                                    WebApiResponse postWeChangeEmployeeStatusUpdateResult = connect.PostWeChangeEmployeeStatusUpdate(weChangeEmployeeStatusUpdateView);
                                    if (!postWeChangeEmployeeStatusUpdateResult.IsSuccessStatusCode())
                                    {
                                        var errMessage = postWeChangeEmployeeStatusUpdateResult.ErrorMessages;
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "PostWeChangeEmployeeStatusUpdate failed for " + weChangeEmployeeStatusUpdateView.ChangeEmployeeId.ToString() + ".  Error: " + (errMessage.Length > 1000 ? errMessage.Substring(0, 999) : errMessage));
                                        // When the post fails, the ChangedByFenteVik flag is not
                                        // reset, so the same row is sent again on a later run.
                                        continue;
                                    }

                                    if (dblt.ExtraLogging)
                                        _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Posted Status Update for " + weChangeEmployeeStatusUpdateView.ChangeEmployeeId.ToString() + " to WebAPI.");

                                    // Once posted, reset the Changed By FenteVik Flag
                                    var statusDetails = weChangeEmployeeController.ResetChangedByFenteVikFlag(new List<int> { weChangeEmployeeStatusUpdateView.ChangeEmployeeId });
                                    // The reset is done one id at a time, so only the first
                                    // returned detail is checked. An error there is logged, but by
                                    // then the Web API already holds the posted status.
                                    if (statusDetails.Any())
                                    {
                                        var statusUpdateView = statusDetails.FirstOrDefault();
                                        if (statusUpdateView != null && !string.IsNullOrEmpty(statusUpdateView.ErrorMessage))
                                        {
                                            _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "PostWeChangeEmployeeStatusUpdate failed for " + weChangeEmployeeStatusUpdateView.ChangeEmployeeId.ToString()
                                                                        + ".  Error: " + (statusUpdateView.ErrorMessage));
                                        }
                                        else
                                        {
                                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Successfully updated ChangeStatus ChangeEmployeeId " + weChangeEmployeeStatusUpdateView.ChangeEmployeeId.ToString() + " to WebApi and FenteVik");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Rethrows the exception unchanged, keeping its stack trace; the outer
                        // catch does the same, so the caller has to handle the failure.
                        throw;
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Posts every lookup row from FenteVik to the Web API in one request. A failed post is
        /// logged and not retried, and exceptions are logged instead of thrown.
        /// </summary>
        public void WePostLookupsToWebApi(DbListTable dblt)
        {

            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WePostLookupsToWebApi FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);

            try
            {


                using (var weLookUpsController = new WeLookUpsController(GetFenteVikDbContect(dblt)))
                {
                    var connect = GetWebApiConnect(dblt);


                    // A null result from GetLoopups becomes an empty list, so it takes the
                    // no-lookups branch instead of throwing on ToList.
                    List<LookupView> lookupViewList = weLookUpsController.GetLoopups()?.ToList() ?? new List<LookupView>();
                    if (lookupViewList.Any())
                    {
                        if (dblt.ExtraLogging)
                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "Lookup records to send " + lookupViewList.Count().ToString() + " records");

                        WebApiResponse postLookupViewListResult = connect.PostLookupViewListHttpResponse(lookupViewList);

                        if (postLookupViewListResult.IsSuccessStatusCode())
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "FenteVik posted all lookup types");
                        }
                        else
                        {
                            var errMessage = postLookupViewListResult.ErrorMessages;
                            _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "WePostLookupsToWebApi failed.  Error: " + (errMessage.Length > 1000 ? errMessage.Substring(0, 999) : errMessage));
                        }

                    }
                    else
                    {
                        if (dblt.ExtraLogging)
                            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "No lookups in FenteVik");
                    }

                }
            }
            catch (Exception ex)
            {
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Unhandled Exception WePostLookupsToWebApi: " + GetInnerExceptionMessages(ex));
            }
        }


        /// <summary>
        /// Answers a SignalR request by filling msg with one employee when an id parameter is
        /// present, or with a page of employees when it is not. Errors set InternalServerError on
        /// msg instead of being thrown.
        /// </summary>
        public void WeGetEmployeeBasicOrDetailServices(SignalRMessage msg, DbListTable dblt, Dictionary<string, string> errorList)
        {
            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WeGetEmployeeBasicOrDetailServices FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);
            try
            {

                using (var weEmployeeController = new WeEmployeeController(GetFenteVikDbContect(dblt)))
                {
                    string id = string.Empty;
                    if (msg.RequestParams.ContainsKey("id"))
                        id = msg.RequestParams["id"];

                    // The defaults are page 1 and 1000 rows per page. However, int.TryParse sets
                    // its output to 0 when parsing fails, so a page or pageSize that is present
                    // but unparsable becomes 0, not the default.
                    int pageNo = 1;
                    if (msg.RequestParams.ContainsKey("page"))
                        int.TryParse(msg.RequestParams["page"], out pageNo);

                    int pageSize = 1000;
                    if (msg.RequestParams.ContainsKey("pageSize"))
                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);

                    // bool.TryParse likewise leaves false when the text cannot be parsed.
                    bool includeTerminated = false;
                    if (msg.RequestParams.ContainsKey("includeTerminated"))
                        bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);

                    DateTime? terminatedSince = null;
                    if (msg.RequestParams.ContainsKey("terminatedSince"))
                    {
                        // DateTime.TryParse gives DateTime.MinValue when parsing fails, so the
                        // MinValue check turns bad text into no filter. A value that parses to
                        // MinValue itself is treated the same way.
                        DateTime.TryParse(msg.RequestParams["terminatedSince"], out var parsedTerminatedSince);
                        if (parsedTerminatedSince != DateTime.MinValue)
                            terminatedSince = parsedTerminatedSince;
                    }

                    // An id that is missing or sent empty falls through to the paged list branch.
                    if (!string.IsNullOrEmpty(id))
                    {
                        // Any request type other than GetEmployeesDetailedView gets the basic view.
                        var employee = msg.RequestType == ESignalRRequestType.GetEmployeesDetailedView.ToString() ?
                                        weEmployeeController.WeGetEmployeeDetail(id) :
                                        (object)weEmployeeController.WeGetEmployeeBasic(id);
                        if (employee != null)
                        {
                            msg.ResponseStatusCode = HttpStatusCode.OK;
                            // The variable is typed as object, but Json.NET serializes it by its
                            // runtime type, so the detailed and basic views each keep their own
                            // JSON shape.
                            msg.Response = JsonConvert.SerializeObject(employee);
                        }
                        else
                        {
                            // A missing employee is reported as BadRequest, with the internal
                            // message naming the FenteVik lookup.
                            msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                            msg.InternalError = "FenteVik employee details not found for employee " + id;
                            // Dictionary.Add throws when ErrorBadRequest is already a key; the
                            // catch below would then turn the response into InternalServerError.
                            errorList.Add(ErrorBadRequest, "Employee details not found for code " + id);
                        }
                    }
                    else
                    {
                        var employees = msg.RequestType == ESignalRRequestType.GetEmployeesDetailedView.ToString()
                                                ? weEmployeeController.WeGetEmployeeDetails(includeTerminated, terminatedSince, pageNo, pageSize)
                                                : (object)weEmployeeController.WeGetEmployeeBasics(includeTerminated, terminatedSince, pageNo, pageSize);
                        // The list branch always answers OK, even when the page holds no
                        // employees.
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                        msg.Response = JsonConvert.SerializeObject(employees);
                    }

                }
            }
            catch (Exception ex)
            {
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Unhandled Exception WeGetEmployeeBasicOrDetailServices: " + GetInnerExceptionMessages(ex));
                // msg stays usable after an exception: status 500 and the joined inner messages
                // are stored so the caller can send them back.
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "WeGetEmployeeBasicOrDetailServices Error: " + GetInnerExceptionMessages(ex);
            }
        }


        /// <summary>
        /// Handles the page, pageSize and includeTerminated parameters like
        /// WeGetEmployeeBasicOrDetailServices, but always returns a page of employees filtered by
        /// the ParamChangedSince value, never a single employee.
        /// </summary>
        public void WeGetEmployeeBasicOrDetailChangedSinceServices(SignalRMessage msg, DbListTable dblt, Dictionary<string, string> errorList)
        {
            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WeGetEmployeeBasicOrDetailChangedSinceServices FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);
            try
            {

                using (var weEmployeeController = new WeEmployeeController(GetFenteVikDbContect(dblt)))
                {

                    int pageNo = 1;
                    if (msg.RequestParams.ContainsKey("page"))
                        int.TryParse(msg.RequestParams["page"], out pageNo);

                    int pageSize = 1000;
                    if (msg.RequestParams.ContainsKey("pageSize"))
                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);

                    bool includeTerminated = false;
                    if (msg.RequestParams.ContainsKey("includeTerminated"))
                        bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);

                    DateTime? changedSince = null;
                    if (msg.RequestParams.ContainsKey(ParamChangedSince))
                    {
                        // When changedSince is missing or cannot be parsed, it stays null, and
                        // null is what the controller receives.
                        DateTime.TryParse(msg.RequestParams[ParamChangedSince], out var parsedChangedSince);
                        if (parsedChangedSince != DateTime.MinValue)
                            changedSince = parsedChangedSince;
                    }

                    // Only GetEmployeesDetailedViewChangedSince selects the detailed view; any
                    // other request type gets the basic one.
                    var employees = msg.RequestType == ESignalRRequestType.GetEmployeesDetailedViewChangedSince.ToString()
                                                        ? weEmployeeController.WeGetEmployeeDetailsChangedSince(includeTerminated, changedSince, pageNo, pageSize)
                                                        : (object)weEmployeeController.WeGetEmployeeBasicsChangedSince(includeTerminated, changedSince, pageNo, pageSize);
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(employees);

                }
            }
            catch (Exception ex)
            {
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Unhandled Exception WeGetEmployeeBasicOrDetailChangedSinceServices: " + GetInnerExceptionMessages(ex));
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "WeGetEmployeeBasicOrDetailChangedSinceServices Error: " + GetInnerExceptionMessages(ex);
            }
        }



        /// <summary>
        /// Posts FenteVik pay frequencies to the Web API, but only for WagesEasy database entries.
        /// For any other DbType it writes the opening debug line and returns without contacting
        /// either side.
        /// </summary>
        private void WePostPayFrequencyToWebApi(DbListTable dblt)
        {

            _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "WePostPayFrequencyToWebApi FenteVik company database: " + dblt.DbString + ", User: " + dblt.DbUserName);

            try
            {
                if (dblt.DbType == DbTypeEnum.WagesEasy)
                {
                    using (var payfreqController = new WePayFrequencyController(GetFenteVikDbContect(dblt)))
                    {
                        var connect = GetWebApiConnect(dblt);


                        // There is no null guard here, unlike the lookup path: a null from
                        // GetPayFrequency throws in ToList and ends in the catch below.
                        List<PayFrequencyView> payFrequencyViewList = payfreqController.GetPayFrequency().ToList();
                        if (payFrequencyViewList.Any())
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "FenteVik pay frequency records to send " + payFrequencyViewList.Count().ToString() + " records");

                            // All rows go out in one request, so a failure leaves every pay
                            // frequency unsent until the next run.
                            WebApiResponse postPayFrequncyViewListResult = connect.PostPayFrequencyViewListHttpResponse(payFrequencyViewList);

                            if (postPayFrequncyViewListResult.IsSuccessStatusCode())
                            {
                                if (dblt.ExtraLogging)
                                    _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "FenteVik posted all pay frequencies.");
                            }
                            else
                            {
                                var errMessage = postPayFrequncyViewListResult.ErrorMessages;
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "PostPayFrequencyToWebApi failed.  Error: " + (errMessage.Length > 1000 ? errMessage.Substring(0, 999) : errMessage));
                            }
                        }
                        else
                        {
                            if (dblt.ExtraLogging)
                                _config.LogMessage(dblt.DbDescription, MessageEnum.Debug, "No valid pay frequency in FenteVik");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _config.LogMessage(dblt.DbDescription, MessageEnum.Error, "Unhandled Exception WePostPayFrequencyToWebApi: " + GetInnerExceptionMessages(ex));
            }
        }
    }
}
