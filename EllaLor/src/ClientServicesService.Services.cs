/*
 * Answers SignalR request messages for payroll data: payment summaries, work days, student loans,
 * employee code changes, deleted employees, leave applications, leave balances, leave forecasts
 * and unpaid leave balances. Each method reads parameters from msg.RequestParams, or
 * msg.RequestParamsList for a string array, and builds a controller over the context that
 * GetValbedorDBContext returns for dblt. It runs one query and writes the JSON result, status code
 * and any InternalError text back into msg. Most methods also return a dictionary of error key to
 * message. Methods with a try/catch log exceptions through LogMessageToDBAndConfig and set
 * InternalServerError, while those using only a using block let exceptions reach the caller.
 */
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using SignalRCore;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using EllaLor.Services;
using System.Net.Http;
using WebUtils;
using System.Data.SqlTypes;
using WebApiViewModels.ViewModels;
using WebApiViewModels.Models;
using WebApiViewModels.Utils;
using WebApiViewModels.PayrollViewModels;

namespace EllaLor
{
    public partial class ClientServicesService
    {
        /// <summary>
        /// Picks one of three payment summary queries by comparing msg.RequestType with enum names.
        /// If RequestType matches none of them, all parameters are parsed but msg is left
        /// unchanged. No error dictionary is returned, so a failure shows only in msg.
        /// </summary>
        private void PaymentSummaryServices(SignalRMessage msg, DbListTable dblt)
        {
            // Created before the try so the finally block can always dispose it; an exception
            // thrown while building the context or controller escapes without being logged.
            PaymentSummaryController psc = new PaymentSummaryController(GetValbedorDBContext(dblt));

            try
            {
                string employeeCode = null;
                if (msg.RequestParams.ContainsKey(ParamEmpCode))
                {
                    // The value is already a string, so the culture argument does not change it;
                    // employeeCode stays null when the key is absent.
                    employeeCode = msg.RequestParams[ParamEmpCode].ToString(CultureInfo.InvariantCulture);
                }

                // An absent key leaves the year of SqlDateTime.MinValue as the default. A key that
                // is present but not numeric gives 0, because int.TryParse writes 0 to its out
                // argument on failure. For example, "abc" becomes 0, not the default.
                int financialYear = SqlDateTime.MinValue.Value.Year;
                if (msg.RequestParams.ContainsKey("financialYear"))
                {
                    int.TryParse(msg.RequestParams["financialYear"], out financialYear);
                }

                // Same default and the same zero-on-failure rule as financialYear; only
                // GetPaymentSummaryData reads this value.
                int financialYearFrom = SqlDateTime.MinValue.Value.Year;
                if (msg.RequestParams.ContainsKey("financialYearFrom"))
                {
                    int.TryParse(msg.RequestParams["financialYearFrom"], out financialYearFrom);
                }

                // Upper bound of the range passed to GetPaymentSummaryData, with the same default
                // handling as financialYearFrom.
                int financialYearTo = SqlDateTime.MinValue.Value.Year;
                if (msg.RequestParams.ContainsKey("financialYearTo"))
                {
                    int.TryParse(msg.RequestParams["financialYearTo"], out financialYearTo);
                }

                // Defaults to page 1, but a present non-numeric value turns page into 0 through
                // TryParse.
                int page = 1;
                if (msg.RequestParams.ContainsKey("page"))
                {
                    int.TryParse(msg.RequestParams["page"], out page);
                }

                // Defaults to 10 rows per page; "ten" or an empty string turns it into 0.
                int pageSize = 10;
                if (msg.RequestParams.ContainsKey("pageSize"))
                {
                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                }

                // Exact, case-sensitive string comparison with the enum member name, so the client
                // must send the name spelled the same way.
                if (msg.RequestType == EmployeeEnums.ESignalRRequestType.GetPaymentSummaryPDFSingle.ToString())
                {
                    // Uses employeeCode and financialYear only; employeeCode may be null here if
                    // the request omitted it.
                    var PaymentSummaryPdfView = psc.GetPaymentSummaryPdfSingle(employeeCode, financialYear);

                    // Response is set even when the result is null, in which case Json.NET writes
                    // the text "null". The status code is then left at whatever value msg already
                    // held.
                    msg.Response = JsonConvert.SerializeObject(PaymentSummaryPdfView);
                    if (PaymentSummaryPdfView != null)
                        msg.ResponseStatusCode = HttpStatusCode.OK;

                }
                else if (msg.RequestType == EmployeeEnums.ESignalRRequestType.GetPaymentSummaryPDFList.ToString())
                {
                    // List query uses the single financialYear plus paging and ignores
                    // employeeCode.
                    var PaymentSummaryListView = psc.GetPaymentSummaryPdfList(financialYear, page, pageSize);

                    msg.Response = JsonConvert.SerializeObject(PaymentSummaryListView);
                    if (PaymentSummaryListView != null)
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                }
                else if (msg.RequestType == EmployeeEnums.ESignalRRequestType.GetPaymentSummaryData.ToString())
                {
                    // Uses the year range, the optional employee code and paging, and ignores
                    // financialYear.
                    var PaymentSummaryListView = psc.GetPaymentSummaryData(financialYearFrom, financialYearTo, employeeCode, page, pageSize);

                    msg.Response = JsonConvert.SerializeObject(PaymentSummaryListView);
                    if (PaymentSummaryListView != null)
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                }
            }
            catch (Exception exc)
            {
                // The logged text and InternalError both carry the same prefix and inner exception
                // messages, which ties the log entry to the reply.
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "PaymentSummaryPdfServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "PaymentSummaryPdfServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                // Runs on success and on failure, so the controller is disposed exactly once per
                // call.
                psc.Dispose();
                psc = null;
            }
        }

        /// <summary>
        /// Returns work days for one employee between two dates. The dictionary is empty on success
        /// and also after an exception, because the catch block adds no entry; the caller must
        /// check msg.ResponseStatusCode to see a failure.
        /// </summary>
        private Dictionary<string, string> GetEmployeeWorkDaysServices(SignalRMessage msg, DbListTable dblt)
        {
            // A WorkDaysController, despite the variable name; it is disposed in the finally
            // block.
            var nzStudentLoanController = new WorkDaysController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();

            try
            {
                // An absent "id" passes an empty string to the controller rather than null.
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey("id"))
                {
                    empCode = msg.RequestParams["id"];
                }

                // The literal default applies only when the key is absent. A present value that
                // fails to parse becomes DateTime.MinValue, because TryParse overwrites dateStart.
                DateTime dateStart = DateTime.Parse("1970-01-01");
                if (msg.RequestParams.ContainsKey("startDate"))
                {
                    DateTime.TryParse(msg.RequestParams["startDate"], out dateStart);
                }

                // Same rule as dateStart: absent gives the literal default, unparseable gives
                // DateTime.MinValue.
                DateTime dateEnd = DateTime.Parse("1970-01-01");
                if (msg.RequestParams.ContainsKey("endDate"))
                {
                    DateTime.TryParse(msg.RequestParams["endDate"], out dateEnd);
                }

                var workDays = nzStudentLoanController.GetEmployeeWorkDays(empCode, dateStart, dateEnd);

                // Only a null result counts as not found; an empty collection is still serialized
                // and returned with OK.
                if (workDays != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(workDays);
                }
                else
                {
                    // Both InternalError and the single ErrorBadRequest entry carry the employee
                    // code, so an absent id yields a message ending in an empty code.
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = "Employee work days not found for employee code: " + empCode;
                    errors.Add(ErrorBadRequest, "Employee work days not found for employee code: " + empCode);
                }
            }
            catch (Exception exc)
            {
                // Sets 500 and InternalError but leaves errors empty.
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "GetEmployeeWorkDaysServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeWorkDaysServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                nzStudentLoanController.Dispose();
                nzStudentLoanController = null;
            }
            return errors;
        }

        /// <summary>
        /// Returns the student loan view for the employee code under ParamEmpCode. A null view
        /// gives BadRequest and one ErrorBadRequest entry, and an exception gives 500 with an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, string> GetNzStudentLoanServices(SignalRMessage msg, DbListTable dblt)
        {
            var nzStudentLoanController = new NzStudentLoanController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();

            try
            {
                string empCode = string.Empty;
                // An absent code passes an empty string to GetNzStudentLoan.
                if (msg.RequestParams.ContainsKey(ParamEmpCode))
                {
                    empCode = msg.RequestParams[ParamEmpCode];
                }

                NzStudentLoanView nzStudentLoanView = nzStudentLoanController.GetNzStudentLoan(empCode);

                if (nzStudentLoanView != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(nzStudentLoanView);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = "Get New Zealand student loan services not found for employee code: " + empCode;
                    errors.Add(ErrorBadRequest, "Get New Zealand student loan services not found for employee code: " + empCode);
                }
            }
            catch (Exception exc)
            {
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "UGetNzStudentLoanServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetNzStudentLoanServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                // Disposes the NzStudentLoanController whether the lookup succeeded, returned null
                // or threw.
                nzStudentLoanController.Dispose();
                nzStudentLoanController = null;
            }
            return errors;
        }

        /// <summary>
        /// Returns employee code changes made after a given date.
        /// </summary>
        private Dictionary<string, string> GetEmployeeCodeChanges(SignalRMessage msg, DbListTable dblt)
        {
            var employeeCodesChange = new EmployeeCodeController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();

            try
            {
                // SqlDateTime.MinValue is the floor used when the parameter is absent or
                // unparseable, so the query then covers every recorded change.
                DateTime changedSinceDate = SqlDateTime.MinValue.Value;

                if (msg.RequestParams.ContainsKey(ParamChangedSince))
                {
                    // A failed parse leaves minDt at DateTime.MinValue, which the next check
                    // rejects, so the earlier floor is kept instead of a year-one date.
                    DateTime.TryParse(msg.RequestParams[ParamChangedSince], out DateTime minDt);

                    if (minDt != DateTime.MinValue)
                    {
                        // A string without a zone parses with Kind Unspecified, which ToLocalTime
                        // treats as UTC. On a server at UTC+10 the value therefore moves ten hours
                        // later. A string with an offset is already parsed to local time and is
                        // not shifted again.
                        changedSinceDate = minDt.ToLocalTime();
                    }
                }

                List<EmployeeCodeChangesView> employeeCodes = employeeCodesChange.GetChangedEmployeeCodes(changedSinceDate);

                // A null list gives BadRequest; an empty list is returned as "[]" with OK.
                if (employeeCodes != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(employeeCodes);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    // The date is formatted with the current culture through ToString().
                    msg.InternalError = "Get Employee Code Changes not found from date: " + changedSinceDate.ToString();

                    // Reuses msg.InternalError as the entry text so the reply and the returned
                    // dictionary match.
                    errors.Add(ErrorBadRequest, msg.InternalError);
                }
            }
            catch (Exception exc)
            {
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "GetEmployeeCodeChanges Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeCodeChanges Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                employeeCodesChange.Dispose();
                employeeCodesChange = null;
            }
            return errors;
        }

        /// <summary>
        /// Returns employees deleted since a date, read from the "deletedSince" key. The date
        /// handling is the same as in GetEmployeeCodeChanges.
        /// </summary>
        private Dictionary<string, string> GetEmployeesDeletedSince(SignalRMessage msg, DbListTable dblt)
        {
            var empController = new EmployeeController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();

            try
            {
                // Writes an information entry naming the database server and database before any
                // query runs. The false flag differs from the true flag used for errors.
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Information,
                    "GetEmployeesDeletedSince " + "Server: " + dblt.DbServerName + " DB: " + dblt.DbName,
                    false);

                DateTime changedSinceDate = SqlDateTime.MinValue.Value;

                if (msg.RequestParams.ContainsKey("deletedSince"))
                {
                    DateTime.TryParse(msg.RequestParams["deletedSince"], out DateTime minDt);

                    // DateTime.MinValue here means the parse failed, so the SqlDateTime.MinValue
                    // floor stays in place.
                    if (minDt != DateTime.MinValue)
                    {
                        changedSinceDate = minDt.ToLocalTime();
                    }
                }

                // As in GetEmployeeCodeChanges, only a null result is treated as not found.
                List<DeletedEmployeesView> employeeCodes = empController.GetEmployeesDeletedSince(changedSinceDate);

                if (employeeCodes != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(employeeCodes);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = "Get Employees Deleted Since not found from date: " + changedSinceDate.ToString();

                    errors.Add(ErrorBadRequest, msg.InternalError);
                }
            }
            catch (Exception exc)
            {
                LogMessageToDBAndConfig(dblt,
                MessageEnum.Error,
                "GetEmployeesDeletedSince Error: " + GetInnerExceptionMessages(exc),
                true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeesDeletedSince Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                // Disposal happens in finally, after the catch has set the 500 status.
                empController.Dispose();
                empController = null;
            }
            return errors;
        }

        /// <summary>
        /// Looks up one leave application by reference number. There is no catch block: the using
        /// statement disposes the controller, but any exception reaches the caller with msg
        /// unchanged by this method.
        /// </summary>
        private Dictionary<string, string> GetLeaveApplicationByRefNum(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            // Constants.WebApiSource and false are passed through to the controller unchanged.
            using (var leaveApplicationController = new LeaveApplicationController(mdbContext, Constants.WebApiSource, false))
            {
                string referenceNumber = string.Empty;
                if (msg.RequestParams.ContainsKey("referenceNumber"))
                {
                    referenceNumber = msg.RequestParams["referenceNumber"];
                }

                // An absent or empty reference number skips the lookup entirely. msg then gets no
                // status or response, and the returned dictionary is empty.
                if (referenceNumber != string.Empty)
                {
                    LeaveApplicationRefView leaveApplicationView = leaveApplicationController.GetLeaveApplicationByRef(referenceNumber);

                    if (leaveApplicationView != null)
                    {
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                        msg.Response = JsonConvert.SerializeObject(leaveApplicationView);
                    }
                    else
                    {
                        // This lookup reports NotFound with an ErrorNotFound entry, where several
                        // other methods use BadRequest for a missing result.
                        msg.ResponseStatusCode = HttpStatusCode.NotFound;
                        msg.InternalError = "Leave application not found for reference number: " + referenceNumber;
                        errors.Add(ErrorNotFound, "Leave application not found for reference number: " + referenceNumber);
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Works in two modes. With an "id" it returns the leave list for that one employee.
        /// Without one it returns a paged list of all employees, filtered by includeTerminated and
        /// terminatedSince. Paging and termination parameters are read in both modes but used only
        /// in the paged mode.
        /// </summary>
        private Dictionary<string, string> GetEmployeeLeaveBalancesServices(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            using (var empController = new EmployeeController(mdbContext))
            {
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey("id"))
                {
                    empCode = msg.RequestParams["id"];
                }

                int page = 1;
                if (msg.RequestParams.ContainsKey("page"))
                {
                    int.TryParse(msg.RequestParams["page"], out page);
                }

                // Defaults to 1000 rows, but a present non-numeric value becomes 0 through
                // TryParse.
                int pageSize = 1000;
                if (msg.RequestParams.ContainsKey("pageSize"))
                {
                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                }

                bool includeTerminated = false;
                if (msg.RequestParams.ContainsKey("includeTerminated"))
                {
                    // bool.TryParse accepts "true" or "false" in any case; "1" or "yes" fail and
                    // give false.
                    bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);
                }

                DateTime? terminatedSince = null;
                if (msg.RequestParams.ContainsKey("terminatedSince"))
                {
                    DateTime.TryParse(msg.RequestParams["terminatedSince"], out DateTime terminatedSinceDate);

                    // A failed parse gives DateTime.MinValue and leaves terminatedSince null.
                    // Unlike the change-since methods, the date is not converted with ToLocalTime.
                    if (terminatedSinceDate != DateTime.MinValue)
                    {
                        terminatedSince = terminatedSinceDate;
                    }
                }

                if (empCode != string.Empty)
                {
                    var empLeaveRead = empController.GetEmployeeLeave(empCode);

                    // A null list and an empty list are both reported as BadRequest with the same
                    // message.
                    if (empLeaveRead != null && empLeaveRead.Count > 0)
                    {
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                        msg.Response = JsonConvert.SerializeObject(empLeaveRead);
                    }
                    else
                    {
                        msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                        msg.InternalError = MsgEmpLeaveBalancesNotFound + empCode;
                        errors.Add(ErrorBadRequest, MsgEmpLeaveBalancesNotFound + empCode);
                    }
                }
                else
                {
                    // The paged branch always reports OK, even when the page holds no items.
                    WebUtils.Utils.PagedObject<EmployeeLeaveView> empLeaveRead = empController.GetEmployeesLeave(includeTerminated, terminatedSince, page, pageSize);

                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(empLeaveRead);
                }
            }
            return errors;
        }

        /// <summary>
        /// Returns leave balance changes for one employee since an optional date. A missing
        /// employee code is refused without any query.
        /// </summary>
        private Dictionary<string, string> GetEmployeeLeaveBalancesChangedSince(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            using (var empController = new EmployeeController(mdbContext))
            {
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey(ParamEmpCode))
                {
                    empCode = msg.RequestParams[ParamEmpCode];
                }

                DateTime? changedSince = null;
                if (msg.RequestParams.ContainsKey(ParamChangedSince))
                {
                    // Unlike the other date parameters, a failed parse is not filtered out. A
                    // present but invalid value is passed as DateTime.MinValue, while an absent
                    // key passes null.
                    DateTime.TryParse(msg.RequestParams[ParamChangedSince], out DateTime tempDate);
                    changedSince = tempDate;
                }

                if (empCode != string.Empty)
                {
                    List<EmployeeLeaveBalanceChangesSinceView> empLbcView = empController.GetEmployeeLeaveChangedSince(empCode, changedSince);

                    // Null and empty results both give NotFound.
                    if (empLbcView != null && empLbcView.Count > 0)
                    {
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                        msg.Response = JsonConvert.SerializeObject(empLbcView);
                    }
                    else
                    {
                        msg.ResponseStatusCode = HttpStatusCode.NotFound;
                        msg.InternalError = MsgEmpLeaveBalancesNotFound + empCode;
                        errors.Add(ErrorNotFound, MsgEmpLeaveBalancesNotFound + empCode);
                    }
                }
                else
                {
                    // With no employee code, the message ends in an empty code and no controller
                    // query is made, though the controller is still created and disposed.
                    msg.ResponseStatusCode = HttpStatusCode.NotFound;
                    msg.InternalError = MsgEmpLeaveBalancesNotFound + empCode;
                    errors.Add(ErrorNotFound, MsgEmpLeaveBalancesNotFound + empCode);
                }
            }
            return errors;
        }

        /// <summary>
        /// Returns paged leave balances for a list of employee codes taken from RequestParamsList.
        /// There is no catch block, so exceptions reach the caller after the using block disposes
        /// the controller.
        /// </summary>
        private Dictionary<string, string> GetEmployeesLeaveBalances(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            using (var empController = new EmployeeController(mdbContext))
            {
                string[] empCodes = null;
                // TryGetValue sets empCodes to null when the key is absent, which the length check
                // below handles.
                msg.RequestParamsList.TryGetValue("empCodes", out empCodes);

                int page = 1;
                if (msg.RequestParams.ContainsKey("page"))
                {
                    int.TryParse(msg.RequestParams["page"], out page);
                }

                int pageSize = 1000;
                if (msg.RequestParams.ContainsKey("pageSize"))
                {
                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                }

                if (empCodes != null && empCodes.Length > 0)
                {
                    WebUtils.Utils.PagedObject<EmployeesLeaveBalanceView> empLbcView = empController.GetEmployeesLeaveBalances(empCodes, page, pageSize);

                    // An empty page counts as not found. For example, asking for page 5 when only
                    // two pages of data exist gives NotFound, not an empty OK reply.
                    if (empLbcView != null && empLbcView.Items.Count > 0)
                    {
                        msg.ResponseStatusCode = HttpStatusCode.OK;
                        msg.Response = JsonConvert.SerializeObject(empLbcView);
                    }
                    else
                    {
                        // Joins the codes with commas for the message, so ["A1","B2"] reads
                        // "A1,B2".
                        string empCodesString = string.Join(",", empCodes);

                        msg.ResponseStatusCode = HttpStatusCode.NotFound;
                        msg.InternalError = "Employee leave balances not found for employee codes: " + empCodesString + ".";
                        errors.Add(ErrorNotFound, "Employee leave balances not found for employee codes: " + empCodesString + ".");
                    }
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = "Empty employee codes given for employee leave balances.";
                    // The entry key is this literal text rather than ErrorBadRequest. A caller
                    // looking for ErrorBadRequest in the dictionary will not find it even though
                    // the status is BadRequest.
                    errors.Add("Information: Empty employee codes",
                        "Empty employee codes given for employee leave balances.");
                }
            }
            return errors;
        }

        /// <summary>
        /// Returns leave forecasts for one employee, optionally as at a date. When no forecast
        /// comes back, a second query decides which message to send. Both outcomes use BadRequest,
        /// but one message says the employee is unknown and the other says no forecast was found.
        /// </summary>
        private Dictionary<string, string> GetEmployeeLeaveForecastsServices(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            // Created outside the try so the finally block can dispose it on every path.
            var empController = new EmployeeController(mdbContext);
            try
            {
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey("id"))
                {
                    empCode = msg.RequestParams["id"];
                }

                DateTime? byDate = null;
                if (msg.RequestParams.ContainsKey("byDate"))
                {
                    DateTime.TryParse(msg.RequestParams["byDate"], out DateTime tempByDate);

                    // A failed parse gives DateTime.MinValue, which keeps byDate null, so the
                    // controller receives no date rather than year one.
                    if (tempByDate != DateTime.MinValue)
                    {
                        byDate = tempByDate;
                    }
                }

                var empLfView = empController.GetEmployeeLeaveForecasts(empCode, byDate);

                // Any() treats an empty result the same as null and falls through to the employee
                // existence check.
                if (empLfView != null && empLfView.Any())
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(empLfView);
                }
                else if (!empController.IsEmployeeExist(empCode))
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = MsgEmployeeNotFound + empCode;
                    errors.Add(ErrorBadRequest, MsgEmployeeNotFound + empCode);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = MsgEmpLeaveForecastNotFound + empCode;
                    errors.Add(ErrorBadRequest, MsgEmpLeaveForecastNotFound + empCode);
                }
            }
            catch (Exception exc)
            {
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "GetEmployeeLeaveForecastsServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeLeaveForecastsServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                empController.Dispose();
                empController = null;
            }
            return errors;
        }

        /// <summary>
        /// Returns forecasts for one employee at several dates. The dates are sent as
        /// numberOfByDates plus keys "byDates[0]" up to "byDates[n-1]", and are optionally narrowed
        /// by leaveType and leaveCode.
        /// </summary>
        private Dictionary<string, string> GetEmployeeLeaveForecastsListServices(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            var empController = new EmployeeController(mdbContext);
            try
            {
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey("id"))
                {
                    empCode = msg.RequestParams["id"];
                }

                List<DateTime> byDates = new List<DateTime>();
                // Stays 0 when the key is absent. A present non-numeric value also gives 0 through
                // TryParse, so the lookup then runs with an empty date list.
                int numberOfByDates = 0;

                if (msg.RequestParams.ContainsKey("numberOfByDates"))
                {
                    if (int.TryParse(msg.RequestParams["numberOfByDates"], out numberOfByDates))
                    {
                        if (numberOfByDates > 0)
                        {
                            for (int i = 0; i < numberOfByDates; i++)
                            {
                                // For example, numberOfByDates "3" reads "byDates[0]",
                                // "byDates[1]" and "byDates[2]".
                                string byDatesKey = String.Format("byDates[{0}]", i);

                                if (msg.RequestParams.ContainsKey(byDatesKey))
                                {
                                    DateTime.TryParse(msg.RequestParams[byDatesKey], out DateTime tempByDate);

                                    // A missing or unparseable date is dropped, which makes
                                    // byDates shorter than numberOfByDates.
                                    if (tempByDate != DateTime.MinValue)
                                    {
                                        byDates.Add(tempByDate);
                                    }
                                }
                            }
                        }
                    }
                }

                string leaveType = string.Empty;
                if (msg.RequestParams.ContainsKey("leaveType"))
                {
                    leaveType = msg.RequestParams["leaveType"];
                }

                string leaveCode = string.Empty;
                if (msg.RequestParams.ContainsKey("leaveCode"))
                {
                    leaveCode = msg.RequestParams["leaveCode"];
                }

                List<EmployeeLeaveForecastView> empLfView = null;
                // Runs the lookup only when every requested date was read. With a count of 3 and
                // "byDates[1]" missing, 2 != 3 skips it. A negative count also skips it, since 0
                // never equals a negative number. A skipped lookup leaves empLfView null and leads
                // to one of the BadRequest replies.
                if (byDates.Count == numberOfByDates)
                {
                    empLfView = empController.GetEmployeeLeaveForecastsList(empCode, byDates, leaveType, leaveCode);
                }

                if (empLfView != null && empLfView.Any())
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(empLfView);
                }
                else if (!empController.IsEmployeeExist(empCode))
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = MsgEmployeeNotFound + empCode;
                    errors.Add(ErrorBadRequest, MsgEmployeeNotFound + empCode);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    msg.InternalError = MsgEmpLeaveForecastNotFound + empCode;
                    errors.Add(ErrorBadRequest, MsgEmpLeaveForecastNotFound + empCode);
                }
            }
            catch (Exception exc)
            {
                // The logged and returned text use the same prefix as
                // GetEmployeeLeaveForecastsServices, so errors from the two methods read alike.
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "GetEmployeeLeaveForecastsServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeLeaveForecastsServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                empController.Dispose();
                empController = null;
            }
            return errors;
        }

        /// <summary>
        /// Returns unpaid leave balances for one employee across several leave requests. Each
        /// request is read from indexed "ReferenceNumber[i]" and "EndDate[i]" keys, and the results
        /// can be filtered by leaveType and leaveCode.
        /// </summary>
        private Dictionary<string, string> GetEmployeeUnpaidLeaveBalancesServices(SignalRMessage msg, DbListTable dblt)
        {
            var mdbContext = GetValbedorDBContext(dblt);
            var errors = new Dictionary<string, string>();

            var empController = new EmployeeController(mdbContext);
            // Starts as an empty list, so the reply is "[]" with OK whenever the lookup is
            // skipped.
            List<EmployeeUnpaidLeaveBalanceView> empULBalanceView = new List<EmployeeUnpaidLeaveBalanceView>();
            try
            {
                string empCode = string.Empty;
                if (msg.RequestParams.ContainsKey("id"))
                {
                    empCode = msg.RequestParams["id"];
                }

                List<EmployeeLeaveValidationRequestApiView> validationRequests = new List<EmployeeLeaveValidationRequestApiView>();
                int numberOfByDates = 0;

                if (msg.RequestParams.ContainsKey("numberOfByDates"))
                {
                    // A non-numeric count makes TryParse return false and leaves numberOfByDates
                    // at 0, so no requests are built and the lookup runs with an empty list.
                    if (int.TryParse(msg.RequestParams["numberOfByDates"], out numberOfByDates))
                    {
                        if (numberOfByDates > 0)
                        {
                            for (int i = 0; i < numberOfByDates; i++)
                            {
                                // Each entry starts with its property defaults; a missing key
                                // leaves ReferenceNumber or EndDate at that default.
                                EmployeeLeaveValidationRequestApiView empLV = new EmployeeLeaveValidationRequestApiView();

                                string referenceNumberKey = String.Format("ReferenceNumber[{0}]", i);
                                if (msg.RequestParams.ContainsKey(referenceNumberKey))
                                {
                                    empLV.ReferenceNumber = msg.RequestParams[referenceNumberKey];
                                }

                                string endDateKey = String.Format("EndDate[{0}]", i);
                                if (msg.RequestParams.ContainsKey(endDateKey))
                                {
                                    // An unparseable EndDate gives DateTime.MinValue, which is not
                                    // copied, so the entry keeps its default end date.
                                    DateTime.TryParse(msg.RequestParams[endDateKey], out DateTime tempByDate);

                                    if (tempByDate != DateTime.MinValue)
                                    {
                                        empLV.EndDate = tempByDate;
                                    }
                                }

                                validationRequests.Add(empLV);
                            }
                        }
                    }
                }

                string leaveType = string.Empty;
                if (msg.RequestParams.ContainsKey("leaveType"))
                {
                    leaveType = msg.RequestParams["leaveType"];
                }

                string leaveCode = string.Empty;
                if (msg.RequestParams.ContainsKey("leaveCode"))
                {
                    leaveCode = msg.RequestParams["leaveCode"];
                }

                // Every index adds an entry, even with no ReferenceNumber or EndDate, so the
                // counts always match when numberOfByDates is zero or more. A negative count
                // leaves validationRequests empty (0 != -1), skips the lookup and returns the
                // initial empty list with OK.
                if (validationRequests.Count == numberOfByDates)
                {
                    // Replaces the initial empty list; only a null returned here reaches the
                    // BadRequest branch.
                    empULBalanceView = empController.GetEmployeeUnpaidLeaveBalances(empCode, validationRequests, leaveType, leaveCode);
                }

                if (empULBalanceView != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(empULBalanceView);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    // InternalError and the dictionary entry use different wording for the same
                    // failure.
                    msg.InternalError = "Request of unpaid leave balance for employee code: " + empCode;
                    errors.Add(ErrorBadRequest, "There is an issue with request employee unpaid leave balance for employee code: " + empCode);
                }

            }
            catch (Exception exc)
            {
                LogMessageToDBAndConfig(dblt,
                    MessageEnum.Error,
                    "GetEmployeeUnpaidLeaveBalancesServices Error: " + GetInnerExceptionMessages(exc),
                    true);

                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeUnpaidLeaveBalancesServices Error: " + GetInnerExceptionMessages(exc);
            }
            finally
            {
                // Disposes the controller in finally, after either the reply or the 500 error has
                // been written into msg.
                empController.Dispose();
                empController = null;
            }
            return errors;
        }
    }
}
