/*
 * Reads employee, leave, deleted-employee and transaction-summary data through raw SQL queries on
 * an NHibernate session, maps the rows to view types, rounds leave hours and days to 4 decimal
 * places, and can attach structured user-defined fields parsed from a packed string. Most employee
 * listings follow one path: a GetEmpViewParam built from the session supplies the paging values,
 * the filters and the UDF metadata; a resource SQL template gets its @Top and @UDF text replaced;
 * named parameters are bound; then the rows are rounded, enriched and wrapped in a PagedObject
 * together with a separately counted total. The leave-balance methods combine leave view rows with
 * unprocessed-hours rows from stored procedures and pass them either to LeaveAppProcessor or to
 * the private builders further down. Some methods page in memory after loading every row, while
 * others page in SQL. The only state is the session pair set by the constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Web;
using DorriRex.Controllers;
using DorriRex.Entities;
using DorriRex.Utils;
using NHibernate;
using SbrConnectUtilsLib;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.ViewModels;
using NHibernate.Dialect;
using Newtonsoft.Json;
using System.Security.Cryptography;
using WebUtils.Utils;

namespace DorriRex.Managers
{
    /// <summary>
    /// Each public method runs its own queries on the session, so calls can be made in any order;
    /// methods that build on others (forecasts, balances) reuse the same session.
    /// </summary>
    public class EmployeeManager
    {
        // Using named parameter for stored procedure   
        private const string ParamEmpCode = @"pEmpCode";
        /// <summary>
        /// The session every query in this class runs on; all reads go through it.
        /// </summary>
        private readonly ISession _session;
        /// <summary>
        /// Second session handed in by the two-argument constructor; the single-session constructor
        /// leaves it null.
        /// </summary>
        private readonly ISession _commonSession;

        /// <summary>
        /// Stores both sessions as given, with no null checks.
        /// </summary>
        public EmployeeManager(ISession session, ISession commonSession)
        {
            _session = session;
            _commonSession = commonSession;
        }

        /// <summary>
        /// Builds the manager with only the main session; the second session stays null.
        /// </summary>
        public EmployeeManager(ISession session)
        {
            _session = session;
            _commonSession = null;
        }

        #region GET Employee View

        /// <summary>
        /// This method returns the employee data defined in the view: iMediator_ClientImport_Employee
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public EmployeeView GetEmployee(string empCode, ValbedorDbContext valbedorDbContext = null,
            bool applyUserDefinedStructure = false)
        {
            // The parameter object supplies the Top text, the UDF column list, the bound filter
            // values and UdfMetadataList, which is used after the query to build structured
            // fields.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", empCode);

            // @Top and @UDF are replaced as plain text before CreateSQLQuery, because they are SQL
            // fragments and not bindable values; every other input is bound by name below.
            var template = ResourceHelper.SpAPIEmployeeView;
            template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

            // pOnlyAnnualisedSalary is fixed at 0 for a single-employee lookup, so that filter
            // never narrows this query.
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeView))
                .SetParameter(ParamEmpCode, param.EmpCode)
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", 0)
                .List<EmployeeView>();

            // Round leave hours and days to 4 decimal places
            RoundingUpdate(result.Select(x => x.EmployeeLeaves).FirstOrDefault());

            // With no rows, the rounding call above got null from FirstOrDefault and returned
            // early, and the method returns null. With several rows, only the first is used, and
            // only its leaves were rounded.
            var employee = result.Any() ? result[0] : null;
            // UDF population runs only on a found employee; when the flag is false it just records
            // that on the view.
            if (employee != null)
                PopulateUserDefinedFields(employee, param.UdfMetadataList, applyUserDefinedStructure);
            return employee;
        }

        /// <summary>
        /// This method returns the basic employee data defined in the view: iMediator_ClientImport_Employee_Basic
        /// </summary>
        /// <param name="empCode"></param>
        /// <returns></returns>
        public EmployeeBasicView GetEmployeeBasic(string empCode, bool applyUserDefinedStructure = false)
        {
            // Uses the same template and parameters as GetEmployee but maps to EmployeeBasicView,
            // which has no leave collection to round.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", empCode);

            var template = ResourceHelper.SpAPIEmployeeView;
            template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

            // Bound values match GetEmployee exactly, so the two lookups pick the same employee
            // row for the same code.
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeBasicView))
                .SetParameter(ParamEmpCode, param.EmpCode)
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", 0)
                .List<EmployeeBasicView>();

            // Empty result yields null, and only the first row is returned.
            var employee = result.Any() ? result[0] : null;
            if (employee != null)
                PopulateUserDefinedFields(employee, param.UdfMetadataList, applyUserDefinedStructure);
            return employee;
        }

        /// <summary>
        /// This method returns employees defined in the view: iMediator_ClientImport_Employee
        /// </summary>
        /// <param name="includeTerminated"></param>
        /// <param name="terminatedSince"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="onlyAnnualisedSalary"></param>
        /// <returns></returns>
        public PagedObject<EmployeeView> GetEmployees(bool? includeTerminated = null, DateTime? terminatedSince = null, int page = 1, int pageSize = 1000, bool? onlyAnnualisedSalary = false,
            ValbedorDbContext valbedorDbContext = null, bool applyUserDefinedStructure = false)
        {
            // Convert.ToInt32 on a nullable bool gives 1 for true and 0 for false or null, so
            // includeTerminated = null behaves like false; the same holds for
            // onlyAnnualisedSalary. An empty code asks for every employee.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", "", Convert.ToInt32(includeTerminated),
                terminatedSince, page, pageSize, null, Convert.ToInt32(onlyAnnualisedSalary));

            // The total is counted by a separate query before the page is fetched, because the
            // page query returns at most pageSize rows and the paging info needs the full count.
            var total = param.GetTotalRecEmpView();

            var template = ResourceHelper.SpAPIEmployeeView;
            template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

            // An empty pEmpCode is bound so that the template lists employees instead of one code.
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeView))
                .SetParameter(ParamEmpCode, "")
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", param.OnlyAnnualisedSalary)
                .List<EmployeeView>();

            // Round leave hours and days to 4 decimal places
            foreach (var empLeaves in result.Select(x => x.EmployeeLeaves))
            {
                // Each employee's leave collection is rounded in place; an employee with a null
                // collection is skipped by the early return inside RoundingUpdate.
                RoundingUpdate(empLeaves);
            }

            // Structured UDFs are built per employee from that employee's packed UDF string and
            // the shared metadata list.
            foreach (var employeeView in result)
                PopulateUserDefinedFields(employeeView, param.UdfMetadataList, applyUserDefinedStructure);

            // The list is already one page, so the mapper is given the separately counted total to
            // work out page counts.
            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, total);
        }

        /// <summary>
        /// This method returns employees defined in the view: iMediator_ClientImport_Employee_Basic
        /// </summary>
        /// <param name="includeTerminated"></param>
        /// <param name="terminatedSince"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public PagedObject<EmployeeBasicView> GetEmployeesBasic(bool? includeTerminated = null, DateTime? terminatedSince = null,
            int page = 1, int pageSize = 1000,
            bool applyUserDefinedStructure = false)
        {
            // onlyAnnualisedSalary is not taken here, and 0 is bound for it below, so this listing
            // never filters on it.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", "", Convert.ToInt32(includeTerminated),
                terminatedSince, page, pageSize);

            // Counted in the same way as GetEmployees, so both listings report matching totals for
            // the same filters.
            var total = param.GetTotalRecEmpView();

            var template = ResourceHelper.SpAPIEmployeeView;
            template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeBasicView))
                .SetParameter(ParamEmpCode, "")
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", 0)
                .List<EmployeeBasicView>();

            // Basic views have no leaves, so only the UDF step runs after the query.
            foreach (var employeeView in result)
                PopulateUserDefinedFields(employeeView, param.UdfMetadataList, applyUserDefinedStructure);

            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, total);
        }

        /// <summary>
        /// This method returns employees detail defined in the view: iMediator_Employee_Detail
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public PagedObject<EmployeeDetailView> GetEmployeesDetail(int page, int pageSize)
        {
            // The whole detail view is loaded with no filter and then paged in memory, so cost
            // grows with the total employee count whatever the page size.
            var template = ResourceHelper.PvAPIEmployeeDetailView;
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeDetailView))
                .List<EmployeeDetailView>().ToList();

            // PagedList slices the full list; for example, page 3 of size 20 covers items 41 to
            // 60.
            return PagedListMapper.PageListToPagedObject(new PagedList<EmployeeDetailView>(result, page, pageSize));
        }

        public EmployeeDetailView GetEmployeeDetail(string empCode)
        {
            // The employee filter is appended after the template text, so the template must end
            // where a WHERE clause can follow and must alias the employee table as E.
            var template = ResourceHelper.PvAPIEmployeeDetailView;
            template += " where E.cEmpCode = :pEmpCode";
            // Returns null when no row matches the code.
            return _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeDetailView))
                .SetParameter(ParamEmpCode, empCode)
                .List<EmployeeDetailView>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Reports the state of a pending change request from the staging table; returns null when
        /// no staged row exists or when the staged row already has an implement timestamp.
        /// </summary>
        public EmployeeCheckView GetEmployeeStatus(string empcode)
        {
            var res = new EmployeeCheckView();
            // Looks up the staged change for this code; the checks below decide the status text
            // from it.
            var sempstatus = Helper.GetStagedEmployee(_session, empcode);
            if (sempstatus != null)
            {
                // Only requests that were not yet implemented get a status; implemented ones fall
                // through to null.
                if (!sempstatus.ImplementTimeStamp.HasValue)
                {
                    // A non-empty API error takes precedence over every other state, for example
                    // giving "Error: " followed by that message.
                    if (sempstatus.APIErrorMessage != "" && sempstatus.APIErrorMessage != null)
                        res.Status = "Error: " + sempstatus.APIErrorMessage;
                    else
                    {
                        // Without an error, a suppress date means "Ignored"; otherwise a rejected
                        // timestamp gives "Rejected", and with neither the request is
                        // "Payroll_pending".
                        if (!sempstatus.SuppressDate.HasValue)
                        {
                            if (sempstatus.APIRejectedTimeStamp.HasValue)
                                res.Status = "Rejected";
                            else
                                res.Status = "Payroll_pending";
                        }
                        else
                            res.Status = "Ignored";
                    }


                    // These two fields are set the same way for every status, and EmployeeExists
                    // is the string "False", not a boolean.
                    res.Message = "ChangeEmployee Request found in Staging Table";
                    res.EmployeeExists = "False";
                    return res;
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// This method gets employees that have been deleted since deleted date
        /// </summary>
        /// <param name="deletedSince"></param>
        /// <returns></returns>
        public List<DeletedEmployeesView> GetEmployeesDeletedSince(DateTime deletedSince)
        {
            // Finds audit rows in which an employee code was changed to the marker '(Deleted)' on
            // or after the given time; row_number adds the idDeletedEmployees column that the
            // entity mapping needs as an identifier.
            const string sql = @"SELECT *, row_number() over (ORDER BY DeletedEmployeesView.EmpId ASC) 
                        AS [idDeletedEmployees] FROM (
                           Select cast(cTableID as int) as EmpId, cOldValue as EmpCode, dUpdateDate as DeletedDate
                           from _etblAudit 
                           where cTableName = '_iptblEmployee' and cFieldName = 'cEmpCode' and cOldValue is not NULL 
                              and cNewValue is not NULL and cNewValue = '(Deleted)'
                              and dUpdateDate >= :pDeletedSince
                        ) AS DeletedEmployeesView";

            // Returns an empty list when no deletions match.
            var result = _session.CreateSQLQuery(sql)
                .AddEntity(typeof(DeletedEmployeesView))
                .SetParameter("pDeletedSince", deletedSince)
                .List<DeletedEmployeesView>().ToList();

            return result;
        }
        /// <summary>
        /// This method gets most recent employee that has been deleted since for checking
        /// </summary>
        /// <param name="empCode"></param>
        /// <returns></returns>
        public DeletedEmployeesView GetDeletedEmployee(string empCode)
        {
            // Numbers the deletions of one code newest first, so the latest deletion gets
            // idDeletedEmployees 1 when a code was deleted more than once.
            const string sql = @"SELECT *, row_number() over (ORDER BY DeletedEmployeesView.DeletedDate DESC) 
                        AS [idDeletedEmployees] FROM (
                           Select cast(cTableID as int) as EmpId, cOldValue as EmpCode, dUpdateDate as DeletedDate
                           from _etblAudit 
                           where cTableName = '_iptblEmployee' and cFieldName = 'cEmpCode' and cOldValue is not NULL 
                              and cNewValue is not NULL and cNewValue = '(Deleted)'
                              and cOldValue = :pEmpCode
                        ) AS DeletedEmployeesView";

            // Returns null when the code has no deletion audit row.
            var result = _session.CreateSQLQuery(sql)
                .AddEntity(typeof(DeletedEmployeesView))
                .SetParameter(ParamEmpCode, empCode)
                .List<DeletedEmployeesView>().FirstOrDefault();

            return result;
        }

        /// <summary>
        /// This method returns the employee leave data defined in the view: iMediator_ClientImport_Employee_Leaves
        /// </summary>
        /// <param name="includeTerminated"></param>
        /// <param name="terminatedSince"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public PagedObject<EmployeeLeaveView> GetEmployeesLeave(bool includeTerminated = false, DateTime? terminatedSince = null,
            int page = 1, int pageSize = 100, ValbedorDbContext valbedorDbContext = null)
        {
            // The template is loaded once, and the filter below is appended as text with bound
            // values.
            var template = ResourceHelper.PvAPIEmployeeLeaveView;
            // Terminated rows are admitted only through the last clause: pIncludeTerminated must
            // be true and the termination date must be on or after pTerminatedSince. With a null
            // terminatedSince that comparison is not true in SQL, so no terminated rows come back.
            template += " where XEL.bTerminated = null or XEL.bTerminated = 0 or (XEL.bTerminated = :pIncludeTerminated and XEL.dTerminationDate >= :pTerminatedSince)";

            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeLeaveView))
                .SetParameter("pIncludeTerminated", includeTerminated)
                .SetParameter("pTerminatedSince", terminatedSince)
                .List<EmployeeLeaveView>().ToList();

            // Round leave hours and days to 4 decimal places
            RoundingUpdate(result);

            // Every matching row is loaded and rounded, then one page is cut in memory.
            return PagedListMapper.PageListToPagedObject(new PagedList<EmployeeLeaveView>(result, page, pageSize));
        }

        /// <summary>
        /// This method returns the employee leave data defined in the view: iMediator_ClientImport_Employee_Leaves
        /// </summary>
        /// <param name="empCode"></param>
        /// <returns></returns>
        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode, ValbedorDbContext valbedorDbContext = null,
            string leaveType = null, string leaveCode = null)
        {
            // An empty or null code returns null rather than an empty list.
            if (string.IsNullOrEmpty(empCode))
                return null;

            try
            {

                var template = string.Empty;
                var result = new List<EmployeeLeaveView>();

                // Three query shapes: no leave type gives all of the employee's leaves; a type
                // without a code filters by type; a type and a code filter by both. A leave code
                // passed with a null type is ignored.
                if (leaveType == null)
                {
                    template = ResourceHelper.PvAPIEmployeeLeaveView;
                    template += " where XEL.cEmpCode = :pEmpCode";
                    // Uses the named parameter pEmpCode together with the appended filter.
                    result = _session.CreateSQLQuery(template)
                        .AddEntity(typeof(EmployeeLeaveView))
                        .SetParameter(ParamEmpCode, empCode)
                        .List<EmployeeLeaveView>().ToList();
                }
                else if (string.IsNullOrEmpty(leaveCode))
                {
                    template = ResourceHelper.PvAPIEmployeeLeaveView;
                    template += " where XEL.cEmpCode = :pEmpCode and XEL.cLeaveType = :pLveType";

                    // Filters on the leave type text as given, so it must match the cLeaveType
                    // values in the view.
                    result = _session.CreateSQLQuery(template)
                        .AddEntity(typeof(EmployeeLeaveView))
                        .SetParameter(ParamEmpCode, empCode)
                        .SetParameter("pLveType", leaveType)
                        .List<EmployeeLeaveView>().ToList();
                }
                else
                {
                    // The most specific shape, used by the forecast and unpaid-balance methods
                    // when both type and code are known.
                    template = ResourceHelper.PvAPIEmployeeLeaveView;
                    template += " where XEL.cEmpCode = :pEmpCode and XEL.cLeaveType = :pLveType and XEL.cLeaveCode = :pLveCode";
                    result = _session.CreateSQLQuery(template)
                        .AddEntity(typeof(EmployeeLeaveView))
                        .SetParameter(ParamEmpCode, empCode)
                        .SetParameter("pLveType", leaveType)
                        .SetParameter("pLveCode", leaveCode)
                        .List<EmployeeLeaveView>().ToList();
                }

                // Round leave hours and days to 4 decimal places
                RoundingUpdate(result);

                // The rounded list may be empty when nothing matches.
                return result;
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception whose message is the original message prefixed
                // with "error: ".
                throw new Exception("error: " + ex.Message);
            }
        }

        /// <summary>
        /// One row of unprocessed leave from the stored procedures; LeaveType and UdlLeaveClassID
        /// are numeric ids and stay 0 when their column is null.
        /// </summary>
        public class EmployeeUnprocessedLeaveView
        {
            public virtual string EmpCode { get; set; }
            public virtual int LeaveType { get; set; }
            public virtual int UdlLeaveClassID { get; set; }
            public virtual double UnprocesedHours { get; set; }
        }
        /// <summary>
        /// Returns one row per result of the procedure: leave type, user-defined leave class and
        /// hours rounded to 4 places. Null columns keep their defaults. Returns null for an empty
        /// code or no rows; exceptions are passed on to the caller.
        /// </summary>
        public List<EmployeeUnprocessedLeaveView> GetEmployeeUnprocessedLeave(string empCode,
            ValbedorDbContext valbedorDbContext = null,
            string leaveType = null, string leaveCode = null, bool ZalsaZo = false)
        {
            if (string.IsNullOrEmpty(empCode))
                return null;

            // The default procedure returns leave balance rows read by position below.
            var sqlSP = ResourceHelper.SpFinaliseGetEmpLeaveBalances;
            // The ZalsaZo flag switches to the procedure that totals unprocessed hours;
            // both are called with the same three parameters.
            if (ZalsaZo)
                sqlSP = ResourceHelper.SpAPIGetTotalUnprocessedHours;

            // The code is resolved to the numeric employee id and the leave type name to its id
            // before the procedure call, because the procedures take ids.
            var _id = Helper.GetEmployeeIdByCode(_session, empCode);
            var _leaveType = Helper.GetLeaveTypeIdByName(leaveType);
            // -1 is passed when no user-defined leave class is chosen.
            var _udlLveID = -1;

            // The class id is looked up only for user-defined leave, and here only the exact
            // lowercase spelling "userdefinedleave" matches; GetUnpaidLeave compares the same name
            // ignoring case.
            if (!string.IsNullOrEmpty(leaveCode) && leaveType == "UserDefinedLeave".ToLower())
                _udlLveID = Helper.GetUuserDefinedLeaveIdByLeaveCode(_session, leaveCode);

            // The query has no entity mapping, so each row comes back as an object array.
            var iList = _session.CreateSQLQuery(sqlSP)
                .SetParameter("pEmpId", _id)
                .SetParameter("pLeaveType", _leaveType)
                .SetParameter("pUdlLeaveClassID", _udlLveID)
                .List();
            // No rows gives null, not an empty list, and callers test for null.
            if (iList.Count <= 0) return null;

            var unprocessedLeaveViews = new List<EmployeeUnprocessedLeaveView>();
            for (var i = 0; i < iList.Count; i++)
            {
                // Each row is stamped with the requested code, which lets callers that merge
                // several employees match rows to employees.
                var _unprocessedLeave = new EmployeeUnprocessedLeaveView();
                _unprocessedLeave.EmpCode = empCode;
                // The columns are read by position 0..2 and cast directly; a different column
                // order or type from the procedure throws to the caller.
                var column = ((object[])(iList[i]))[0];
                if (column != null)
                    _unprocessedLeave.LeaveType = (int)column;

                column = ((object[])(iList[i]))[1];
                if (column != null)
                    _unprocessedLeave.UdlLeaveClassID = (int)column;

                column = ((object[])(iList[i]))[2];
                // Hours are rounded to 4 places, for example 7.123456 becomes 7.1235.
                if (column != null)
                    _unprocessedLeave.UnprocesedHours = Math.Round((double)column, 4);

                unprocessedLeaveViews.Add(_unprocessedLeave);
            }

            return unprocessedLeaveViews;
        }

        /// <summary>
        /// This method returns the unpaid leave available hour for an employee. 
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="leaveType"></param>
        /// <param name="leaveCode"></param>
        /// <returns></returns>
        public List<EmployeeUnpaidLeaveBalanceView> GetUnpaidLeave(string empCode, string leaveType, string leaveCode = null)
        {
            // Both the code and the leave type are required; either missing returns null.
            if (string.IsNullOrEmpty(empCode) || string.IsNullOrEmpty(leaveType))
                return null;

            // One procedure serves unpaid leave balances; its columns are read by position below.
            var sqlSP = ResourceHelper.SpGetUnpaidLeaveFinaliseBalance;

            // Resolved the same way as in GetEmployeeUnprocessedLeave, so the same type name gives
            // the same id in both.
            var _id = Helper.GetEmployeeIdByCode(_session, empCode);
            var _leaveType = Helper.GetLeaveTypeIdByName(leaveType);
            var _udlLveID = -1;

            // Case-insensitive here, so "UserDefinedLeave" in any casing triggers the class
            // lookup.
            if (!string.IsNullOrEmpty(leaveCode) && string.Equals(leaveType, "UserDefinedLeave", StringComparison.OrdinalIgnoreCase))
                _udlLveID = Helper.GetUuserDefinedLeaveIdByLeaveCode(_session, leaveCode); 

            var iList = _session.CreateSQLQuery(sqlSP)
                .SetParameter("pEmpId", _id)
                .SetParameter("pLeaveType", _leaveType)
                .SetParameter("pUdlLeaveClassID", _udlLveID)
                .List();
            // No rows returns null.
            if (iList.Count <= 0) return null;

            var unpaidLeaveBalanceViews = new List<EmployeeUnpaidLeaveBalanceView>();
            for (var i = 0; i < iList.Count; i++)
            {
                var leaveBalanceView = new EmployeeUnpaidLeaveBalanceView();
                // Only columns 1, 2, 4 and 6 are read, as start date, end date, unprocessed hours
                // and reference number; a null keeps the default, and a different type in a read
                // column throws InvalidCastException.
                var column = ((object[])(iList[i]))[1];
                if (column != null)
                    leaveBalanceView.StartDate = (DateTime)column;
                column = ((object[])(iList[i]))[2];
                if (column != null)
                    leaveBalanceView.EndDate = (DateTime)column;
                column = ((object[])(iList[i]))[4];
                if (column != null)
                    leaveBalanceView.UnprocessedHours = Math.Round((double)column, 4);
                column = ((object[])(iList[i]))[6];
                if (column != null)
                    leaveBalanceView.ReferenceNumber = (string)column;

                // One view per procedure row, in the order the procedure returned them.
                unpaidLeaveBalanceViews.Add(leaveBalanceView);
            }

            return unpaidLeaveBalanceViews;
        }

        /// <summary>
        /// Overload to get the leaves of one leave type for an employee.
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="leaveType"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode, string leaveType, ValbedorDbContext valbedorDbContext)
        {
            // Unlike the first overload, a missing leave type here returns null instead of listing
            // all leaves.
            if (string.IsNullOrEmpty(empCode))
                return null;

            if (string.IsNullOrEmpty(leaveType))
                return null;

            var template = ResourceHelper.PvAPIEmployeeLeaveView;

            // This overload binds the type as pLeaveType; the first overload uses pLveType for the
            // same filter.
            template += " where XEL.cEmpCode = :pEmpCode and XEL.cLeaveType = :pLeaveType";

            // Round leave hours and days to 4 decimal places
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeLeaveView))
                .SetParameter(ParamEmpCode, empCode)
                .SetParameter("pLeaveType", leaveType)
                .List<EmployeeLeaveView>().ToList();

            // Rounds in place before returning, matching the other leave readers.
            RoundingUpdate(result);

            return result;
        }

        /// <summary>
        /// Needs all three keys; any empty one returns null.
        /// </summary>
        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode, string leaveType, string leaveCode, ValbedorDbContext valbedorDbContext)
        {
            if (string.IsNullOrEmpty(empCode))
                return null;

            if (string.IsNullOrEmpty(leaveType))
                return null;

            if (string.IsNullOrEmpty(leaveCode))
                return null;

            var template = ResourceHelper.PvAPIEmployeeLeaveView;

            // The most specific filter: one employee, one type, one code.
            template += " where XEL.cEmpCode = :pEmpCode and XEL.cLeaveType = :pLeaveType and XEL.cLeaveCode = :pLeaveCode";

            // Round leave hours and days to 4 decimal places
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeLeaveView))
                .SetParameter(ParamEmpCode, empCode)
                .SetParameter("pLeaveType", leaveType)
                .SetParameter("pLeaveCode", leaveCode)
                .List<EmployeeLeaveView>().ToList();

            // Rounds the matching rows in place.
            RoundingUpdate(result);

            return result;
        }

        /// <summary>
        /// This method returns employee codes for frequency name entered.
        /// </summary>
        /// <param name="payFrequency"></param>
        /// <returns></returns>
        public List<EmployeeCodesForFrequencyView> GetEmployeesForPayFrequency(string payFrequency)
        {

            // Lists employee codes for a pay frequency name via the resource procedure.
            var sqlSP = ResourceHelper.SpAPIEmployeesMatchingPayFrequencyView;
            var iList = _session.CreateSQLQuery(sqlSP)
               .AddEntity(typeof(EmployeeCodesForFrequencyView))
               .SetParameter("pPayFrequency", payFrequency)
               .List<EmployeeCodesForFrequencyView>();

            // Always returns a list, empty when nothing matches, so callers can filter against it
            // without a null check.
            return (iList.Count > 0) ? iList.ToList() : new List<EmployeeCodesForFrequencyView>();
        }

        /// <summary>
        /// This method returns employee codes for the leave balance changes since the 'changedSince' date.
        /// </summary>
        /// <param name="changedSince"></param>
        /// <returns></returns>
        public List<EmployeeLeaveBalanceSummaryChangedSinceView> GetEmployeeLeaveBalances(DateTime changedSince)
        {
            // Reads every leave balance summary changed since the given time, across all
            // employees.
            var sqlSP = ResourceHelper.SpAPIEmployeeLeaveBalancesChangedSinceView;
            var iList = _session.CreateSQLQuery(sqlSP)
               .AddEntity(typeof(EmployeeLeaveBalanceSummaryChangedSinceView))
               .SetParameter("pChangedSince", changedSince)
               .List<EmployeeLeaveBalanceSummaryChangedSinceView>();

            // Empty list rather than null when nothing changed.
            return (iList.Count > 0) ? iList.ToList() : new List<EmployeeLeaveBalanceSummaryChangedSinceView>();
        }

        /// <summary>
        /// This method gets a summary of the leave balances, unused leave is included.
        /// </summary>
        /// <param name="changedSince"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public PagedObject<EmployeeLeaveBalanceSummaryChangedSinceView> GetEmployeeLeaveBalancesChangedSince(DateTime changedSince, string payFrequency,
          int page, int pageSize, ValbedorDbContext valbedorDbContext)
        {
            // Items starts as an empty list, so an empty result still returns a usable page
            // object.
            var response = new PagedObject<EmployeeLeaveBalanceSummaryChangedSinceView>();
            response.Items = new List<EmployeeLeaveBalanceSummaryChangedSinceView>();

            // get a list of all employees with changed leave balances
            var leaveBal = GetEmployeeLeaveBalances(changedSince);

            // get a list of employee codes for the specified pay frequency
            var employees = GetEmployeesForPayFrequency(payFrequency);

            //  inner joining leavebal with employees
            leaveBal = leaveBal.Where(c => employees.Exists(e => e.EmpCode == c.EmpCode)).ToList();

            // No matches gives zero totals and an empty Items list; Page, PageSize and the flags
            // are still set below.
            if (leaveBal.Count == 0)
            {
                response.PageInfo = new PagedListPageInfo();
                response.PageInfo.TotalCount = 0;
                response.PageInfo.TotalPages = 0;
                response.PageInfo.CountThisPage = 0;
            }
            else
            {
                // Pages in memory; for example page 2 with pageSize 50 skips 50 rows and takes the
                // next 50.
                response.Items = leaveBal.Skip((page - 1) * pageSize).Take(pageSize).ToList();
                var totalRecords = leaveBal.Count();
                // Ceiling division: 101 rows at pageSize 50 gives 2, and the remainder of 1 raises
                // it to 3. pageSize must be positive, since 0 throws DivideByZeroException.
                var totalPages = totalRecords / pageSize;

                if (totalRecords % pageSize > 0)
                {
                    totalPages++;
                }

                response.PageInfo = new PagedListPageInfo();
                response.PageInfo.TotalCount = totalRecords;
                response.PageInfo.TotalPages = totalPages;
                response.PageInfo.CountThisPage = response.Items.Count;
            }
            // These are set after both branches, so PageInfo must already exist at this point.
            response.PageInfo.Page = page;
            response.PageInfo.PageSize = pageSize;
            // With 3 total pages, page 2 has a next page and page 3 does not; with 0 total pages
            // there is never a next page.
            response.PageInfo.HasNextPage = page < response.PageInfo.TotalPages;
            response.PageInfo.HasPreviousPage = page > 1;

            return response;
        }

        /// <summary>
        /// This method gets all employee leaves that have changed since a given date. All leaves will be returned for that employee.
        /// </summary>
        /// <param name="changedSince"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public List<EmployeeLeaveBalanceChangesSinceView> GetEmployeeLeaveChangedSince(string empCode,
            DateTime? changedSince, ValbedorDbContext valbedorDbContext)
        {
            // Both the code and the time are required; either missing returns null.
            if (String.IsNullOrEmpty(empCode))
                return null;

            if (!changedSince.HasValue)
                return null;


            // Finds the period end of a not-yet-processed period on the employee's pay frequency;
            // if several match, the first row returned is used.
            var sqlQ = @"Select PeriodEnd from PRPeriod 
                            inner join _iptblEmployee on PRPeriod.iPayFrequencyID = _iptblEmployee.iPayFrequencyID 
                            where _iptblEmployee.cEmpCode = :pEmpCode and IsProcessed =0";

            object _periodend = _session.CreateSQLQuery(sqlQ)
                .SetParameter(ParamEmpCode, empCode)
                .List().Cast<object>().FirstOrDefault();

            // When no unprocessed period exists, today is used instead.
            if (_periodend == null)
                _periodend = DateTime.Today;

            // Delegates the balance build, passing the resolved period end and the caller's
            // context.
            return GetLeaveBalanceList(empCode, changedSince, (DateTime)_periodend, valbedorDbContext);
        }

        /// <summary>
        /// This method gets all employee leaves that have changed since a given date. All leaves will be returned for that employee.
        /// </summary>
        /// <returns></returns>
        public PagedObject<EmployeesLeaveBalanceView> GetEmployeesLeaveBalances(string[] empCodes,
            int page, int pageSize, ValbedorDbContext valbedorDbContext)
        {
            // The response is created before the input check, but empty or null codes still return
            // null.
            var response = new PagedObject<EmployeesLeaveBalanceView>();
            response.Items = new List<EmployeesLeaveBalanceView>();

            if (empCodes == null || empCodes.Length == 0)
                return null;

            var template = string.Empty;

            /// empLeaveDefList combines _iptblEmployeeLeave with _iptblLeaveType And _iptblUserDefinedLeave for particular employee and pass it to get LVLeaveForcast 
            var empLeaveDefList = new List<EmployeeLeaveView>();

            /// unProcessedhoursList holds the unprocessed leave hours per leave type and user-defined leave class
            var unProcessedhoursList = new List<EmployeeUnprocessedLeaveView>();

            // Runs one leave query and one unprocessed-hours procedure call per code, so cost
            // grows with the number of codes.
            foreach (var item in empCodes)
            {
                template = ResourceHelper.PvAPIEmployeeLeaveView;
                template += " where XEL.cEmpCode = :pEmpCode";
                var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeLeaveView))
                .SetParameter(ParamEmpCode, item)
                .List<EmployeeLeaveView>().ToList();
                // Rows for every employee are collected into one list, and the builder later
                // matches unprocessed hours by code and type.
                if (result.Any())
                    empLeaveDefList.AddRange(result);

                // Null, meaning none found, is skipped, so those employees get zero
                // unprocessed hours.
                var _unProcessedhoursList = this.GetEmployeeUnprocessedLeave(item);
                // A null result means that employee had no unprocessed rows.
                if (_unProcessedhoursList != null)
                    unProcessedhoursList.AddRange(_unProcessedhoursList);
            }

            // The builder returns null for an empty input or on any exception, and both cases end
            // up as an empty page below.
            var leaveBavanceViews = UpdateEmployeesLeaveBalances(empLeaveDefList, unProcessedhoursList, _session);

            // Same paging as GetEmployeeLeaveBalancesChangedSince: zero totals for no rows,
            // otherwise a slice in memory.
            if (leaveBavanceViews == null || leaveBavanceViews.Count == 0)
            {
                response.PageInfo = new PagedListPageInfo();
                response.PageInfo.TotalCount = 0;
                response.PageInfo.TotalPages = 0;
                response.PageInfo.CountThisPage = 0;
            }
            else
            {
                // For example page 1 with pageSize 10 of 25 rows returns rows 1 to 10, with
                // TotalPages 3 after the ceiling step.
                response.Items = leaveBavanceViews.Skip((page - 1) * pageSize).Take(pageSize).ToList();
                var totalRecords = leaveBavanceViews.Count();
                var totalPages = totalRecords / pageSize;

                if (totalRecords % pageSize > 0)
                {
                    totalPages++;
                }

                response.PageInfo = new PagedListPageInfo();
                response.PageInfo.TotalCount = totalRecords;
                response.PageInfo.TotalPages = totalPages;
                response.PageInfo.CountThisPage = response.Items.Count;
            }

            response.PageInfo.Page = page;
            response.PageInfo.PageSize = pageSize;
            response.PageInfo.HasNextPage = page < response.PageInfo.TotalPages;
            response.PageInfo.HasPreviousPage = page > 1;

            return response;
        }


        /// <summary>
        /// Builds one balance view per leave row at the same index, copying and rounding fields and
        /// working out the unprocessed and current accrual figures.
        /// </summary>
        private static List<EmployeesLeaveBalanceView> UpdateEmployeesLeaveBalances(List<EmployeeLeaveView> leaveList,
            List<EmployeeUnprocessedLeaveView> unProcessedhoursList, ISession session)
        {

            // An empty leave list returns null, not an empty list.
            var totalRecords = leaveList.Count;
            if (totalRecords < 1)
                return null;

            try
            {
                //result accumulator for SPS based on the GroupBy
                var resultList = new List<EmployeesLeaveBalanceView>();

                for (var i = 0; i < totalRecords; i++)
                {
                    // Picks this row's unprocessed entries by employee code and numeric leave
                    // type, converting the text type with LeaveTypeInt; null when there are no
                    // unprocessed rows at all.
                    var empLeaveDef = unProcessedhoursList != null && unProcessedhoursList.Count > 0
                        ? unProcessedhoursList.Where(a => a.EmpCode == leaveList[i].EmpCode &&
                                                          a.LeaveType ==
                                                          LeaveAppProcessor.Instance.LeaveTypeInt(
                                                              leaveList[i].LeaveType)).ToList()
                        : null;

                    // resultList[i] relies on exactly one Add per iteration, keeping both lists
                    // aligned by index.
                    resultList.Add(new EmployeesLeaveBalanceView());
                    resultList[i].EmpCode = leaveList[i].EmpCode;
                    resultList[i].idEmployeeLeave = leaveList[i].idEmployeeLeave;
                    resultList[i].LeaveCode = leaveList[i].LeaveCode;
                    resultList[i].LeaveType = leaveList[i].LeaveType;
                    resultList[i].CostCode = leaveList[i].CostCode;
                    resultList[i].PostEntDate = leaveList[i].PostEntDate;
                    if (leaveList[i].PostEntHours != null)
                        resultList[i].PostEntHours = Math.Round(leaveList[i].PostEntHours.Value, 4);
                    if (leaveList[i].PostEntDays != null)
                        resultList[i].PostEntDays = Math.Round(leaveList[i].PostEntDays.Value, 4);
                    resultList[i].PostProDate = leaveList[i].PostProDate;
                    if (leaveList[i].PostProHours != null)
                        resultList[i].PostProHours = Math.Round(leaveList[i].PostProHours.Value, 4);
                    if (leaveList[i].PostProDays != null)
                        resultList[i].PostProDays = Math.Round(leaveList[i].PostProDays.Value, 4);

                    if (empLeaveDef != null && empLeaveDef.Count > 0)
                    {
                        // The unprocessed hours come from LeaveAppProcessor for the row's type and
                        // code; days divide by HoursPerDay, for example 12 hours at 7.5 hours per
                        // day give 1.6, and a null or non-positive HoursPerDay gives 0.
                        resultList[i].UnprocessedHours = LeaveAppProcessor.Instance.GetLveHours(session, empLeaveDef,
                                LeaveAppProcessor.Instance.LeaveTypeInt(leaveList[i].LeaveType), leaveList[i].LeaveCode);
                        resultList[i].UnprocessedDays = leaveList[i].HoursPerDay > 0
                            ? Math.Round(resultList[i].UnprocessedHours.Value / leaveList[i].HoursPerDay.Value, 4)
                            : 0;
                    }
                    else
                    {
                        // With no matching unprocessed entries, both figures are an explicit 0
                        // rather than null.
                        resultList[i].UnprocessedHours = 0;
                        resultList[i].UnprocessedDays = 0;
                    }

                    resultList[i].CurrentAccrualDate = leaveList[i].PostProDate;
                    // Current accrual = Pre78 + PreEnt + PostEnt + PostPro − Taken − Unprocessed,
                    // for example 10 + 0 + 40 + 5 − 8 − 2 = 45. Any null operand makes the sum
                    // null, and the field is then left unset.
                    if ((leaveList[i].Pre78EntHours + leaveList[i].PreEntHours + leaveList[i].PostEntHours +
                         leaveList[i].PostProHours - leaveList[i].TakenHours - resultList[i].UnprocessedHours).HasValue)
                        resultList[i].CurrentAccrualHours = Math.Round(
                            (double)(leaveList[i].Pre78EntHours + leaveList[i].PreEntHours + leaveList[i].PostEntHours +
                                     leaveList[i].PostProHours - leaveList[i].TakenHours -
                                     resultList[i].UnprocessedHours), 4);
                    if (leaveList[i].PreEntHours != null)
                        resultList[i].PreEntHours = Math.Round(leaveList[i].PreEntHours.Value, 4);
                    if (leaveList[i].PreEntDays != null)
                        resultList[i].PreEntDays = Math.Round(leaveList[i].PreEntDays.Value, 4);
                    if (leaveList[i].Pre78EntHours != null)
                        resultList[i].Pre78EntHours = Math.Round(leaveList[i].Pre78EntHours.Value, 4);
                    if (leaveList[i].Pre78EntDays != null)
                        resultList[i].Pre78EntDays = Math.Round(leaveList[i].Pre78EntDays.Value, 4);
                    // Plain copies with no rounding follow for the period, rate and flag fields.
                    resultList[i].FirstEntPeriod = leaveList[i].FirstEntPeriod;
                    resultList[i].HoursPerDay = leaveList[i].HoursPerDay;
                    if (leaveList[i].PostEntHours != null)
                        resultList[i].DefPostEntHours = Math.Round(leaveList[i].PostEntHours.Value, 4);
                    // HoursPerDay > 0 is false for null, so no division by zero happens.
                    // Rows without PostEntHours or PostProHours leave DefPostEntDays or DefPostProDays
                    // unset.
                    if (leaveList[i].HoursPerDay > 0 && leaveList[i].PostEntHours != null)
                        resultList[i].DefPostEntDays = Math.Round(leaveList[i].PostEntHours.Value / leaveList[i].HoursPerDay.Value, 4);
                    // The DefPost* fields repeat the rounded entitlement and pro-rata figures as
                    // hours and as days.
                    if (leaveList[i].PostProHours != null)
                        resultList[i].DefPostProHours = Math.Round(leaveList[i].PostProHours.Value, 4);
                    if (leaveList[i].HoursPerDay > 0 && leaveList[i].PostProHours != null)
                        resultList[i].DefPostProDays = Math.Round(leaveList[i].PostProHours.Value / leaveList[i].HoursPerDay.Value, 4);
                    resultList[i].Grant = leaveList[i].Grant;
                    resultList[i].NonEntMet = leaveList[i].NonEntMet;
                    resultList[i].SuspendEnt = leaveList[i].SuspendEnt;
                    resultList[i].LeaveShifts = leaveList[i].LeaveShifts;
                    resultList[i].NonEntMonths = leaveList[i].NonEntMonths;
                    resultList[i].SuspendFrom = leaveList[i].SuspendFrom;
                    resultList[i].SuspendTo = leaveList[i].SuspendTo;
                    resultList[i].TakenDate = leaveList[i].TakenDate;
                    if (leaveList[i].TakenHours != null)
                        resultList[i].TakenHours = Math.Round(leaveList[i].TakenHours.Value, 4);

                    // A null YTD loading becomes 0.
                    resultList[i].YTDLoading = leaveList[i].YTDLoading ?? 0;
                }
                return resultList;
            }
            catch
            {
                // Any exception discards the rows built so far and returns null.
                return null;
            }
        }

        /// <summary>
        /// returns the list employee leave balance changes since {changedSince}, for indicated employee having {empCode}
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="changedSince"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public List<EmployeeLeaveBalanceChangesSinceView> GetLeaveBalanceList(string empCode,
            DateTime? changedSince, DateTime periodend, ValbedorDbContext valbedorDbContext)
        {
            // Both controllers are disposed in the finally blocks below, the export controller
            // first.
            var sysSettingsC = new SystemSettingsController(valbedorDbContext);
            var leaveBExportController = new LeaveBalanceExportController(valbedorDbContext);
            try
            {
                var template = ResourceHelper.PvAPIEmployeeLeaveView;
                template += " where XEL.cEmpCode = :pEmpCode";

                /// empLeaveDefList combines _iptblEmployeeLeave with _iptblLeaveType And _iptblUserDefinedLeave for particular employee and pass it to get LVLeaveForcast 
                var empLeaveDefList = _session.CreateSQLQuery(template)
                    .AddEntity(typeof(EmployeeLeaveBalanceChangesSinceView))
                    .SetParameter(ParamEmpCode, empCode)
                    .List<EmployeeLeaveBalanceChangesSinceView>().ToList();

                /// unProcessedhoursList holds the unprocessed leave hours per leave type and user-defined leave class
                var unProcessedhoursList = this.GetEmployeeUnprocessedLeave(empCode, null, null, null, true);

                // The export list is read from the system's configured leave balance start date.
                var fromDate = sysSettingsC.GetLeaveBalanceFromDate();
                var exportList = leaveBExportController.GetLeaveBalanceExportList(fromDate, true, eopOnly: false);

                try
                {
                    var accrualRuleName = "";
                    // The loop keeps overwriting accrualRuleName, so only the last distinct rule's
                    // extracted name is used; with no export rows the name stays empty.
                    if (exportList.Count > 0)
                    {
                        var accrualRules = exportList.Select(l => l.AbsenceAccrualRule).Distinct().ToList();
                        foreach (var accrualRule in accrualRules)
                        {
                            accrualRuleName = Helper.ExtractLeaveAccrualRuleName(accrualRule);
                        }
                    }
                    // Filters and fills the leave rows using the unprocessed hours and the rule
                    // name.
                    return UpdateEmployeeLeaveBalanceChangedSince(accrualRuleName, unProcessedhoursList, empLeaveDefList,
                        changedSince);
                }
                finally
                {
                    leaveBExportController.Dispose();
                }
            }
            finally
            {
                sysSettingsC.Dispose();
            }
        }

        /// <summary>
        /// Keeps only rows whose later posting date falls on or before today and after
        /// changedSince, and fills their rounded and total figures.
        /// </summary>
        private static List<EmployeeLeaveBalanceChangesSinceView> UpdateEmployeeLeaveBalanceChangedSince(
            string accrualRuleName, List<EmployeeUnprocessedLeaveView> unProcessedhoursList,
            List<EmployeeLeaveBalanceChangesSinceView> empLeaveDefList, DateTime? changedSince)
        {
            var result = new List<EmployeeLeaveBalanceChangesSinceView>();

            foreach (var empDefLve in empLeaveDefList)
            {
                // The effective date is the later of PostEntDate and PostProDate; if either is
                // null the comparison is false and PostProDate is taken.
                var noLaterThan = empDefLve.PostEntDate > empDefLve.PostProDate
                    ? empDefLve.PostEntDate
                    : empDefLve.PostProDate;

                // A null effective date or a null changedSince makes these comparisons false, so
                // such rows are dropped; rows with an empty leave type are dropped too.
                if (noLaterThan <= DateTime.Today)
                    if (changedSince < noLaterThan && !string.IsNullOrEmpty(empDefLve.LeaveType))
                    {
                        try
                        {
                            empDefLve.PostEntDate = empDefLve.PostEntDate;
                            empDefLve.PostProDate = empDefLve.PostProDate;

                            if (empDefLve.PostEntHours != null)
                                empDefLve.PostEntHours = Math.Round(empDefLve.PostEntHours.Value, 4);
                            if (empDefLve.PostEntDays != null)
                                empDefLve.PostEntDays = Math.Round(empDefLve.PostEntDays.Value, 4);
                            if (empDefLve.PostProHours != null)
                                empDefLve.PostProHours = Math.Round(empDefLve.PostProHours.Value, 4);
                            if (empDefLve.PostProDays != null)
                                empDefLve.PostProDays = Math.Round(empDefLve.PostProDays.Value, 4);
                            if (empDefLve.PreEntDays != null)
                                empDefLve.PreEntDays = Math.Round(empDefLve.PreEntDays.Value, 4);
                            if (empDefLve.Pre78EntDays != null)
                                empDefLve.Pre78EntDays = Math.Round(empDefLve.Pre78EntDays.Value, 4);

                            // Every kept row gets the same rule name as its external leave code.
                            empDefLve.ExternalLeaveCode = accrualRuleName;
                            empDefLve.EffectiveDate = noLaterThan;
                            // Takes the first unprocessed entry with the same numeric leave type;
                            // with no match FirstOrDefault gives 0.
                            if (unProcessedhoursList != null && unProcessedhoursList.Count > 0)
                                empDefLve.TotalUnprocessedHours =
                                    Math.Round(unProcessedhoursList
                                        .Where(n =>
                                            n.LeaveType == LeaveAppProcessor.Instance.LeaveTypeInt(empDefLve.LeaveType))
                                        .Select(b => b.UnprocesedHours).FirstOrDefault(), 4);
                            else
                                empDefLve.TotalUnprocessedHours = 0;
                            // Always 0 here.
                            empDefLve.UnprocessedHoursToPeriodEndDate = 0;
                            // Total = Pre78 + PreEnt + CurrentAccrual + PostPro + PostEnt −
                            // TotalUnprocessed − Taken; for example 0 + 0 + 45 + 5 + 40 − 2 − 8 =
                            // 80. A null operand leaves the total unchanged.
                            if ((empDefLve.Pre78EntHours + empDefLve.PreEntHours + empDefLve.CurrentAccrualHours +
                                 empDefLve.PostProHours + empDefLve.PostEntHours - empDefLve.TotalUnprocessedHours -
                                 empDefLve.TakenHours).HasValue)
                                empDefLve.TotalAccrualHours =
                                    Math.Round(
                                        (double)(empDefLve.Pre78EntHours + empDefLve.PreEntHours +
                                                 empDefLve.CurrentAccrualHours + empDefLve.PostProHours +
                                                 empDefLve.PostEntHours - empDefLve.TotalUnprocessedHours -
                                                 empDefLve.TakenHours), 4);
                            if (empDefLve.TotalAccrualHours != null)
                                empDefLve.TotalAccrualHours = Math.Round(empDefLve.TotalAccrualHours.Value, 4);
                        }
                        finally
                        {
                            // The row is added even when a step above throws, though the exception
                            // still leaves the method and the list is not returned.
                            result.Add(empDefLve);
                        }
                    }
            }

            return result;
        }

        /// <summary>
        /// returns the leave forecasts at {byDate} for the employee having {empCode}
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="byDate"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public List<EmployeeLeaveForecastView> GetEmpLeaveForecasts(string empCode,
           DateTime? byDate, ValbedorDbContext valbedorDbContext)
        {
            // empLeaveDefList combines _iptblEmployeeLeave with _iptblLeaveType and _iptblUserDefinedLeave for particular employee and pass it to get LVLeaveForcast 
            var empLeaveDefList = this.GetEmployeeLeave(empCode);

            /// unProcessedhoursList holds the unprocessed leave hours per leave type and user-defined leave class
            var unProcessedhoursList = this.GetEmployeeUnprocessedLeave(empCode);

            // The leave rows and unprocessed hours (either may be null) go to LeaveAppProcessor,
            // which produces the forecast at byDate.
            return LeaveAppProcessor.Instance.GetLeaveBalanceByDate(empCode, byDate, valbedorDbContext, empLeaveDefList,
                unProcessedhoursList, _session);
        }

        /// <summary>
        /// getting leave balance for each dates specified
        /// </summary>
        /// <param name="empCode"></param>
        /// <param name="byDates"></param>
        /// <param name="leaveType"></param>
        /// <param name="valbedorDbContext"></param>
        /// <param name="leaveCode"></param>
        /// <returns></returns>
        public List<EmployeeLeaveForecastView> GetEmpLeaveForecastsList(string empCode,
           List<DateTime> byDates, string leaveType, string leaveCode,
           ValbedorDbContext valbedorDbContext)
        {
            // This call resolves to the first GetEmployeeLeave overload, with a null context, so a
            // null leaveType lists all of the employee's leaves.
            var empLeaveDefList = this.GetEmployeeLeave(empCode, null, leaveType, leaveCode);

            // empUnprocessedLve holds the unprocessed leave hours per leave type and user-defined leave class
            var empUnprocessedLve = this.GetEmployeeUnprocessedLeave(empCode, null, leaveType, leaveCode);

            // One forecast per requested date, in the same order, with null where
            // LeaveAppProcessor returns no row for that date.
            return byDates.Select(byDate => LeaveAppProcessor.Instance.GetLeaveBalanceByDate(empCode, byDate, valbedorDbContext, empLeaveDefList, empUnprocessedLve, _session).FirstOrDefault()).ToList();
        }

        /// <summary>
        /// Combines stored unpaid-leave rows and the caller's requested dates into balance views,
        /// each priced from the forecast at its end date.
        /// </summary>
        public List<EmployeeUnpaidLeaveBalanceView> GetEmpUnpaidLeaveBalances(string empCode,
            List<EmployeeLeaveValidationRequestApiView> byDates, string leaveType,
            ValbedorDbContext valbedorDbContext, string leaveCode = null)
        {
            // empLeaveDefList combines _iptblEmployeeLeave with _iptblLeaveType and _iptblUserDefinedLeave for particular employee and pass it to get LVLeaveForcast 
            var empLeaveDefList = GetEmployeeLeave(empCode, null, leaveType, leaveCode);
            // No leave rows for this employee and type means no balances can be forecast, so null
            // is returned.
            if (empLeaveDefList == null || empLeaveDefList.Count == 0)
                return null;

            // Null when the procedure returns nothing, and only the caller's dates are processed
            // then.
            var result = GetUnpaidLeave(empCode, leaveType, leaveCode);

            var forecastList = new List<EmployeeUnpaidLeaveBalanceView>();

            if (result != null && result.Count > 0)
            {
                foreach (var res in result)
                {
                    // Stored rows without an end date are skipped, because the forecast needs a
                    // date.
                    if (res.EndDate != null)
                    {
                        // Forecast without unprocessed hours (null is passed), from the same leave
                        // rows for each date.
                        var forecast = LeaveAppProcessor.Instance.GetLeaveBalanceByDate(empCode, res.EndDate.Value, valbedorDbContext,
                            empLeaveDefList, null, _session).FirstOrDefault();

                        if (forecast != null)
                        {
                            // The entitlement balance excludes pro-rata hours, for example 45
                            // current accrual hours minus 5 pro-rata hours gives 40.
                            res.EntBalanceHours = forecast.CurrentAccrualHours - forecast.PostProHours;
                            res.ProBalanceHours = forecast.PostProHours;
                            res.HoursPerDay = forecast.HoursPerDay;
                            forecastList.Add(res);
                        }
                    }
                }
            }

            // byDates must not be null; each entry adds a view only when a forecast exists for its
            // end date.
            foreach (var res in byDates)
            {
                var forecast = LeaveAppProcessor.Instance.GetLeaveBalanceByDate(empCode, res.EndDate, valbedorDbContext,
                            empLeaveDefList, null, _session).FirstOrDefault();

                if (forecast != null)
                {
                    // A null requested end date is reported as DateTime.MinValue, and the caller's
                    // reference number is carried over.
                    var eub = new EmployeeUnpaidLeaveBalanceView
                    {
                        EndDate = res.EndDate.HasValue ? res.EndDate.Value : DateTime.MinValue,
                        HoursPerDay = forecast.HoursPerDay,
                        EntBalanceHours = forecast.CurrentAccrualHours - forecast.PostProHours,
                        ProBalanceHours = forecast.PostProHours,
                        ReferenceNumber = res.ReferenceNumber
                    };
                    forecastList.Add(eub);
                }
            }


            return forecastList;
        }

        /// <summary>
        /// This method returns all employee leaves and includes those where the change has taken
        /// place in the _epvRBEmpTransactions table. All leaves will be returned for that employee.
        /// </summary>
        /// <param name="changedSince"></param>
        /// <param name="includeTerminated"></param>
        /// <param name="terminatedSince"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="onlyAnnualisedSalary"></param>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public PagedObject<EmployeeView> GetEmployeesChangedSince(DateTime? changedSince = null, bool? includeTerminated = null, DateTime? terminatedSince = null,
            int page = 1, int pageSize = 1000, bool? onlyAnnualisedSalary = false, bool? isEss = false,
           ValbedorDbContext valbedorDbContext = null, bool applyUserDefinedStructure = false)
        {
            // Builds the parameters from changedSince and terminatedSince; the two branches below
            // differ in how they page and query.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", "", Convert.ToInt32(includeTerminated),
                changedSince, page, pageSize, terminatedSince, Convert.ToInt32(onlyAnnualisedSalary));
            var template = string.Empty;
            IList<EmployeeView> result = null;
            int total = 0;

            // The isEss path collects all changed employee ids first and then fetches one page of
            // them by id.
            if (isEss == true)
            {
                // The total is the count of all changed ids, taken before paging.
                int[] _ids = param.GetTotalEmployeeIdsChangedSinceView();
                total = _ids.Length;
                var _ids2 = param.GetEmpIdChangedSinceViewByPaging(_ids);

                template = ResourceHelper.SpAPIEmployeeChangedViewByIds;

                // The page's integer ids are joined as text, for example "(3,7,9)"; an empty page
                // becomes "('')" so the IN list stays valid SQL.
                string _ids2str = _ids2.Count() > 0 ? "(" + string.Join(",", _ids2) + ")" : "('')";
                template = template.Replace("@UDF", param.StrUdf).Replace("@pIds", _ids2str);
                result = _session.CreateSQLQuery(template)
                    .AddEntity(typeof(EmployeeView))
                    .List<EmployeeView>();

                // A termination date on this fixed date means "not terminated", and is cleared to
                // null on the detail rows below.
                var TermDateNone = new DateTime(1899, 12, 30);

                foreach (var empview in result)
                {
                    if (empview.EmployeeDetail != null)
                    {
                        foreach (var empdetview in empview.EmployeeDetail)
                        {
                            if (empdetview.TerminationDate != null && empdetview.TerminationDate.Value.Date == TermDateNone)
                                empdetview.TerminationDate = null;
                        }
                    }

                }
            }
            else
            {
                // The other path counts with the changed view and passes the paging and
                // terminatedSince values as bound parameters.
                total = param.GetTotalRecEmpChangedView();

                template = ResourceHelper.SpAPIEmployeeChangedView;
                template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

                result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeView))
                .SetParameter(ParamEmpCode, "")
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pTerminatedSinceDate", param.TerminatedSince)
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", param.OnlyAnnualisedSalary)
                .List<EmployeeView>();
            }

            // Round leave hours and days to 4 decimal places
            foreach (var empLeaves in result.Select(x => x.EmployeeLeaves))
            {
                // Leave figures are rounded the same way on both paths.
                RoundingUpdate(empLeaves);
            }

            // UDFs are filled after both paths, using the same metadata list.
            foreach (var employeeView in result)
                PopulateUserDefinedFields(employeeView, param.UdfMetadataList, applyUserDefinedStructure);

            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, total);
        }

        /// <summary>
        /// This method returns all employees that have been changed in the _etblAudit table
        /// </summary>
        /// <param name="changedSince"></param>
        /// <param name="includeTerminated"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public PagedObject<EmployeeBasicView> GetEmployeesBasicChangedSince(DateTime? changedSince = null, bool? includeTerminated = null,
            int page = 1, int pageSize = 1000,
            bool applyUserDefinedStructure = false)
        {
            // Same change detection as the non-isEss path of GetEmployeesChangedSince, mapped to
            // the basic view.
            var param = new GetEmpViewParam(_session, "_iptblEmployee", "", Convert.ToInt32(includeTerminated),
                changedSince, page, pageSize);
            // Counted before the page is fetched, as in the other listings.
            var total = param.GetTotalRecEmpChangedView();

            var template = ResourceHelper.SpAPIEmployeeChangedView;
            template = template.Replace("@Top", param.Top).Replace("@UDF", param.StrUdf);

            // pTerminatedSinceDate is bound to a fixed date string, and pOnlyAnnualisedSalary to
            // 0.
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeBasicView))
                .SetParameter(ParamEmpCode, "")
                .SetParameter("pIncludeTerminated", param.IncludeTerminated)
                .SetParameter("pTerminatedSinceDate", "1900-01-01")
                .SetParameter("pFromDate", param.FromDate)
                .SetParameter("pPage", param.Page)
                .SetParameter("pPageSize", param.PageSize)
                .SetParameter("pOnlyAnnualisedSalary", 0)
                .List<EmployeeBasicView>();

            foreach (var employeeView in result)
                PopulateUserDefinedFields(employeeView, param.UdfMetadataList, applyUserDefinedStructure);

            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, total);
        }


        /// <summary>
        /// This method returns employees defined in the view: iMediator_ClientImport_Employees
        /// </summary>
        /// <param name="periodEndDateFrom"></param>
        /// <param name="periodEndDateTo"></param>
        /// <param name="includeTerminated"></param>
        /// <param name="empCode"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public PagedObject<EmployeeTransactionSummaryView> GetEmployeeTransSummaryList(DateTime periodEndDateFrom, DateTime periodEndDateTo,
            bool? includeTerminated, string empCode, int page, int pageSize)
        {
            // The total counts terminated employees only when includeTerminated is true, as the
            // list does. An empty code counts all employees.
            int total = GetTotalRecEmpTransSummary(periodEndDateFrom, periodEndDateTo, empCode, includeTerminated);
            // A TOP clause is added only for a positive page size, for example 25 gives "TOP(25)
            // "; 0 or less gives no TOP text.
            string top = string.Empty;
            if (pageSize > 0)
                top = "TOP(" + pageSize.ToString() + ") ";

            string template = ResourceHelper.PvAPIEmployeeTransactionSummary;
            template = template.Replace("@Top", top);

            // Paging values and filters are bound by name; includeTerminated may be null here.
            var result = _session.CreateSQLQuery(template)
                .AddEntity(typeof(EmployeeTransactionSummaryView))
                .SetParameter(ParamEmpCode, empCode)
                .SetParameter("pFromDate", periodEndDateFrom)
                .SetParameter("pToDate", periodEndDateTo)
                .SetParameter("pIncludeTerminated", includeTerminated)
                .SetParameter("pPage", page)
                .SetParameter("pPageSize", pageSize)
                .List<EmployeeTransactionSummaryView>();

            // The mapper combines this page with the separately counted total.
            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, total);
        }

        /// <summary>
        /// This method gets the total records from employee with the filter for employees.
        /// </summary>
        /// <param name="periodEndDateFrom"></param>
        /// <param name="periodEndDateTo"></param>
        /// <param name="empCode"></param>
        /// <param name="includeTerminated"></param>
        /// <returns></returns>
        public int GetTotalRecEmpTransSummary(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode, bool? includeTerminated = false)
        {
            try
            {
                // The code variable is VARCHAR(8), so SQL Server cuts longer codes to 8
                // characters; an empty code matches every employee, and the period end date must
                // fall between the two dates inclusive.
                var result = _session.CreateSQLQuery(@"DECLARE @emp VARCHAR(8);
                                    set @emp = :pEmpCode;
                                    DECLARE @from VARCHAR(12);
                                    SET @from = :pFromDate;
                                    DECLARE @to VARCHAR(12);
                                    SET @to = :pToDate;

                                    SELECT count(*) AS [count] 
                                    FROM _ipvRBEmpTransactions  
                                    WHERE ([Employee Terminated] = 0 OR :pIncludeTerminated = 1) AND
		                                    ([Employee Code] = @emp OR  @emp  = '') AND
		                                    (( [Period End Date] >=  CONVERT(VARCHAR, @from, 111)) AND ( [Period End Date] <=  CONVERT(VARCHAR, @to, 111))) ")
                            .SetParameter(ParamEmpCode, empCode)
                            .SetParameter("pFromDate", periodEndDateFrom)
                            .SetParameter("pToDate", periodEndDateTo)
                            .SetParameter("pIncludeTerminated", includeTerminated)
                            .List<int>();

                // A count query returns one row; 0 is the fallback when nothing comes back.
                return result.Count > 0 ? result[0] : 0;
            }
            catch (Exception ex)
            {
                // The message is written to the console, then the original exception is rethrown
                // with its stack intact.
                Console.Write(ex.Message);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// IncludeStructuredUdf is always set to the flag, even on the early returns, while
        /// UserDefinedFieldsMetadata is only assigned when the flag is on and metadata exists.
        /// </summary>
        public static void PopulateUserDefinedFields(EmployeeView employee,
        List<UdfFieldMetadata> udfMetadataList, bool includeStructured = false)
        {
            employee.IncludeStructuredUdf = includeStructured;
            if (!includeStructured) return;
            if (udfMetadataList == null || udfMetadataList.Count == 0) return;

            // Parses the packed string into name-value pairs and then lines them up with the
            // metadata.
            var udfValues = ParseUdfString(employee.UserDefinedFields);
            employee.UserDefinedFieldsMetadata =
                BuildUserDefinedFieldViews(udfValues, udfMetadataList);
        }

        /// <summary>
        /// Same steps as the EmployeeView overload, for basic views.
        /// </summary>
        public static void PopulateUserDefinedFields(EmployeeBasicView employee,
            List<UdfFieldMetadata> udfMetadataList, bool includeStructured = false)
        {
            employee.IncludeStructuredUdf = includeStructured;
            if (!includeStructured) return;
            if (udfMetadataList == null || udfMetadataList.Count == 0) return;

            var udfValues = ParseUdfString(employee.UserDefinedFields);
            employee.UserDefinedFieldsMetadata =
                BuildUserDefinedFieldViews(udfValues, udfMetadataList);
        }
        /// <summary>
        /// Keys ignore case, and a later duplicate name overwrites an earlier one; null or empty
        /// input gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ParseUdfString(string udfString)
        {
            var result = new Dictionary<string, string>(
                StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(udfString)) return result;

            // Matches: FieldName="value with spaces" OR FieldName=value;
            foreach (Match m in Regex.Matches(udfString, @"([^;=]+)=(?:""([^""]*)""|([^;]*))", RegexOptions.None, TimeSpan.FromSeconds(5)))
            {
                // For example, Dept="Sales East";Grade= B ; gives Dept = "Sales East", kept as
                // quoted without trimming, and Grade = "B", trimmed; a segment without '=' is
                // skipped.
                var fieldName = m.Groups[1].Value.Trim();
                var fieldValue = m.Groups[2].Success
                    ? m.Groups[2].Value
                    : m.Groups[3].Value.Trim();

                // Names that trim to empty, as in " =x", are skipped.
                if (!string.IsNullOrEmpty(fieldName))
                    result[fieldName] = fieldValue;
            }
            return result;
        }

        /// <summary>
        /// Produces exactly one view per metadata entry, in metadata order; names missing from the
        /// values get an empty string, and values not named in the metadata are dropped.
        /// </summary>
        public static List<EmployeeUserDefinedFieldView> BuildUserDefinedFieldViews(
            Dictionary<string, string> udfValues,
            List<UdfFieldMetadata> udfMetadataList)
        {
            var result = new List<EmployeeUserDefinedFieldView>();

            foreach (var meta in udfMetadataList)
            {
                // The dictionary ignores case, so the metadata name "Dept" finds a packed value
                // stored as "DEPT".
                udfValues.TryGetValue(meta.FieldName, out string value);
                result.Add(new EmployeeUserDefinedFieldView
                {
                    PageName = meta.PageName,
                    FieldName = meta.FieldName,
                    FieldDescription = meta.FieldDescription,
                    FieldType = meta.FieldTypeName,
                    Value = value ?? string.Empty,
                    DisplayOrder = meta.FieldIndex
                });
            }
            return result;
        }

        /// <summary>
        /// When it is concluded from particular leave return date that employee has been taken decimal part of a day leave different from his hour p/day 
        /// then onwards leave balances would make sense.
        /// </summary>
        /// <param name="empLeaves"></param>
        private static void RoundingUpdate(IEnumerable<EmployeeLeaveView> empLeaves)
        {
            // Views without a leave collection pass null, which is ignored.
            if (empLeaves == null) return;

            foreach (var leave in empLeaves)
            {
                // Each nullable field is rounded only when set, so nulls stay null rather than
                // becoming 0.
                if (leave.PostEntHours != null)
                    leave.PostEntHours = Math.Round(leave.PostEntHours.Value, 4);
                if (leave.PostProHours != null)
                    leave.PostProHours = Math.Round(leave.PostProHours.Value, 4);
                if (leave.CurrentAccrualHours != null)
                    leave.CurrentAccrualHours = Math.Round(leave.CurrentAccrualHours.Value, 4);
                if (leave.PreEntHours != null)
                    leave.PreEntHours = Math.Round(leave.PreEntHours.Value, 4);
                if (leave.TakenHours != null)
                    leave.TakenHours = Math.Round(leave.TakenHours.Value, 4);
                if (leave.Pre78EntHours != null)
                    leave.Pre78EntHours = Math.Round(leave.Pre78EntHours.Value, 4);
                if (leave.PostEntDays != null)
                    leave.PostEntDays = Math.Round(leave.PostEntDays.Value, 4);
                if (leave.PostProDays != null)
                    leave.PostProDays = Math.Round(leave.PostProDays.Value, 4);
                if (leave.PreEntDays != null)
                    leave.PreEntDays = Math.Round(leave.PreEntDays.Value, 4);
                if (leave.Pre78EntDays != null)
                    leave.Pre78EntDays = Math.Round(leave.Pre78EntDays.Value, 4);
            }
        }
    }
}
