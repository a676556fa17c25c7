/*
 * Moves payroll data between a local payroll database and a remote Web API. Lookups, leave
 * reasons, employee details, leave balances and payslips are read through controllers built on a
 * payroll DbContext and posted to the API. New leave applications and employee change requests go
 * the other way: they are pulled from the API, applied locally and answered with status updates.
 * Lookups, leave reasons and the connection test use the shared WebApi and context fields, so
 * InitialWebApi and a context (constructor or McsConnectApi) must come first. The other operations
 * build their own client and context from the DbListTable they receive. Results are McsSaExitCode
 * values, and failures are logged through McsLogMessage to the Windows event log and the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using ClientServicesConfigLib;
using EllaLor.Util;
using Newtonsoft.Json;
using EvlaVo;
using EvlaVo.Controllers;
using WebAPIConnectLib;
using WebApiViewModels.PayrollViewModels;

using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.FenteVikViewModels;
using static EllaLor.Util.Utils;
using EChangeStatus = WebApiViewModels.Utils.EmployeeEnums.EChangeStatus;
namespace EllaLor
{
    public class McsStandalone
    {
        /// <summary>
        /// Command-line parameters stored with every message McsLogMessage writes to the database.
        /// </summary>
        public string McsParams;
        /// <summary>
        /// Call type stored alongside McsParams in each database log row.
        /// </summary>
        public string CallType;
        /// <summary>
        /// Set by the constructor or McsConnectApi; read by the lookup, leave-reason and payslip
        /// readers and by every McsLogMessage database write.
        /// </summary>
        private FenteVikDbContext _fenteVikDbContext;
        /// <summary>
        /// Shared client created by InitialWebApi. GetConnectApi, McsPostLookupsToWebApi and
        /// PostWeLeaveReasonToWebApi call through it, so they need InitialWebApi to have run.
        /// </summary>
        public WebApiConnect WebApi;

        #region constructor
        /// <summary>
        /// A null DbListTable leaves the payroll context unset, so McsConnectApi must be called
        /// before any method that reads _fenteVikDbContext, including McsLogMessage.
        /// </summary>
        public McsStandalone(DbListTable dbcontext)
        {
            if (dbcontext != null)
            {
                _fenteVikDbContext = new FenteVikDbContext{WePayrollDbFullName = dbcontext.DbString};
            }
        }
        #endregion

        #region APIConnection
        /// <summary>
        /// Replaces any context set by the constructor before testing the connection. GetConnectApi
        /// calls through WebApi, so InitialWebApi must be called before this method.
        /// </summary>
        public McsSaExitCode McsConnectApi(DbListTable dblt)
        {
            _fenteVikDbContext = new FenteVikDbContext{WePayrollDbFullName = dblt.DbString};
            return GetConnectApi(dblt);
        }

        /// <summary>
        /// Reads the lookups from the database before the HTTP check, so a database failure
        /// surfaces as an exception here. The status maps as follows: 200 gives Success, 401 gives
        /// Unauthorized, and anything else (for example 404 or 500) gives CommunicationFailure.
        /// </summary>
        private McsSaExitCode GetConnectApi(DbListTable dblt)
        {
            // test connection
            var lkuslist = GetWeLookupsList();
            // Possible Successful connection response code
            var result = WebApi.GetConnectApi();
            if (result == HttpStatusCode.OK)
            {
                return McsSaExitCode.Success;
            }
            if (result.Equals(HttpStatusCode.Unauthorized))
            {
                return McsSaExitCode.Unauthorized;
            }
            // catch all error
            return McsSaExitCode.CommunicationFailure;
        }


        /// <summary>
        /// Calling this again replaces the client, and the log handler is attached only to the new
        /// instance.
        /// </summary>
        public void InitialWebApi(DbListTable dblt)
        {
            // Populate API connection
            WebApi = new WebApiConnect(dblt.ApiConnection.UserName, dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
            WebApi.OnLogError += Wac_OnLogError;
        }

        /// <summary>
        /// Receives error strings raised by WebApiConnect instances; the empty body means they are
        /// not recorded anywhere.
        /// </summary>
        private void Wac_OnLogError(string logString)
        {
        }
        #endregion

        #region Lookups
        /// <summary>
        /// A successful lookups post is not the final result: control passes to
        /// PostWeLeaveReasonToWebApi, whose exit code is returned. A 401 throws instead of
        /// returning Unauthorized, and any other failure is logged and returns
        /// CommunicationFailure.
        /// </summary>
        public McsSaExitCode McsPostLookupsToWebApi(DbListTable dblt)
        {
            var messageList = new List<string>();
            var lookupList = GetWeLookupsList();
            var apiResponse = WebApi.PostLookupViewListHttpResponse(lookupList);
            if (apiResponse.IsSuccessStatusCode())
            {
                messageList.Add("Upload Lookups to Web API Successfully.");

                messageList.Add(apiResponse.ErrorMessages.Replace("{", "").Replace("}", "") + ".");
                // If lookups succeed and the leave-reason post then gets a 401, this method
                // returns Unauthorized.
                return PostWeLeaveReasonToWebApi();
            }

            if (apiResponse.StatusCode() == HttpStatusCode.Unauthorized)
            {
                messageList.Add("Upload Lookups Unauthorized.");
                // Callers must catch UnauthorizedAccessException; this path writes no log entry.
                throw new UnauthorizedAccessException("Lookups Unauthorized");
            }

            var errors = apiResponse.ErrorMessages;
            // Error text longer than 1000 characters is cut to its first 999. A 1500-character
            // error logs 999 characters, while one of exactly 1000 is logged whole.
            McsLogMessage(_fenteVikDbContext.WePayrollDbFullName, MessageEnum.Error, "Post Lookups To WebApi failed:  Error: "
                                                                                                                                + ((errors.Length > 1000) ? errors.Substring(0, 999) : errors));


            messageList.Add("Failed to upload Lookups to Web API.");
            // Splits on ';' and drops empty pieces, so "a;;b;" gives ["a", "b"].
            var ss = errors.Split(';').Where(e => e.Length > 0).ToList();
            messageList.AddRange(ss);
            if (ss.Count > 0)
            {
                messageList.AddRange(ss);
            }
            return McsSaExitCode.CommunicationFailure;
        }

        /// <summary>
        /// The controller is disposed by the using block after the list has been returned. The
        /// _fenteVikDbContext field must already be set.
        /// </summary>
        private List<LookupView> GetWeLookupsList()
        {
            using (var lkup = new WeLookUpsController(_fenteVikDbContext))
            {
                return lkup.GetLoopups();
            }
        }
        #endregion

        #region Leave Balances
        /// <summary>
        /// Builds a fresh context from DbString on every call, separate from the _fenteVikDbContext
        /// field.
        /// </summary>
        private static FenteVikDbContext GetFenteVikDbContext(DbListTable dbcontext)
        {
            return new FenteVikDbContext {WePayrollDbFullName = dbcontext.DbString};
        }

        /// <summary>
        /// Reads active employees once, then posts each employee's balances in a separate request.
        /// A 401 stops at once with Unauthorized. Other failures are collected per employee while
        /// the loop continues; at the end they are logged together and Failed is returned. An empty
        /// or null employee list returns Success without posting anything.
        /// </summary>
        public McsSaExitCode PostWeEmpLeaveBalancesToWebApi(DbListTable dblt)
        {
            var wedbContext = GetFenteVikDbContext(dblt);
            var weController = new WeEmpLeaveBalancesController(wedbContext);
            var weEmpControler = new WeEmployeeController(wedbContext);
            const bool isActiveOnly = true;
            // The modify date, page number 1 and the 10000 value go to a single
            // WeGetEmployeeBasics call, so only the one page that call returns is processed.
            var modifyDate = DateTime.Parse("01/01/1970");
            const int pageNumber = 1;
            const int pages = 10000;
            // Uses its own client built from dblt, so this method does not depend on
            // InitialWebApi.
            var api = new WebApiConnect(dblt.ApiConnection.UserName, dblt.ApiConnection.Password,
                dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
            api.OnLogError += Wac_OnLogError;
            var messageList = new List<string>();
            var empList = weEmpControler.WeGetEmployeeBasics(isActiveOnly, modifyDate, pageNumber, pages)
                .Items;
            try
            {
                if (empList != null && empList.Any())
                {
                    foreach (var weEmpBasicView in empList)
                    {
                        var empLeaveBalanceView = weController.GetWeEmpLeaveBalances(weEmpBasicView.EmployeeNo);
                        // Employees whose balance list is null or empty are skipped without a
                        // request.
                        if (empLeaveBalanceView != null && empLeaveBalanceView.Any())
                        {
                            var response = api.PostEmpLeaveBalancesListHttpResponse(empLeaveBalanceView);
                            if (!response.IsSuccessStatusCode())
                            {
                                if (response.StatusCode() == HttpStatusCode.Unauthorized)
                                {
                                    messageList.Add("Upload LeaveBalances Unauthorized.");
                                    // Returning here still runs the finally block, so both
                                    // controllers are disposed.
                                    return McsSaExitCode.Unauthorized;
                                }
                                var errors = response.ErrorMessages;
                                messageList.Add(weEmpBasicView.LastName + ", " + weEmpBasicView.FirstName + " (" + weEmpBasicView.EmployeeNo + "). Error: " +
                                                ((errors.Length > 1000) ? errors.Substring(0, 999) : errors));
                            }
                        }
                    }
                    // For example, with three employees where one post fails with a 500, one
                    // message is collected, logged as a single newline-joined entry, and Failed is
                    // returned.
                    if (messageList.Count >= 1)
                    {
                        McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error,
                            string.Join("\n", messageList));
                        return McsSaExitCode.Failed;
                    }
                    messageList.Add("Upload LeaveBalances Successfully.");
                }
            }
            finally
            {
                // Runs on every exit path, including the early Unauthorized return and any
                // exception thrown inside the try.
                weController.Dispose();
                weController = null;
                weEmpControler.Dispose();
                weEmpControler = null;
            }
            return McsSaExitCode.Success;
        }
        /// <summary>
        /// Single-employee variant, called by GetLeaveApplications after each applied leave
        /// application. A 401 returns Unauthorized without logging. Other failures are logged with
        /// the employee code and return Failed. An empty balance list returns Success.
        /// </summary>
        public McsSaExitCode PostWeEmpLeaveBalancesToWebApi(DbListTable dblt, string empCode)
        {
            var wedbContext = GetFenteVikDbContext(dblt);
            var weController = new WeEmpLeaveBalancesController(wedbContext);
            var weEmpControler = new WeEmployeeController(wedbContext);
            var api = new WebApiConnect(dblt.ApiConnection.UserName,
                dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
            api.OnLogError += Wac_OnLogError;
            try
            {
                var empLeaveBalanceView = weController.GetWeEmpLeaveBalances(empCode);
                if (empLeaveBalanceView != null && empLeaveBalanceView.Any())
                {
                    var response = api.PostEmpLeaveBalancesListHttpResponse(empLeaveBalanceView);
                    if (!response.IsSuccessStatusCode())
                    {
                        if (response.StatusCode() == HttpStatusCode.Unauthorized)
                        {
                            return McsSaExitCode.Unauthorized;
                        }
                        var errors = response.ErrorMessages;
                        McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error, "Employee code: (" + empCode + "). Error: " +
                                        ((errors.Length > 1000) ? errors.Substring(0, 999) : errors));
                        return McsSaExitCode.Failed;
                    }
                }
            }
            finally
            {
                weController.Dispose();
                weController = null;
                weEmpControler.Dispose();
                weEmpControler = null;
            }
            return McsSaExitCode.Success;
        }
        #endregion

        #region PaySlips
        /// <summary>
        /// Reads the batch through the _fenteVikDbContext field but posts through its own client.
        /// Each PDF is sent in its own request. A 401 throws mid-loop, so earlier advices in the
        /// batch may already have been posted. An empty or missing batch is logged and returns
        /// Failed, unlike the leave-balance upload, which treats no data as Success.
        /// </summary>
        public McsSaExitCode McsPostPaySlipsToWebApi(DbListTable dblt, int paySlipBatchId)
        {
            var paySlipList = GetWePaySlipsList(paySlipBatchId);
            var api = new WebApiConnect(dblt.ApiConnection.UserName,
                dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
            api.OnLogError += Wac_OnLogError;
            if (paySlipList != null && paySlipList.Any())
            {
                var errMessages = new List<string>();
                foreach (var pdf in paySlipList)
                {
                    var apiResult = api.PostPayAdvicePdfwHttpResponse(pdf);

                    if (!apiResult.IsSuccessStatusCode())
                    {
                        if (apiResult.StatusCode() == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedAccessException("Pay Advices Unauthorized");
                        }

                        // Other failures are recorded with the advice id, and the loop continues
                        // with the next advice.
                        errMessages.Add(string.Format(
                            "Error for sending Pay Advices to Web APi for advice {0}.  Error: {1}",
                            pdf.idPayAdvicePDF, apiResult.Content()));
                    }
                }
                if (errMessages.Count > 0)
                {
                    McsLogMessage(_fenteVikDbContext.WePayrollDbFullName, MessageEnum.Error,
                        "Errors in payslip post: " +
                        string.Join("\n", errMessages));
                    return McsSaExitCode.Failed;
                }
                return McsSaExitCode.Success;
            }
            McsLogMessage(_fenteVikDbContext.WePayrollDbFullName, MessageEnum.Error, "No PaySlip in FenteVik.");
            return McsSaExitCode.Failed;
        }
        /// <summary>
        /// Requires _fenteVikDbContext to be set; the controller is disposed once the list has been
        /// returned.
        /// </summary>
        private List<PayAdvicePDFView> GetWePaySlipsList(int batchId)
        {
            using (var payslipController = new WePayslipController(_fenteVikDbContext))
            {
                return payslipController.GetPayAdvicesFromBatchId(batchId);

            }
        }
        #endregion

        #region Employee

        #region PostWeEmployee
        /// <summary>
        /// Pages through active employees, 100 per page starting at page 1, until a page comes back
        /// empty. Each page is mapped to API views and posted in one request. A mapping error
        /// returns that code at once. On a successful post, the first employee reported with
        /// validation errors ends the run with Failed. Any exception is logged and returns Failed.
        /// </summary>
        public McsSaExitCode PostWeEmpDetailsToWebApi(DbListTable dblt)
        {
            // The mapping's out parameter reassigns this value at the start of every page. The
            // returned code is therefore the one set while handling the last non-empty page.
            var mcsError = McsSaExitCode.Success;
            var wedbContext = GetFenteVikDbContext(dblt);
            var weController = new WeEmployeeController(wedbContext);
            try
            {
                var pageNumber = 1;
                const int pages = 100;
                var api = new WebApiConnect(dblt.ApiConnection.UserName,
                    dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
                api.OnLogError += Wac_OnLogError;
                const bool isActiveOnly = true;
                // Only employees modified within the two years before today are requested.
                DateTime? modifyDate = DateTime.Today.AddYears(-2);
                var empList = weController.WeGetEmployeeDetails(isActiveOnly, modifyDate, pageNumber, pages)
                    .Items;
                // An empty first page writes one Log-type message and returns Success.
                if (empList.Any())
                {
                    while (empList.Any())
                    {
                        var empsView = empList.MapWeEmployeeToEmployeeView(out mcsError);
                        if (mcsError != McsSaExitCode.Success)
                        {
                            return mcsError;
                        }

                        // These codes let ProcessMessageLog attribute a failed page's error text
                        // to the employees that were sent.
                        List<string> allEmployees =
                            empsView.Select(e => e.EmpCode).ToList();

                        // Send the Employees
                        var apiresponse = api.PostWeEmployeeListHttpResponse(empsView);

                        string errorResponse = string.Empty;
                        List<string> outputResponseMessages = new List<string>();
                        if (apiresponse.IsSuccessStatusCode())
                        {
                            outputResponseMessages.Add($"Total {empsView.Count} of employees sent from FenteVik.");
                            var employeesResponseView =
                                JsonConvert.DeserializeObject<EmployeeResponseView>(apiresponse.Content().ReadAsStringAsync().Result);

                            if (employeesResponseView.Employees.Any())
                            {
                                var errMessages = new List<string>();
                                foreach (var employeeItem in employeesResponseView.Employees)
                                {
                                    // If employee contains errors return failed with messages.
                                    if (employeeItem.Errors.Count > 0)
                                    {
                                        string errs = String.Empty;
                                        foreach (var valErr in employeeItem.Errors)
                                        {
                                            errs = errs + valErr + "\n";
                                            errMessages.Add(valErr.ToString());
                                        }
                                        outputResponseMessages.Add("EmployeeNo " + employeeItem.EmpCode + " failed to upload: " + errs + ".");
                                        // Returning here skips the per-page log call below, and no
                                        // later pages are sent.
                                        return mcsError = McsSaExitCode.Failed;
                                    }

                                    outputResponseMessages.Add("EmpNo: \"" + employeeItem.EmpCode + "\" uploaded.");
                                }
                                if (errMessages.Count() > 0)
                                {
                                    outputResponseMessages.AddRange(errMessages);
                                }
                            }
                        }
                        else if (apiresponse.StatusCode() == HttpStatusCode.Unauthorized)
                        {
                            // The loop continues after a 401, moving on to the next page.
                            mcsError = McsSaExitCode.Unauthorized;
                            outputResponseMessages.Add("Upload Employee Details Unauthorized.");
                        }
                        else
                        {
                            mcsError = McsSaExitCode.Failed;
                            // The page's employee codes and the error text go to
                            // ProcessMessageLog, and the lines it returns are appended to this
                            // page's messages.
                            var responseMessages = ProcessMessageLog(allEmployees, apiresponse.ErrorMessages, Constants.WeEssOptions.SendEmployees);
                            outputResponseMessages.Add("Failed to upload Employees Detail to Web API.");
                            outputResponseMessages.AddRange(responseMessages);
                        }

                        // The next page is fetched before the current page's messages are logged;
                        // an empty result ends the while loop.
                        pageNumber++;
                        empList = weController.WeGetEmployeeDetails(isActiveOnly, modifyDate, pageNumber, pages)
                            .Items;

                        // Every message for the page, success lines included, is logged with the
                        // Error type, one entry per line.
                        McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error,
                            outputResponseMessages);
                    }
                }
                else
                {
                    McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Log, "No employee sent. ");
                    mcsError = McsSaExitCode.Success;
                }
                return mcsError;
            }
            catch (Exception e)
            {
                // Catches failures such as deserialisation or database errors from any page; the
                // finally block still disposes the controller.
                McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error, "Error for sending employees detail to Web APi: " + e.Message + ".");
                return mcsError = McsSaExitCode.Failed;
            }
            finally { weController.Dispose(); }
        }
        #endregion

        #region GetLeaveApplication
        /// <summary>
        /// Fetches applications in status New and handles them one at a time. The first status
        /// update reporting an error is logged and stops processing with Failed. Otherwise the
        /// employee's leave balances are re-posted and the status update is sent back to the API.
        /// No new applications returns Success.
        /// </summary>
        public McsSaExitCode GetLeaveApplications(DbListTable dblt)
        {
            var wedbContext = GetFenteVikDbContext(dblt);
            var weController = new WeLeaveApplicationController(wedbContext);
            try
            {
                var api = new WebApiConnect(dblt.ApiConnection.UserName,
                                       dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);
                api.OnLogError += Wac_OnLogError;
                var newWeLeaveApps = api.GetLeaveApplicationByStatus(EChangeStatus.New.ToString());
                if (newWeLeaveApps != null && newWeLeaveApps.Any())
                {
                    // get WeLeaveApplications and send to Fentevik
                    foreach (var app in newWeLeaveApps)
                    {
                        // Wrapping each application in its own list means it is posted and
                        // answered separately, so one failure does not roll others into the same
                        // request.
                        var apps = new List<LeaveApplicationView>() { app };
                        var weLeaveAppViewToApi =
                            weController.PostLeaveApplicationRequests(apps);
                        // Reuses the result when it is already an IList, and otherwise
                        // materialises it once so it is not enumerated twice.
                        IList<LeaveApplicationStatusUpdateView> listofweLeaveApps = weLeaveAppViewToApi as IList<LeaveApplicationStatusUpdateView> ?? weLeaveAppViewToApi.ToList();

                        // Post leaveBalance
                        if (listofweLeaveApps.Any())
                        {
                            // Get any error messages
                            var statusUpdate = listofweLeaveApps[0];
                            // Only the first status update returned for the application is
                            // examined.
                            if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                            {
                                McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error,
                                                        "Leave application table stsview response: " + statusUpdate.ChangeStatus + ". ErrorMessage: " + statusUpdate.ErrorMessage);
                                return McsSaExitCode.Failed;
                            }

                            // No errors at this point so do the Leave Balance PostWeEmpLeaveBalancesToWebApi
                            PostWeEmpLeaveBalancesToWebApi(dblt, app.EmpCode);

                            if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                            {
                                // If leave application or leave balances failed we can not send the leaveApp due to yearly, xx limit together
                                if (statusUpdate.ChangeStatus == EChangeStatus.Error.ToString())
                                {
                                    McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error,
                                        "Stopped processing due to errors.");
                                    return McsSaExitCode.Failed;
                                }
                            }

                            // Send the application leave status update
                            var leaveAppResponse = api.PostLeaveApplicationStatusUpdate(statusUpdate);
                            // A 401 on the status update throws. Any other failure is logged with
                            // the application id, truncated like the other errors, and returns
                            // Failed.
                            if (!leaveAppResponse.IsSuccessStatusCode())
                            {
                                if (leaveAppResponse.StatusCode() == HttpStatusCode.Unauthorized)
                                {
                                    throw new UnauthorizedAccessException("Leave Balances Unauthorized");
                                }

                                var errors = leaveAppResponse.ErrorMessages;
                                McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error,
                                    "GetLeaveApplicationById failed for " + app.LeaveApplicationId +
                                    ".  Error: " + ((errors.Length > 1000) ? errors.Substring(0, 999) : errors));
                                return McsSaExitCode.Failed;
                            }
                        }
                    }
                    return McsSaExitCode.Success;
                }
                return McsSaExitCode.Success;
            }
            finally { weController.Dispose(); }
        }

        /// <summary>
        /// Writes the message to the database together with the command-line parameters and call
        /// type. Any exception from creating the controller or writing the row is swallowed, so a
        /// logging failure never changes the calling operation's result.
        /// </summary>
        private void PostWeMcsLogsErrorController(string cmLineParams, string errorMessage, string callType)
        {
            try
            {
                using (var weMcsLogController = new WeMcsLogsErrorController(_fenteVikDbContext))
                {
                    weMcsLogController.PostMcsErrorMessage(cmLineParams, errorMessage, callType);
                }

            }
            catch (Exception)
            {
                // OK
            }
        }
        #endregion
        #endregion

        #region Leave Reason
        /// <summary>
        /// Uses the shared WebApi and the _fenteVikDbContext field. A 401 returns Unauthorized
        /// here, whereas the lookups upload throws on a 401. Any other status is logged and returns
        /// Failed. Any exception raised while reading or posting is logged and also returns Failed.
        /// </summary>
        public McsSaExitCode PostWeLeaveReasonToWebApi()
        {
            var messageList = new List<string>();
            try
            {
                var leaveReasons = GetWeLeaveReasons();
                var apiResponse = WebApi.PostLeaveReasonViewListHttpResponse(leaveReasons);
                if (apiResponse.IsSuccessStatusCode())
                {
                    messageList.Add("Upload LeaveReason to Web API Successfully.");

                    messageList.Add(apiResponse.ErrorMessages.Replace("{", "").Replace("}", "") + ".");
                    return McsSaExitCode.Success;
                }

                if (apiResponse.StatusCode() == HttpStatusCode.Unauthorized)
                {
                    messageList.Add("Upload LeaveReason Unauthorized.");
                    return McsSaExitCode.Unauthorized;
                }

                var errors = apiResponse.ErrorMessages;
                McsLogMessage(_fenteVikDbContext.WePayrollDbFullName, MessageEnum.Error,
                    "Post Leave Reasons To WebApi failed: " +
                    ((errors.Length > 1000) ? errors.Substring(0, 999) : errors));

                messageList.Add("Failed to upload LeaveReasons to Web API.");
                // Splits the error text on ';' and keeps only non-empty pieces.
                var ss = apiResponse.ErrorMessages.Split(';').Where(e => e.Length > 0).ToList();
                if (ss.Count > 0)
                {
                    messageList.AddRange(ss);
                }
                return McsSaExitCode.Failed;
            }
            catch (Exception ex)
            {
                McsLogMessage(_fenteVikDbContext.WePayrollDbFullName, MessageEnum.Error,
                    "Post Leave Reasons To WebApi failed: " + ex.Message);
                messageList.Add("Error when uploading LeaveReason to Web API.");
                return McsSaExitCode.Failed;
            }
        }

        /// <summary>
        /// Requires _fenteVikDbContext; the controller is disposed once the reasons have been
        /// returned.
        /// </summary>
        private List<LeaveReasonView> GetWeLeaveReasons()
        {
            using (var leaveReasonController = new WeLeaveReasonController(_fenteVikDbContext))
            {
                return leaveReasonController.GetLeaveReasons();
            }
        }
        #endregion


        #region Log to eventlog
        /// <summary>
        /// Each string becomes its own event-log entry and its own database row; an empty list
        /// writes nothing.
        /// </summary>
        public void McsLogMessage(string dbDescription, MessageEnum messageType, List<string> errorMessages)
        {
            foreach (var s in errorMessages)
            {
                McsLogMessage(dbDescription, messageType, s);
            }
        }
        /// <summary>
        /// Creates the event source if it does not exist, which Windows allows only with sufficient
        /// rights. Any event-log failure is swallowed, and the database write still happens
        /// afterwards.
        /// </summary>
        public void McsLogMessage(string dbDescription, MessageEnum messageType, string errorMessage)
        {
            var errors = new List<MessageClass>();
            errors.Add(new MessageClass(dbDescription, DateTime.Now, (messageType == MessageEnum.Error) ? "Error" : "Log", errorMessage));
            try
            {
                if (!EventLog.SourceExists("GalnomexService"))
                {
                    EventLog.CreateEventSource("GalnomexService", "GalnomexService");

                }
                EventLog eventLog = new EventLog("GalnomexService");
                eventLog.Source = "GalnomexService";

                var eventType = (messageType == MessageEnum.Error) ? EventLogEntryType.Error : EventLogEntryType.Information;
                // The database description is wrapped in ## markers, so "Payroll1" with "x"
                // becomes "##Payroll1##: x". Error messages become Error entries, and every other
                // type becomes Information.
                eventLog.WriteEntry("##" + dbDescription + "##: " + errorMessage, eventType);
            }
            catch
            {
            }

            // Runs whether or not the event-log write succeeded.
            PostWeMcsLogsErrorController(McsParams, errorMessage, CallType);
        }
        #endregion

        #region ChangeEmployee and ChangeEmployeeStatusUpdate
        /// <summary>
        /// Pulls change-employee requests in status New and maps them all first; a mapping error
        /// returns at once. Each request is then applied locally, or marked with an error status
        /// when mapping attached an error message. Its status update is posted back to the API.
        /// Failures set Failed but do not stop the loop, so the method returns Failed if any
        /// request failed and Success otherwise.
        /// </summary>
        public McsSaExitCode GetWeEmpDetailsFromWebApi(DbListTable dblt)
        {
            var mcSaExitcode = McsSaExitCode.Success;
            var wedbContext = GetFenteVikDbContext(dblt);
            var weController = new WeStagedEmployeeController(wedbContext);
            string msg = string.Empty;
            try
            {
                var webApiConnect = new WebApiConnect(dblt.ApiConnection.UserName,
                    dblt.ApiConnection.Password, dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url);

                var allChangeEmpRequests = webApiConnect.GetChangeEmployeeByStatus(EChangeStatus.New.ToString()).ToList();

                if (allChangeEmpRequests.Any())
                {
                    var allWeChangeEmpReqs = allChangeEmpRequests.MapChangeEmpViewToWeChangeEmpView(out mcSaExitcode);
                    if (mcSaExitcode != McsSaExitCode.Success)
                    {
                        return mcSaExitcode;
                    }
                    foreach (var weChangeEmployee in allWeChangeEmpReqs)
                    {
                        WeChangeEmployeeStatusUpdateView lastEmployeeStatus;
                        if (!string.IsNullOrEmpty(weChangeEmployee.ErrorMessage))
                        {
                            // Update error
                            lastEmployeeStatus = weChangeEmployee.UpdateMapErrorStatus();
                        }
                        else
                        {
                            lastEmployeeStatus = weController.PostChangeEmployee(weChangeEmployee);
                        }
                        // A status carrying an error message counts as a failure only when its
                        // status is neither New nor SendPaySlip. For example, Error plus a message
                        // logs and sets Failed, while SendPaySlip plus a message does not.
                        if (lastEmployeeStatus != null && !string.IsNullOrEmpty(lastEmployeeStatus.ErrorMessage))
                        {
                            if (lastEmployeeStatus.ChangeStatus != EChangeStatus.New.ToString())
                            {
                                if (lastEmployeeStatus.ChangeStatus != EChangeStatus.SendPaySlip.ToString())
                                {
                                    msg = $"EmpNo {weChangeEmployee.EmployeeNo}: Stopped processing WeChangeEmployee requests due to an unknown error.";
                                    mcSaExitcode = McsSaExitCode.Failed;
                                    McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Log, msg);
                                }
                            }
                        }
                        // The status update is posted for every request, including ones that
                        // failed or were marked with a mapping error.
                        var changeEmployeeStatusUpdateView = ConvertWeStatusToStatus(lastEmployeeStatus);
                        var responseMessage = webApiConnect.PostChangeEmployeeStatusUpdate(changeEmployeeStatusUpdateView);
                        if (responseMessage.IsSuccessStatusCode())
                        {
                            // A null ChangeEmployeeId is requested as id 0 through
                            // GetValueOrDefault; the re-read status is only written to the log.
                            var changeEmpView =
                                    webApiConnect.GetChangeEmployeeById(weChangeEmployee.ChangeEmployeeId.GetValueOrDefault());

                            msg = $"Get ChangeEmployeeId {weChangeEmployee.ChangeEmployeeId}: {changeEmpView.ChangeStatus}.  ";
                            McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Log, msg);
                        }
                        else
                        {
                            // A failed status post sets Failed and is logged with the Log type,
                            // and processing moves on to the next request.
                            mcSaExitcode = McsSaExitCode.Failed;
                            msg = $"PostChangeEmployeeStatusUpdate failed for {weChangeEmployee.ChangeEmployeeId}. Error {responseMessage.ErrorMessages}.";
                            McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Log, msg);
                        }
                    }
                }
                else
                {
                    mcSaExitcode = McsSaExitCode.Success;
                }
                return mcSaExitcode;
            }
            catch (Exception exception)
            {
                McsLogMessage(wedbContext.WePayrollDbFullName, MessageEnum.Error, "Error for getting change employees FenteVik: " + exception.Message);
                // After an exception the run is reported as Failed.
                return mcSaExitcode = McsSaExitCode.Failed;
            }
            finally { weController.Dispose(); weController = null; wedbContext = null; }
        }
        #endregion
    }
}
