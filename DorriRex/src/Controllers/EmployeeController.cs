/*
 * Wraps an EmployeeManager for employee, leave and deleted-employee queries. Most methods forward
 * their arguments unchanged and add the stored ValbedorDbContext where the manager accepts it. The
 * constructor that takes a context builds a payroll session factory and a common session factory
 * from it. It opens one session on each and gives only the payroll session to the manager; the
 * common session is held but not passed on here. Callers must use that constructor before any
 * query, then call Dispose to roll back open transactions and close both sessions.
 */
using System;
using System.Collections.Generic;
using WebApiViewModels.ViewModels;
using DorriRex;
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Utils;
using WebApiViewModels.PayrollViewModels;
using NHibernate;
using NHibernate.Util;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Facade over EmployeeManager. A controller built with the constructor that takes a context
    /// owns two open sessions, one for payroll and one for common data, until Dispose is called.
    /// </summary>
    public class EmployeeController : System.IDisposable
    {
        #region PrivateVariables
        /// <summary>
        /// Source for both session factories and passed through to the manager calls that accept
        /// it; null when the parameterless constructor is used.
        /// </summary>
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public ISessionFactory CommonContext;
        public EmployeeManager EmployeeManager;
        /// <summary>
        /// Payroll session shared by EmployeeManager and IsEmployeeExist; being readonly, it stays
        /// referenced after Dispose closes it.
        /// </summary>
        public readonly ISession Session;
        public readonly ISession CommonSession;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every field null, so Dispose skips both sessions and any query method throws a
        /// NullReferenceException on the null EmployeeManager or Session.
        /// </summary>
        public EmployeeController()
        {
            
        }
        public EmployeeController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            // Order matters: each session is opened from the factory created just above it, and
            // the manager is created last so it receives an already open payroll session.
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            CommonContext = Helper.CreateCommonSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            EmployeeManager = new EmployeeManager(Session);
        }
#endregion
        #region Dispose
        /// <summary>
        /// Rolls back any transaction still active on each session, so uncommitted work is
        /// discarded rather than left pending, then closes and disposes that session. Setting
        /// EmployeeManager to null makes later query calls fail instead of reaching a closed
        /// session.
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }

                Session.Close();
                Session.Dispose();
            }

            if (CommonSession != null)
            {
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }

                CommonSession.Close();
                CommonSession.Dispose();
            }

            EmployeeManager = null;
        }
#endregion

        /// <summary>
        /// Defaults to the first page of 1000 rows; page and pageSize are passed unchanged to the
        /// manager, which does the paging.
        /// </summary>
        public PagedObject<EmployeeLeaveView> GetEmployeesLeave(bool includeTerminated = false, DateTime? terminatedSince = null, int page = 1, int pageSize = 1000)
        {
            return EmployeeManager.GetEmployeesLeave(includeTerminated, terminatedSince, page, pageSize, ValbedorDbContext);
        }

        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode)
        {
            return EmployeeManager.GetEmployeeLeave(empCode, ValbedorDbContext);
        }

        /// <summary>
        /// The three GetEmployeeLeave overloads each add one more filter argument (employee, then
        /// leave type, then leave code) and map to the manager overload taking the same arguments
        /// plus the context.
        /// </summary>
        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode, string leaveType)
        {
            return EmployeeManager.GetEmployeeLeave(empCode, leaveType, ValbedorDbContext);
        }

        public List<EmployeeLeaveView> GetEmployeeLeave(string empCode, string leaveType, string leaveCode)
        {
            return EmployeeManager.GetEmployeeLeave(empCode, leaveType, leaveCode, ValbedorDbContext);
        }

        public List<EmployeeLeaveBalanceChangesSinceView> GetEmployeeLeaveChangedSince(string empCode, DateTime? changedSince)
        {
            return EmployeeManager.GetEmployeeLeaveChangedSince(empCode, changedSince, ValbedorDbContext);
        }

        /// <summary>
        /// payFrequency defaults to an empty string rather than null, and pageSize defaults to 100
        /// rather than the 1000 used by the employee listings.
        /// </summary>
        public PagedObject<EmployeeLeaveBalanceSummaryChangedSinceView> GetEmployeeLeaveBalancesChangedSince(DateTime changedSince, string payFrequency = "", int page = 1, int pageSize = 100)
        {
            return EmployeeManager.GetEmployeeLeaveBalancesChangedSince(changedSince, payFrequency, page, pageSize, ValbedorDbContext);
        }

        /// <summary>
        /// The empCodes array is handed over as is, so an empty or null array reaches the manager
        /// unchanged.
        /// </summary>
        public PagedObject<EmployeesLeaveBalanceView> GetEmployeesLeaveBalances(string[] empCodes, int page = 1, int pageSize = 100)
        {
            return EmployeeManager.GetEmployeesLeaveBalances(empCodes, page, pageSize, ValbedorDbContext);
        }

        /// <summary>
        /// Forwards to GetEmpLeaveForecasts; a null byDate is passed through rather than replaced
        /// here.
        /// </summary>
        public List<EmployeeLeaveForecastView> GetEmployeeLeaveForecasts(string empCode, DateTime? byDate)
        {
            return EmployeeManager.GetEmpLeaveForecasts(empCode, byDate, ValbedorDbContext);
        }

        public List<EmployeeLeaveForecastView> GetEmployeeLeaveForecastsList(string empCode, List<DateTime> byDates,string leaveType, string leaveCode = null)
        {
            return EmployeeManager.GetEmpLeaveForecastsList(empCode, byDates, leaveType, leaveCode, ValbedorDbContext);
        }

        /// <summary>
        /// leaveCode sits before the context in the forecast list call but after it here, matching
        /// this manager method's parameter order.
        /// </summary>
        public List<EmployeeUnpaidLeaveBalanceView> GetEmployeeUnpaidLeaveBalances(string empCode, List<EmployeeLeaveValidationRequestApiView> byDates,string leaveType, string leaveCode = null)
        {
            return EmployeeManager.GetEmpUnpaidLeaveBalances(empCode, byDates, leaveType, ValbedorDbContext, leaveCode);
        }

        /// <summary>
        /// The manager takes terminatedSince third, ahead of page and pageSize, although it is the
        /// fifth parameter here. onlyAnnualisedSalary and isEss default to false rather than null,
        /// while includeTerminated defaults to null.
        /// </summary>
        public PagedObject<EmployeeView> GetEmployeesChangedSince(DateTime? changedSince = null, bool? includeTerminated = null, int page = 1, int pageSize = 1000, DateTime? terminatedSince = null, bool? onlyAnnualisedSalary = false, bool? isEss = false, bool applyUserDefinedStructure = false)
        {
            return EmployeeManager.GetEmployeesChangedSince(changedSince, includeTerminated, terminatedSince, page, pageSize, onlyAnnualisedSalary, isEss, ValbedorDbContext, applyUserDefinedStructure);
        }

        public PagedObject<EmployeeBasicView> GetEmployeesBasicChangedSince(DateTime? changedSince = null, bool? includeTerminated = null, int page = 1, int pageSize = 1000, bool applyUserDefinedStructure = false)
        {
            // Unlike the full-view queries, this call does not receive ValbedorDbContext.
            return EmployeeManager.GetEmployeesBasicChangedSince(changedSince, includeTerminated, page, pageSize, applyUserDefinedStructure);
        }

        /// <summary>
        /// Only the full EmployeeView lookup gets the context; GetEmployeeBasic below does not.
        /// </summary>
        public EmployeeView GetEmployee(string empCode, bool applyUserDefinedStructure = false)
        {
            return EmployeeManager.GetEmployee(empCode, ValbedorDbContext, applyUserDefinedStructure);
        }

        public EmployeeBasicView GetEmployeeBasic(string empCode, bool applyUserDefinedStructure = false)
        {
            return EmployeeManager.GetEmployeeBasic(empCode, applyUserDefinedStructure);
        }

        /// <summary>
        /// Here includeTerminated defaults to false, whereas the changed-since listings leave it
        /// null.
        /// </summary>
        public PagedObject<EmployeeBasicView> GetEmployeesBasic(bool? includeTerminated = false, DateTime? fromDate = null, int page = 1, int pageSize = 1000, bool applyUserDefinedStructure = false)
        {
            return EmployeeManager.GetEmployeesBasic(includeTerminated, fromDate, page, pageSize, applyUserDefinedStructure);
        }

        public PagedObject<EmployeeView> GetEmployees(bool? includeTerminated = false, DateTime? fromDate = null, int page = 1, int pageSize = 1000, bool? onlyAnnualisedSalary = false, bool applyUserDefinedStructure = false)
        {
            return EmployeeManager.GetEmployees(includeTerminated, fromDate, page, pageSize, onlyAnnualisedSalary, ValbedorDbContext, applyUserDefinedStructure);
        }

        /// <summary>
        /// Neither detail call receives the context.
        /// </summary>
        public PagedObject<EmployeeDetailView> GetEmployeesDetail(int page = 1, int pageSize = 1000)
        {
            return EmployeeManager.GetEmployeesDetail(page, pageSize);
        }
        public EmployeeDetailView GetEmployeeDetail(string empCode)
        {
            return EmployeeManager.GetEmployeeDetail(empCode);
        }

        /// <summary>
        /// Checks existence with a parameterised SQL query on the payroll session directly rather
        /// than through EmployeeManager. All matching rows are loaded and FirstOrNull takes the
        /// first or null, so the result is true when at least one row has that code and false when
        /// none does.
        /// </summary>
        public bool IsEmployeeExist(string empCode)
        {
            var emps = Session.CreateSQLQuery("SELECT * FROM _iptblEmployee WHERE cEmpCode = :pEmpCode")
                .SetParameter("pEmpCode", empCode)
                .List();
            var emp = emps.FirstOrNull();
            return emp != null;
        }

        /// <summary>
        /// Unlike the other paged calls, page and pageSize have no defaults here, and
        /// includeTerminated may be null.
        /// </summary>
        public PagedObject<EmployeeTransactionSummaryView> GetEmployeeTransSummary(DateTime periodEndDateFrom, DateTime periodEndDateTo, bool? includeTerminated, string empCode, int page, int pageSize)
        {
            return EmployeeManager.GetEmployeeTransSummaryList(periodEndDateFrom, periodEndDateTo, includeTerminated, empCode, page, pageSize);
        }

        public EmployeeCheckView GetEmployeeStatus(string empcode)
        {
            return EmployeeManager.GetEmployeeStatus(empcode);
        }

        /// <summary>
        /// The deleted-employee lookups take neither the context nor paging arguments.
        /// </summary>
        public List<DeletedEmployeesView> GetEmployeesDeletedSince(DateTime deletedSince)
        {
            return EmployeeManager.GetEmployeesDeletedSince(deletedSince);
        }

        public DeletedEmployeesView GetDeletedEmployee(string empCode)
        {
            return EmployeeManager.GetDeletedEmployee(empCode);
        }

    }
}
