/*
 * Answers one SignalR request message in place and sends the reply back on the client it arrived
 * on. It picks the configured database whose integration types include the SignalR hub entry and
 * whose API key matches the message's database token. It then dispatches on that database's type
 * and the request's type, either to a controller built on a fresh Valbedor context or to a helper
 * method. Handlers fill the message's status code, response body and internal error, and may add
 * error entries to a shared response dictionary. After dispatch, any non-OK reply has its body
 * replaced by that dictionary as JSON. The reply is stamped with a UTC response date, sent, and a
 * shortened copy is logged.
 */
namespace EllaLor {
    using DorriRex;
    using DorriRex.Controllers;
    using DorriRex.DBObjects;
    using EvlaVo;
    using EvlaVo.Utils;
    using DorriRex.Models;
    using DorriRex.Utils;
    using ClientServicesConfigLib;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using WebAPIConnectLib.Utils;
    using WebApiViewModels.Utils;
    using WebUtils.Utils;
    using System.Globalization;
    using System.Linq;
    using System.ServiceProcess;
    using Newtonsoft.Json;
    using Microsoft.AspNet.SignalR.Client;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using WebApiViewModels.PayrollViewModels;
    using SignalRCore;
    using Enums = WebApiViewModels.Utils.EmployeeEnums;

    public partial class ClientServicesService : ServiceBase {
        #region SignalR
        /// <summary>
        /// The method returns nothing. Its result is the mutated msg that it hands back through
        /// receivedOn.EndSendMessage. Every exception it raises is caught, either by the
        /// per-handler catches, the dispatch catch or the outermost catch, so nothing escapes to
        /// the SignalR caller.
        /// </summary>
        private void OnRecieveSignalRMessageCore(SignalRMessage msg, ClientServicesSignalRClient receivedOn) {
            // Clears any incoming error text. The send-failure path further down appends to
            // InternalError and only adds its "; " separator when the text is not blank, so it
            // relies on this reset.
            msg.InternalError = string.Empty;
            // Flattens the parameters into "key=value;" pairs in the dictionary's enumeration
            // order, for logging only. For example, page=2 and pageSize=50 become
            // "page=2;pageSize=50;". With no parameters the result is empty, and the log lines
            // print "None" instead.
            string Params = msg.RequestParams.Aggregate(string.Empty, (current, pair) => current + pair.Key + "=" + pair.Value + ";");
            // Collects error entries keyed by an error label. Whenever the final status is not OK,
            // this dictionary, serialized, becomes the whole response body. Several branches
            // replace it with the dictionary returned by a helper.
            var responseDictionary = new Dictionary<string, string>();
            // Both conditions must hold: the entry lists the SignalR hub integration type, and its
            // API key GUID equals the token sent with the message. Zero matches leads to the 500
            // reply in the outer else. With several matches, only the first is used.
            var dbList = _config.DbListArray.Where(x => x.IntegrationTypes.Contains(IntegrationTypeEnum.SignalRHub.ToString()) &&
                                                        x.ApiConnection.ApiKeyGuid == msg.DatabaseToken).ToList();
            try {
                if (dbList.Count > 0) {
                    // Declared outside the inner try so that the catch below can still name the
                    // database when it logs the failure.
                    DbListTable dbListTable = null;
                    try {
                        dbListTable = dbList.First();
                        // Each branch of this chain re-tests DbType together with the request
                        // type. A request type that fits no Valbedor or FenteVik branch ends in
                        // the final else, which logs it and answers 400.
                        if (dbListTable.DbType == DbTypeEnum.Valbedor && (
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployees.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployee.ToString())) {

                            // One context serves both the employee controller and the id-to-code
                            // lookup below, so both read the same database.
                            var valbedorContext = GetValbedorDBContext(dbListTable);
                            // The using block disposes the controller when the branch ends,
                            // including when a call inside it throws and the dispatch catch takes
                            // over.
                            using (EmployeeController employeeController = new EmployeeController(valbedorContext)) {
                                string empCode = string.Empty;
                                var idEmployeeUsed = false;

                                // "id" wins over ParamIdEmployee. When both are present, the
                                // numeric id is ignored and idEmployeeUsed stays false, so a
                                // missing employee for "id" never produces the id-specific 404.
                                if (msg.RequestParams.ContainsKey("id")) {
                                    empCode = msg.RequestParams["id"];
                                } else if (msg.RequestParams.ContainsKey(ParamIdEmployee)) {
                                    // The flag is set before parsing, so a value that is not an
                                    // integer leaves empCode empty. That gives the 404 below
                                    // rather than falling into the list path.
                                    idEmployeeUsed = true;
                                    if (int.TryParse(msg.RequestParams[ParamIdEmployee], out int idEmployee)) {
                                        // A null from the resolver becomes an empty string, which
                                        // the three-way test below reads as "not found".
                                        empCode = Helper.ResolveEmpCodeFromIdEmployee(valbedorContext, idEmployee) ?? string.Empty;
                                    }
                                }

                                // int.TryParse writes 0 to its out argument when parsing fails, so
                                // a present but unparsable page becomes 0, not the default 1. The
                                // same holds for every page and pageSize read in this method.
                                var page = 1;
                                if (msg.RequestParams.ContainsKey("page")) {
                                    int.TryParse(msg.RequestParams["page"], out page);
                                }

                                // The default page size for employee lists is 1000. An unparsable
                                // value becomes 0, as with page.
                                var pageSize = 1000;
                                if (msg.RequestParams.ContainsKey("pageSize")) {
                                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                }

                                // bool.TryParse accepts "true" or "false" in any letter case. Any
                                // other text leaves the flag false, the same as leaving the
                                // parameter out.
                                var includeTerminated = false;
                                if (msg.RequestParams.ContainsKey("includeTerminated")) {
                                    bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);
                                }

                                DateTime? terminatedSince = null;
                                if (msg.RequestParams.ContainsKey("terminatedSince")) {
                                    // A failed parse leaves terminatedSinceVar at
                                    // DateTime.MinValue. The check below turns that into null, so
                                    // a bad value means "no filter", not a filter from year one.
                                    DateTime.TryParse(msg.RequestParams["terminatedSince"], out DateTime terminatedSinceVar);
                                    if (terminatedSinceVar != DateTime.MinValue) {
                                        terminatedSince = terminatedSinceVar;
                                    }
                                }

                                // This flag only reaches the full employee list call below. The
                                // single-employee calls and the basic list do not take it.
                                var onlyAnnualisedSalary = false;
                                if (msg.RequestParams.ContainsKey("onlyAnnualisedSalary")) {
                                    bool.TryParse(msg.RequestParams["onlyAnnualisedSalary"], out onlyAnnualisedSalary);
                                }

                                // Passed to every employee call in this branch, single or list.
                                var applyUserDefinedStructure = false;
                                if (msg.RequestParams.ContainsKey("applyUserDefinedStructure")) {
                                    bool.TryParse(msg.RequestParams["applyUserDefinedStructure"], out applyUserDefinedStructure);
                                }

                                // Three outcomes. A numeric id that resolved to no code gives 404.
                                // A code, from either parameter, gives a single record. No code at
                                // all gives a paged list.
                                if (idEmployeeUsed && string.IsNullOrEmpty(empCode)) {
                                    msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                    // The message repeats the raw parameter value, so a value such
                                    // as "abc" appears verbatim in both the internal error and the
                                    // reply entry.
                                    msg.InternalError = MsgEmployeeNotFoundForIdEmployee + msg.RequestParams[ParamIdEmployee];
                                    responseDictionary.Add(ErrorNotFound, MsgEmployeeNotFoundForIdEmployee + msg.RequestParams[ParamIdEmployee]);
                                } else if (!string.IsNullOrEmpty(empCode)) {
                                    // The cast to object gives the two branches of the conditional
                                    // a common type. GetEmployee returns the full record, and
                                    // GetEmployees returns the basic record for the same code.
                                    var employee = msg.RequestType == Enums.ESignalRRequestType.GetEmployee.ToString()
                                        ? (object)employeeController.GetEmployee(empCode, applyUserDefinedStructure)
                                        : employeeController.GetEmployeeBasic(empCode, applyUserDefinedStructure);

                                    // A null from either controller call is answered with 400 and
                                    // a code-specific message. The message is not marked as not
                                    // found.
                                    if (employee != null) {
                                        msg.ResponseStatusCode = HttpStatusCode.OK;
                                        msg.Response = JsonConvert.SerializeObject(employee);
                                    } else {
                                        msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                                        msg.InternalError = "Employee details not found for employee " + empCode;
                                        responseDictionary.Add(ErrorBadRequest, "Employee details not found for code " + empCode);
                                    }
                                } else {
                                    // The request type chooses the shape here too. A GetEmployee
                                    // request with no code gets the full paged list, which also
                                    // honours onlyAnnualisedSalary. A GetEmployees request gets
                                    // the basic paged list.
                                    var employees = msg.RequestType == Enums.ESignalRRequestType.GetEmployee.ToString()
                                        ? (object)employeeController.GetEmployees(includeTerminated, terminatedSince, page, pageSize, onlyAnnualisedSalary, applyUserDefinedStructure)
                                        : employeeController.GetEmployeesBasic(includeTerminated, terminatedSince, page, pageSize, applyUserDefinedStructure);
                                    // The list path always answers OK, including when the page
                                    // holds no employees.
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(employees);
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && (
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployeesChangedSince.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployeeStatus.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployeeDetails.ToString()) ) {
                            // This group needs only the employee controller, so the context is
                            // created inline and disposed with it.
                            using (var employeeController = new EmployeeController(GetValbedorDBContext(dbListTable))) {

                                if (msg.RequestType == Enums.ESignalRRequestType.GetEmployeeStatus.ToString()) {
                                    string empCode = string.Empty;
                                    // The view is filled only when the employee is already in the
                                    // payroll employee table. The other outcomes serialize the
                                    // controller's status object or an error.
                                    var employeeCheckView = new EmployeeCheckView();

                                    // Only "id" is read here. ParamIdEmployee is not consulted for
                                    // status checks.
                                    if (msg.RequestParams.ContainsKey("id")) {
                                        empCode = msg.RequestParams["id"];
                                    }

                                    // When no "id" is given, no status or response is set in this
                                    // branch. The reply then carries whatever ResponseStatusCode
                                    // the message already had.
                                    if (empCode != string.Empty) {
                                        // The first check is for an existing payroll employee. It
                                        // answers OK with fixed text, and EmployeeExists is sent
                                        // as the string "True".
                                        if (employeeController.IsEmployeeExist(empCode)) {
                                            msg.ResponseStatusCode = HttpStatusCode.OK;
                                            employeeCheckView.Status = "Payroll";
                                            employeeCheckView.Message = "Employee Request exists in Payroll employee table";
                                            employeeCheckView.EmployeeExists = "True";
                                            msg.Response = JsonConvert.SerializeObject(employeeCheckView);
                                        } else {
                                            // The second check is for a pending employee request.
                                            // Only the exact status text "Payroll_pending" is
                                            // answered with OK and the controller's own status
                                            // object.
                                            var employeeStatus = employeeController.GetEmployeeStatus(empCode);
                                            if (employeeStatus != null) {
                                                if (employeeStatus.Status == "Payroll_pending") {
                                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                                    msg.Response = JsonConvert.SerializeObject(employeeStatus);
                                                } else {
                                                    msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                                    // Any other status is reported as 404. The entry
                                                    // combines the three status fields so the caller can
                                                    // see why the request was not accepted.
                                                    responseDictionary.Add("Error ", "EmployeeExists: " + employeeStatus.EmployeeExists + ", Message: " + employeeStatus.Message + ", Status: " + employeeStatus.Status);
                                                }
                                            } else {
                                                // With no status record at all, the reply is 404 and
                                                // the same text goes into both InternalError and the
                                                // reply entry.
                                                msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                                msg.InternalError = "Employee request not found for emp code: " + empCode;
                                                responseDictionary.Add(ErrorNotFound, "Employee request not found for emp code: " + empCode);
                                            }
                                        }
                                    }
                                } else {
                                    // GetEmployeesChangedSince and GetEmployeeDetails share all
                                    // parameter parsing below. They differ only in which
                                    // controller call runs at the end.
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 1000;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    DateTime? changedSince = null;
                                    if (msg.RequestParams.ContainsKey(ParamChangedSince)) {
                                        // A failed parse gives MinValue, which the next check maps
                                        // to null. ToLocalTime treats a value parsed without an
                                        // offset (Kind Unspecified) as UTC and shifts it to local
                                        // time. A value with an offset is already local after
                                        // parsing, so it is unchanged.
                                        DateTime.TryParse(msg.RequestParams[ParamChangedSince], out DateTime changedSinceVar);
                                        if (changedSinceVar != DateTime.MinValue) {
                                            changedSince = changedSinceVar.ToLocalTime();
                                        }
                                    }

                                    var includeTerminated = false;
                                    if (msg.RequestParams.ContainsKey("includeTerminated")) {
                                        bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);
                                    }

                                    // Unlike changedSince, this date is passed on as parsed, with
                                    // no conversion to local time.
                                    DateTime? terminatedSince = null;
                                    if (msg.RequestParams.ContainsKey("terminatedSince")) {
                                        DateTime.TryParse(msg.RequestParams["terminatedSince"], out DateTime terminatedSinceVar);
                                        if (terminatedSinceVar != DateTime.MinValue) {
                                            terminatedSince = terminatedSinceVar;
                                        }
                                    }

                                    var onlyAnnualisedSalary = false;
                                    if (msg.RequestParams.ContainsKey("onlyAnnualisedSalary")) {
                                        bool.TryParse(msg.RequestParams["onlyAnnualisedSalary"], out onlyAnnualisedSalary);
                                    }

                                    // isEss, like onlyAnnualisedSalary and terminatedSince, only
                                    // reaches the GetEmployeeDetails call. The basic changed-since
                                    // call takes none of them.
                                    var isEss = false;
                                    if (msg.RequestParams.ContainsKey("isEss")) {
                                        bool.TryParse(msg.RequestParams["isEss"], out isEss);
                                    }

                                    var applyUserDefinedStructure = false;
                                    if (msg.RequestParams.ContainsKey("applyUserDefinedStructure")) {
                                        bool.TryParse(msg.RequestParams["applyUserDefinedStructure"], out applyUserDefinedStructure);
                                    }

                                    // GetEmployeeDetails gets the full changed-since list with
                                    // every filter. GetEmployeesChangedSince gets the basic list
                                    // with changedSince, includeTerminated, paging and the
                                    // structure flag only.
                                    var employees = msg.RequestType == Enums.ESignalRRequestType.GetEmployeeDetails.ToString()
                                        ? (object)employeeController.GetEmployeesChangedSince(changedSince, includeTerminated, page, pageSize, terminatedSince, onlyAnnualisedSalary, isEss, applyUserDefinedStructure)
                                        : employeeController.GetEmployeesBasicChangedSince(changedSince, includeTerminated, page, pageSize, applyUserDefinedStructure);
                                    // This branch answers OK whatever the result contains.
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(employees);
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && (
                            msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePDF.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPayAdvice.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePayFrequency.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPayAdviceChangedSinceDate.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePdfByEmpCodeChangedSince.ToString())) {

                            // A single context is shared by both controllers created in the try
                            // below.
                            var valbedorContext = GetValbedorDBContext(dbListTable);
                            // Both controllers start as null outside the try, so the finally can
                            // dispose whichever were created. If the second constructor throws,
                            // the first controller is still disposed.
                            PayAdviceController payAdviceController = null;
                            EmployeeController employeeController = null;

                            try {
                                payAdviceController = new PayAdviceController(valbedorContext);
                                employeeController = new EmployeeController(valbedorContext);

                                // The request-type tests in this group are separate ifs, not an
                                // else-if chain. Since msg.RequestType holds one value, at most
                                // one block runs, or two for the PDF pair, which share a block.
                                if (msg.RequestType == Enums.ESignalRRequestType.GetPayAdviceChangedSinceDate.ToString()) {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    // The default page size for pay advice summaries is 10. Values
                                    // up to 100 are accepted. An unparsable value becomes 0.
                                    var pageSize = 10;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    // When ParamEmpCode is absent, the empty string is passed to
                                    // the summary call unchanged.
                                    var empCode = "";
                                    if (msg.RequestParams.ContainsKey(ParamEmpCode)) {
                                        empCode = msg.RequestParams[ParamEmpCode];
                                    }

                                    // For example, pageSize 150 is refused with 400, while 100
                                    // passes. The refusal text is written to Response and the
                                    // dictionary, and the dictionary is what is finally sent.
                                    if (pageSize > 100) {
                                        msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                                        msg.Response = "PayAdvicePDF supports a page size up to 10 at a time";
                                        responseDictionary.Add(ErrorBadRequest, msg.Response);
                                    } else if (msg.RequestParams.ContainsKey("periodEndFromDate")) {
                                        // A failed parse leaves MinValue, which is passed to the
                                        // summary call as the from-date without any further check.
                                        DateTime.TryParse(msg.RequestParams["periodEndFromDate"], out DateTime periodEndFromDate);

                                        DateTime periodEndToDate;
                                        if (msg.RequestParams.ContainsKey("periodEndToDate")) {
                                            DateTime.TryParse(msg.RequestParams["periodEndToDate"], out periodEndToDate);
                                        } else {
                                            // With no to-date, the range collapses to the single
                                            // period-end date given as the from-date.
                                            periodEndToDate = periodEndFromDate;
                                        }

                                        var getPayAvice = payAdviceController.GetPayAdviceSummary(periodEndFromDate, periodEndToDate, empCode, page, pageSize);
                                        msg.Response = JsonConvert.SerializeObject(getPayAvice);
                                    }
                                    // OK is set after both inner branches unless the size was
                                    // refused. When periodEndFromDate is missing, no summary is produced.
                                    if (pageSize <= 100) {
                                        msg.ResponseStatusCode = HttpStatusCode.OK;
                                    }
                                }

                                if (msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePayFrequency.ToString()) {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 10;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    // An absent or unparsable changedSince reaches the summary
                                    // call as default(DateTime), which is DateTime.MinValue.
                                    DateTime changedSince = default(DateTime);
                                    if (msg.RequestParams.ContainsKey(ParamChangedSince)) {
                                        DateTime.TryParse(msg.RequestParams[ParamChangedSince], out changedSince);
                                    }
                                    // payFrequency is required. It is read without the ContainsKey
                                    // guard used for the other parameters, so any exception from
                                    // this lookup ends in the dispatch catch as a 500.
                                    var payFrequency = msg.RequestParams["payFrequency"];

                                    if (pageSize > 100) {
                                        msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                                        msg.Response = "PayAdvicePDF supports a page size up to 10 at a time";
                                        responseDictionary.Add(ErrorBadRequest, msg.Response);
                                    } else {
                                        // This summary runs and sets OK only when the size check
                                        // above did not match.
                                        var getPayAvice = payAdviceController.GetPayAdviceSummary(changedSince, payFrequency, page, pageSize);
                                        msg.Response = JsonConvert.SerializeObject(getPayAvice);
                                        msg.ResponseStatusCode = HttpStatusCode.OK;
                                    }
                                }

                                // GetPayAdvice first confirms the employee exists. An absent
                                // ParamEmpCode means the empty string is checked, and the result
                                // of that check decides between OK and 404.
                                if (msg.RequestType == Enums.ESignalRRequestType.GetPayAdvice.ToString()) {
                                    var empCode = "";
                                    if (msg.RequestParams.ContainsKey(ParamEmpCode)) {
                                        empCode = msg.RequestParams[ParamEmpCode];
                                    }

                                    // The existence check comes first, so an unknown code always
                                    // gets 404, whatever dates were sent.
                                    if (employeeController.IsEmployeeExist(empCode)) {
                                        if (msg.RequestParams.ContainsKey("periodEndFromDate")) {
                                            DateTime.TryParse(msg.RequestParams["periodEndFromDate"], out DateTime periodEndFromDate);

                                            DateTime periodEndToDate;
                                            if (msg.RequestParams.ContainsKey("periodEndToDate")) {
                                                DateTime.TryParse(msg.RequestParams["periodEndToDate"], out periodEndToDate);
                                            } else {
                                                periodEndToDate = periodEndFromDate;
                                            }
                                            // This uses the same date rules as the
                                            // changed-since-date summary: a failed parse gives
                                            // MinValue, and a missing to-date repeats the
                                            // from-date.
                                            var getPayAvice = payAdviceController.GetPayAdviceSummaryChangedSince(periodEndFromDate, periodEndToDate, empCode);
                                            msg.Response = JsonConvert.SerializeObject(getPayAvice);
                                        }
                                        msg.ResponseStatusCode = HttpStatusCode.OK;
                                    } else {
                                        msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                        // The reply entry names the code that was looked up, which
                                        // is empty when ParamEmpCode was not sent.
                                        responseDictionary.Add(ErrorNotFound, "Employee code not found:  " + empCode);
                                    }
                                }

                                // Both PDF request types share one block. Which lookup runs
                                // depends on the parameters supplied, not on which of the two
                                // request types was sent.
                                if (msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePDF.ToString() ||
                                    msg.RequestType == Enums.ESignalRRequestType.GetPayAdvicePdfByEmpCodeChangedSince.ToString()) {
                                    var empCode = msg.RequestParams.ContainsKey(ParamEmpCode)
                                                    ? msg.RequestParams[ParamEmpCode].ToString()
                                                    : string.Empty;

                                    // The epoch serves as the "no date" marker. An absent
                                    // periodEndDate keeps it, and an unparsable one becomes
                                    // MinValue. Both fail the "later than epoch" test below and
                                    // are treated alike.
                                    var payPeriodEndDate = DateTime.Parse("1970-01-01");
                                    if (msg.RequestParams.ContainsKey("periodEndDate")) {
                                        DateTime.TryParse(msg.RequestParams["periodEndDate"], out payPeriodEndDate);
                                    }

                                    // Presence decides null versus a value. A present but
                                    // unparsable adviceNumber becomes 0, not null, and 0 is passed
                                    // to the PDF lookup.
                                    int? pdfPayslipAdviceNumber = null;
                                    if (msg.RequestParams.ContainsKey("adviceNumber")) {
                                        var adviceNumber = 0;
                                        int.TryParse(msg.RequestParams["adviceNumber"], out adviceNumber);
                                        pdfPayslipAdviceNumber = adviceNumber;
                                    }

                                    // This follows the same rule as adviceNumber: a present but
                                    // unparsable payAdvicePDFId is sent as 0, and it is null only
                                    // when absent.
                                    int? payAdvicePDFId = null;
                                    if (msg.RequestParams.ContainsKey("payAdvicePDFId")) {
                                        var PDFId = 0;
                                        int.TryParse(msg.RequestParams["payAdvicePDFId"], out PDFId);
                                        payAdvicePDFId = PDFId;
                                    }

                                    // A present but unparsable changedSince is still wrapped as a
                                    // non-null MinValue. The later-than-epoch test below is what
                                    // screens it out.
                                    DateTime? payslipDate = null;
                                    if (msg.RequestParams.ContainsKey(ParamChangedSince)) {
                                        var date1 = DateTime.Parse("1970-01-01");
                                        DateTime.TryParse(msg.RequestParams[ParamChangedSince], out date1);
                                        payslipDate = date1;
                                    }

                                    // adviceDate follows the same rule and is passed to the
                                    // single-PDF lookup as given, with no range check.
                                    DateTime? pdfAdviceDate = null;
                                    if (msg.RequestParams.ContainsKey("adviceDate")) {
                                        var date1 = DateTime.Parse("1970-01-01");
                                        DateTime.TryParse(msg.RequestParams["adviceDate"], out date1);
                                        pdfAdviceDate = date1;
                                    }

                                    // An employee code plus a valid period end selects the
                                    // single-PDF lookup. A code without a period end, but with a
                                    // changedSince after the epoch, selects the changed-since
                                    // lookup. Any other combination sets no status or body here.
                                    if (empCode != string.Empty && payPeriodEndDate > DateTime.Parse("1970-01-01")) {
                                        var getAdvicePdf = payAdviceController.GetPayAdvicePDFSingle(empCode, payPeriodEndDate, pdfPayslipAdviceNumber, pdfAdviceDate, payAdvicePDFId, true);
                                        // The result is serialized even when null. On the 400 path
                                        // the body is then replaced by the response dictionary,
                                        // which stays empty here, so the caller receives an empty
                                        // JSON object.
                                        msg.Response = JsonConvert.SerializeObject(getAdvicePdf);
                                        if (getAdvicePdf != null) {
                                            msg.ResponseStatusCode = HttpStatusCode.OK;
                                        } else {
                                            msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                                            msg.InternalError = "Payslip PDF not found for employee " + empCode;
                                        }
                                    }
                                    else if (empCode != string.Empty) {
                                        // For example, a code with no periodEndDate and a valid
                                        // changedSince reaches this call. A changedSince at or
                                        // before the epoch does nothing.
                                        if (payslipDate != null && payslipDate > DateTime.Parse("1970-01-01")) {
                                            var getAdviceByChangedSince = payAdviceController.GetPayAdvicePDFEmpChangedSince(empCode, payslipDate, true);
                                            msg.Response = JsonConvert.SerializeObject(getAdviceByChangedSince);
                                            if (getAdviceByChangedSince != null) {
                                                msg.ResponseStatusCode = HttpStatusCode.OK;
                                            } else {
                                                msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                                msg.InternalError = "Payslip PDF not found for employee " + empCode;
                                            }
                                        }
                                    }
                                }

                            } finally {
                                // The finally runs on success and on exceptions. The exception
                                // then continues to the dispatch catch with both controllers
                                // already disposed.
                                employeeController?.Dispose(); 
                                payAdviceController?.Dispose();
                                employeeController = null;
                                payAdviceController = null;
                            }

                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeLeaveBalancesChangedSinceForAllEmployees.ToString()) {
                            // This helper receives msg and sets its reply itself. It cannot add to
                            // the local response dictionary, so a non-OK status from it is sent
                            // with an empty JSON object as its body.
                            GetEmployeeLeaveBalancesChangedSinceForAllEmployees(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && 
                            (msg.RequestType == Enums.ESignalRRequestType.GetPaymentSummaryPDFSingle.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPaymentSummaryPDFList.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetPaymentSummaryData.ToString())) {
                            // All three payment summary request types go to one helper, which
                            // works on msg directly, as in the branch above.
                            PaymentSummaryServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.ExportStagedTables.ToString()) {
                            // The export runs to completion before OK is set, so an exception in
                            // it skips the OK and is reported as 500 by the dispatch catch.
                            GetChangeEmployeeToStagedTables(dbListTable);
                            msg.ResponseStatusCode = HttpStatusCode.OK;
                            msg.Response = "";
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeTransactionSummary.ToString()) {
                            // The helper's returned dictionary replaces the local one. Its entries
                            // become the reply body if the helper left a non-OK status on msg.
                            responseDictionary = GetEmployeeTransactionSummary(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.ExportDataToTransImportTablesAsync.ToString()) {
                            // This request type is acknowledged with OK and an empty body, and no
                            // work is done.
                            msg.ResponseStatusCode = HttpStatusCode.OK;
                            msg.Response = "";
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeTermSummaryChangedSinceDateAsync.ToString()) {
                            // This request type is acknowledged with OK and an empty body, and no
                            // work is done.
                            msg.ResponseStatusCode = HttpStatusCode.OK;
                            msg.Response = "";
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetLeaveApplicationByRefNumAsync.ToString()) {
                            responseDictionary = GetLeaveApplicationByRefNum(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetUpdatedSinceDateEmployeeRosters.ToString()) {
                            // This request type is acknowledged with OK and an empty body, and no
                            // work is done.
                            msg.ResponseStatusCode = HttpStatusCode.OK;
                            msg.Response = "";
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeLeaveBalances.ToString()) {
                            responseDictionary = GetEmployeeLeaveBalancesServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeLeaveBalancesChangedSince.ToString()) {
                            responseDictionary = GetEmployeeLeaveBalancesChangedSince(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeesLeaveBalances.ToString()) {
                            responseDictionary = GetEmployeesLeaveBalances(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeLeaveForecasts.ToString()) {
                            responseDictionary = GetEmployeeLeaveForecastsServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetLeaveForecastsList.ToString()) {
                            responseDictionary = GetEmployeeLeaveForecastsListServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeUnpaidLeaveBalances.ToString()) {
                            responseDictionary = GetEmployeeUnpaidLeaveBalancesServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetMifDataToTransImportTable.ToString()) {
                            // This call takes no msg, and no status is set here. The reply carries
                            // whatever status the message already had, with an empty body if none
                            // was set.
                            GetMifDataToTransImportTable(dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetWorkDaysForClassAtCO.ToString()) {
                            responseDictionary = GetEmployeeWorkDaysServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetLiveLeaveReasons.ToString()) {
                            responseDictionary = GetLiveLeaveReasonsServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetCompanyDefaultSuper.ToString()) {
                            responseDictionary = GetCompanyDefaultSuperServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetAddDeds.ToString()) {
                            // Branches from here to the audit branch each build their own context
                            // and dispose the controller through using.
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            var page = 1;
                            if (msg.RequestParams.ContainsKey("page")) {
                                int.TryParse(msg.RequestParams["page"], out page);
                            }

                            var pageSize = 1000;
                            if (msg.RequestParams.ContainsKey("pageSize")) {
                                int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                            }

                            // There is no local catch here, so a failure in GetAddDeds goes to the
                            // dispatch catch and is answered with a generic 500.
                            using (var addDedsController = new AddDedsController(valbedorDBContext)) {
                                PagedObject<AddDeductView> addDeds = addDedsController.GetAddDeds(page, pageSize);
                                msg.ResponseStatusCode = HttpStatusCode.OK;
                                msg.Response = JsonConvert.SerializeObject(addDeds);
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetSuperFund.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var superFundController = new SuperFundController(valbedorDBContext)) {

                                var page = 1;
                                if (msg.RequestParams.ContainsKey("page")) {
                                    int.TryParse(msg.RequestParams["page"], out page);
                                }

                                var pageSize = 1000;
                                if (msg.RequestParams.ContainsKey("pageSize")) {
                                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                }

                                // With superFundCode present, the filtered page is returned.
                                // Without it, all funds are paged with the same page and pageSize.
                                if (msg.RequestParams.ContainsKey("superFundCode")) {
                                    var superFundCode = msg.RequestParams["superFundCode"];
                                    PagedObject<SuperFundView> superFund = superFundController.GetSuperFund(superFundCode, page, pageSize);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(superFund);
                                } else {
                                    PagedObject<SuperFundView> superFunds = superFundController.GetSuperFunds(page, pageSize);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(superFunds);
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetPayClass.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var payClassesController = new PayClassesController(valbedorDBContext)) {
                                // A single pay class is returned by code with OK, even when the
                                // lookup yields null, which serializes as "null". Paging
                                // parameters are only read when no code is given.
                                if (msg.RequestParams.ContainsKey("payClassCode")) {
                                    var payClassCode = msg.RequestParams["payClassCode"];
                                    PayClassView payClass = payClassesController.GetPayClassByCode(payClassCode);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(payClass);
                                } else {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 1000;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }
                                    PagedObject<PayClassView> payClasses = payClassesController.GetPayClasses(page, pageSize);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(payClasses);
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetLeaveClasses.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var leaveClassesController = new LeaveClassController(valbedorDBContext)) {
                                var page = 1;
                                if (msg.RequestParams.ContainsKey("page")) {
                                    int.TryParse(msg.RequestParams["page"], out page);
                                }

                                var pageSize = 1000;
                                if (msg.RequestParams.ContainsKey("pageSize")) {
                                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                }

                                // leaveType stays null when absent. coId stays 0 when absent and
                                // also becomes 0 when it cannot be parsed.
                                string leaveType = null;
                                if (msg.RequestParams.ContainsKey("leaveType")) {
                                    leaveType = msg.RequestParams["leaveType"];
                                }

                                int coId = 0;
                                if (msg.RequestParams.ContainsKey("coId")) {
                                    int.TryParse(msg.RequestParams["coId"], out coId);
                                }

                                PagedObject<LeaveClassView> leaveClassViews = leaveClassesController.GetLeaveClasses(page, pageSize, coId, leaveType);
                                msg.ResponseStatusCode = HttpStatusCode.OK;
                                msg.Response = JsonConvert.SerializeObject(leaveClassViews);
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetPayRateHistory.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var payRateHistoryController = new PayRateHistoryController(valbedorDBContext)) {
                                // This local catch turns a failure into 500 with the exception
                                // text and does not log it. The dispatch catch, which logs, is not
                                // reached for errors inside this try.
                                try {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 10;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    // This uses the same 100-row ceiling as pay advice summaries,
                                    // with the same default of 10.
                                    if (pageSize > 100) {
                                        msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                                        msg.Response = JsonConvert.SerializeObject(new Dictionary<string, string> { { ErrorBadRequest, "PayRateHistory supports a page size up to 100 at a time" } });
                                    } else {
                                        string employeeCode = string.Empty;
                                        // "employeeCode" takes priority over ParamEmpCode. With
                                        // neither parameter, the empty string is passed on.
                                        if (msg.RequestParams.ContainsKey("employeeCode")) {
                                            employeeCode = msg.RequestParams["employeeCode"];
                                        } else if (msg.RequestParams.ContainsKey(ParamEmpCode)) {
                                            employeeCode = msg.RequestParams[ParamEmpCode];
                                        }

                                        DateTime? effectiveFrom = null;
                                        DateTime effectiveFromDate;
                                        // These two dates are parsed with the invariant culture,
                                        // while the other dates in this method use the current
                                        // culture. A failed parse leaves the filter null rather
                                        // than MinValue.
                                        if (msg.RequestParams.ContainsKey("effectiveFrom") &&
                                            DateTime.TryParse(msg.RequestParams["effectiveFrom"], CultureInfo.InvariantCulture, DateTimeStyles.None, out effectiveFromDate)) {
                                            effectiveFrom = effectiveFromDate;
                                        }

                                        DateTime? effectiveTo = null;
                                        DateTime effectiveToDate;
                                        if (msg.RequestParams.ContainsKey("effectiveTo") &&
                                            DateTime.TryParse(msg.RequestParams["effectiveTo"], CultureInfo.InvariantCulture, DateTimeStyles.None, out effectiveToDate)) {
                                            effectiveTo = effectiveToDate;
                                        }

                                        var payRateHistory = payRateHistoryController.GetPayRateHistory(page, pageSize, employeeCode, effectiveFrom, effectiveTo);
                                        msg.ResponseStatusCode = HttpStatusCode.OK;
                                        msg.Response = JsonConvert.SerializeObject(payRateHistory);
                                    }
                                } catch (Exception ex) {
                                    msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                                    msg.Response = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Error: InternalServerError", "Unhandled error retrieving Pay Rate History: " + ex.Message } });
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetTaxScales.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var taxScalesController = new TaxScaleController(valbedorDBContext)) {
                                var page = 1;
                                if (msg.RequestParams.ContainsKey("page")) {
                                    int.TryParse(msg.RequestParams["page"], out page);
                                }

                                var pageSize = 1000;
                                if (msg.RequestParams.ContainsKey("pageSize")) {
                                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                }

                                // financialYear stays null both when absent and when unparsable,
                                // so a bad value means no year filter.
                                int? financialYear = null;
                                if (msg.RequestParams.ContainsKey("financialYear") &&
                                    int.TryParse(msg.RequestParams["financialYear"], out int fyParsed)) {
                                    financialYear = fyParsed;
                                }

                                PagedObject<TaxScaleView> taxScales = taxScalesController.GetTaxScales(page, pageSize, financialYear);
                                msg.ResponseStatusCode = HttpStatusCode.OK;
                                msg.Response = JsonConvert.SerializeObject(taxScales);
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetRdoTypes.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var employeeRdoController = new EmployeeRdoController(valbedorDBContext)) {
                                // As with pay rate history, errors here are turned into a 500 with
                                // the exception text and are not logged.
                                try {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 1000;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    PagedObject<RdoView> rdoTypes = employeeRdoController.GetRDOTypes(page, pageSize);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(rdoTypes);
                                } catch (Exception ex) {
                                    msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                                    msg.Response = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Error: InternalServerError", "Unhandled error retrieving RDO types: " + ex.Message } });
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeRdoBalances.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var employeeRdoController = new EmployeeRdoController(valbedorDBContext)) {
                                try {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 1000;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    // Passing null as the code asks for balances with no employee
                                    // filter applied by this method. The by-code branch below
                                    // passes a string instead.
                                    PagedObject<EmployeeRdoBalanceView> employeeRdoBalances = employeeRdoController.GetEmployeeRDOBalances(page, pageSize, null);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(employeeRdoBalances);
                                } catch (Exception ex) {
                                    msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                                    msg.Response = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Error: InternalServerError", "Unhandled error retrieving Employee RDO balances: " + ex.Message } });
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeRdoBalanceByCode.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var employeeRdoController = new EmployeeRdoController(valbedorDBContext)) {
                                try {
                                    var page = 1;
                                    if (msg.RequestParams.ContainsKey("page")) {
                                        int.TryParse(msg.RequestParams["page"], out page);
                                    }

                                    var pageSize = 1000;
                                    if (msg.RequestParams.ContainsKey("pageSize")) {
                                        int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                                    }

                                    // When "employeeCode" is absent, the empty string, not null,
                                    // is passed to the same controller call used for all balances.
                                    var employeeCode = string.Empty;
                                    if (msg.RequestParams.ContainsKey("employeeCode")) {
                                        employeeCode = msg.RequestParams["employeeCode"];
                                    }

                                    PagedObject<EmployeeRdoBalanceView> employeeRdoBalances = employeeRdoController.GetEmployeeRDOBalances(page, pageSize, employeeCode);
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(employeeRdoBalances);
                                } catch (Exception ex) {
                                    msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                                    msg.Response = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Error: InternalServerError", "Unhandled error retrieving Employee RDO balance by code: " + ex.Message } });
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetPayrollDatabaseCountry.ToString()) {
                            // Like the other dictionary-returning helpers, its result replaces the
                            // local dictionary and is sent only when the status is not OK.
                            responseDictionary = GetPayrollDatabaseCountryServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetNZStudentLoans.ToString()) {
                            responseDictionary = GetNzStudentLoanServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeeCodeChanges.ToString()) {
                            responseDictionary = GetEmployeeCodeChanges(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetEmployeesDeletedSince.ToString()) {
                            responseDictionary = GetEmployeesDeletedSince(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.RefreshEmploymentDetailAnnSalarySources.ToString()) {
                            // As with the Mif import, no status is set here, so the reply keeps
                            // whatever status the message already had.
                            GetAnnualisedSalImportSourceIntoTable(dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.Valbedor && msg.RequestType == Enums.ESignalRRequestType.GetLastChangesAudited.ToString()) {
                            var valbedorDBContext = GetValbedorDBContext(dbListTable);

                            using (var auditLogsController = new AuditLogsController(valbedorDBContext)) {
                                // When "employeeId" is absent, the lookup runs with the empty
                                // string, and a null result gives 404 naming that empty id.
                                var employeeId = string.Empty;
                                if (msg.RequestParams.ContainsKey("employeeId")) {
                                    employeeId = msg.RequestParams["employeeId"];
                                }

                                var auditLogLastChangesView = auditLogsController.GetLastChanges(employeeId);

                                if (auditLogLastChangesView != null) {
                                    msg.ResponseStatusCode = HttpStatusCode.OK;
                                    msg.Response = JsonConvert.SerializeObject(auditLogLastChangesView);
                                } else {
                                    msg.ResponseStatusCode = HttpStatusCode.NotFound;
                                    responseDictionary.Add(ErrorNotFound, "Employee not found or no audit records exist for employee " + employeeId);
                                }
                            }
                        } else if (dbListTable.DbType == DbTypeEnum.FenteVik && msg.RequestType == Enums.ESignalRRequestType.PostChangedEmployees.ToString()) {
                            // The FenteVik post call takes no msg and sets no status, so the reply
                            // keeps the message's existing status and body.
                            WePostChangedEmployeeServices(dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.FenteVik && msg.RequestType == Enums.ESignalRRequestType.GetEmployeesMasterView.ToString()) { 
                            WeGetEmployeeServices(msg, dbListTable);
                        } else if (dbListTable.DbType == DbTypeEnum.FenteVik && (msg.RequestType == Enums.ESignalRRequestType.GetEmployeesDetailedView.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployeesShortView.ToString())) { 
                            // This helper receives the local dictionary, so entries it adds are
                            // sent if it leaves a non-OK status.
                            WeGetEmployeeBasicOrDetailServices(msg, dbListTable, responseDictionary);
                        } else if (dbListTable.DbType == DbTypeEnum.FenteVik && (msg.RequestType == Enums.ESignalRRequestType.GetEmployeesDetailedViewChangedSince.ToString() ||
                            msg.RequestType == Enums.ESignalRRequestType.GetEmployeesShortViewChangedSince.ToString())) { 
                            WeGetEmployeeBasicOrDetailChangedSinceServices(msg, dbListTable, responseDictionary);
                        } else {
                            // This is reached for any request type not listed above for its
                            // database type, and for any other database type.
                            LogMessageToDBAndConfig(dbListTable, MessageEnum.Error,
                                "RequestType " + msg.RequestType + " for DB type " + dbListTable.DbType.ToString() + " not supported by client service", true);
                            // The unsupported-type reply is a fixed 400 entry. The request type
                            // and DB type appear only in the log written just above.
                            msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                            responseDictionary.Add(ErrorBadRequest,
                                "Request type not supported for this DB type. Check MCS Version");
                        }
                    } catch (Exception ex2) {
                        // Any exception from a handler without its own catch ends here. The full
                        // inner-exception text is logged and kept in InternalError, while the
                        // reply entry shown to the caller is generic.
                        LogMessageToDBAndConfig(dbListTable, MessageEnum.Error,
                            "OnRecieveSignalRMessage Error: " + GetInnerExceptionMessages(ex2), true);
                        msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                        msg.InternalError = "Error: Unhandled error OnRecieveSignalRMessage: " + GetInnerExceptionMessages(ex2);
                        responseDictionary.Add("Error: InternalServerError", "Error: Unhandled Internal Server Error");
                    }
                } else {
                    // Reached when no configured database matched the token. The log names no
                    // database because none was selected.
                    _config.LogMessage(ApplicationSource, MessageEnum.Error,
                        "Database Token couldn't be matched by service");

                    msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                    msg.InternalError = "Error: ApiKey couldn't be matched by service";
                    responseDictionary.Add("Error: InternalServerError",
                        "Error: ApiKey couldn't be matched by service");
                }

                // Stamped after all handling and before sending, so the date reflects when the
                // reply was built, not when the request arrived.
                msg.ResponseDate = DateTime.UtcNow;
                // Any non-OK reply carries the serialized dictionary, replacing whatever body a
                // handler set. For example, a 400 with one error entry sends a one-pair JSON
                // object, and a non-OK handler that added no entry sends an empty one.
                if (msg.ResponseStatusCode != HttpStatusCode.OK) {
                    msg.Response = JsonConvert.SerializeObject(responseDictionary);
                }
                // A handler that answers OK without a body (a pay advice request with no
                // periodEndFromDate) replies with an empty one.
                msg.Response = msg.Response ?? "";
                // With extra logging off, a response longer than 20 characters is logged as its
                // first 20 characters plus "...". A 50-character body logs 23 characters.
                var maxLoggingLength = 20;
                string responseLogging;
                // The flag is read from the first entry of the whole configured list, not from the
                // database matched for this message. When it is set, bodies are logged up to 3000
                // characters.
                if (_config.DbListArray[0].ExtraLogging) {
                    if (msg.Response.Length > 3000) {
                        responseLogging = msg.Response.Substring(0, 3000) + "...";
                    } else {
                        responseLogging = msg.Response;
                    }
                }else if (msg.Response.Length > maxLoggingLength) {
                    responseLogging = msg.Response.Substring(0, maxLoggingLength) + "...";
                } else {
                    responseLogging = msg.Response;
                }
                // This check runs after truncation and overrides it, so an empty or blank body is
                // logged as the placeholder text.
                if (string.IsNullOrWhiteSpace(msg.Response)) {
                    responseLogging = "No Response available";
                }
                // The send has its own try, and the log write inside has a nested try. A failure
                // to log after a good send is reported separately and does not trigger the resend
                // path.
                try {
                    receivedOn.EndSendMessage(msg);
                    try {
                        _config.LogMessage("SignalRConnect", MessageEnum.Information,
                            "SentSignalRMessage=<" + msg.MessageId + ">, ConnectionId=" + msg.ConnectionId +
                            ", RepliedOnConnectionId=" + receivedOn?.sigc?.hubConnection?.ConnectionId + ", RequestType=" + msg.RequestType +
                            ", NumberOfParams=" + msg.RequestParams.Count + ", Params=" + (Params != string.Empty ? Params : "None") +
                            ", RecipientName=" + msg.RecipientName + ", MessageId=" + msg.MessageId +
                            ", SenderName=" + msg.SenderName +
                            ", ResponseDate=" + msg.ResponseDate + ", Sent=" + DateTime.UtcNow.ToLongTimeString() + ", InternalError=" + msg.InternalError+
                            ", Response=" + responseLogging);
                    } catch (Exception ex) {
                        _config.LogMessage(ApplicationSource, MessageEnum.Error,
                            "Unable to write log due to error: " + ex.Message);
                    }
                } catch (Exception ex) {
                    // Adds a separator only when an error is already recorded, so the send failure
                    // is appended after any handler error.
                    if (!string.IsNullOrWhiteSpace(msg.InternalError)) {
                        msg.InternalError += "; ";
                    }
                    msg.InternalError += ". Error sending response:" + ex.Message;
                    // The body is swapped for a fixed notice and sent once more. If this second
                    // send also throws, the exception goes to the outermost catch, which logs it
                    // and sends nothing further.
                    msg.Response = "There was an error sending the orignial response - it has been removed to allow this message to be sent.";
                    receivedOn.EndSendMessage(msg);
                    try {
                        // The failure log repeats the original request details and the truncated
                        // body, so the content that could not be sent is still recorded.
                        _config.LogMessage("SignalRConnect", MessageEnum.Information,
                            "Unable to send SignalRMessage=<" + msg.MessageId + ">, Reason> " + ex.Message + "<" +
                            ", RequestType=" + msg.RequestType +
                            ", NumberOfParams=" + msg.RequestParams.Count + ", Params=" + (Params != string.Empty ? Params : "None") +
                            ", RecipientName=" + msg.RecipientName + ", MessageId=" + msg.MessageId +
                            ", SenderName=" + msg.SenderName +
                            ", ResponseDate=" + msg.ResponseDate + ", Sent=" + DateTime.UtcNow.ToLongTimeString() + 
                            ", InternalError=" + msg.InternalError + ", Response=" + responseLogging +
                            ", Reason= " + ex.Message);
                    } catch (Exception ex3) {
                        _config.LogMessage(ApplicationSource, MessageEnum.Error,
                            "Unable to write error message to log due to error: " + ex3.Message);
                    }
                }
            } catch (Exception ex) {
                // This is the last resort. The failure is logged at Information level, and the
                // message is not sent again.
                _config.LogMessage(ApplicationSource, MessageEnum.Information,
                        "Unhandled exception on signalR: " + ex.Message);
            }
        }
        #endregion
    }
}
