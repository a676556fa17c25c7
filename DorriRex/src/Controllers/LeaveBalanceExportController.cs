/*
 * Reads leave balances for export and records which balances were exported, using
 * LeaveBalanceExportManager. The manager runs on a payroll NHibernate session opened in the
 * constructor. Dispose rolls back any active transaction and closes that session. All fields are
 * public and mutable.
 */
namespace DorriRex.Controllers
{
    using System;
    using System.Collections.Generic;
    using DorriRex.Managers;
    using NHibernate;
    using WebApiViewModels.PayrollViewModels;
    using DorriRex.Utils;

    public class LeaveBalanceExportController
    {
        public readonly ValbedorDbContext _valbedorDbContext;
        public ISessionFactory _valbedorContext;
        public LeaveBalanceExportManager _leaveBalanceExportManager;
        public readonly ISession _session;

        public LeaveBalanceExportController(ValbedorDbContext valbedorDbContext)
        {
            _valbedorDbContext = valbedorDbContext;
            _valbedorContext = Helper.CreatePayrollSession(_valbedorDbContext);
            _session = _valbedorContext.OpenSession();

            _leaveBalanceExportManager = new LeaveBalanceExportManager(_session);
        }

        /// <summary>
        /// Not IDisposable, so callers must invoke this themselves. Later calls hit the nulled
        /// manager and throw.
        /// </summary>
        public void Dispose()
        {
            if (_session != null)
            {
                if (_session.Transaction.IsActive)
                {
                    _session.Transaction.Rollback();
                }
                _session.Close();
                _session.Dispose();
            }

            _leaveBalanceExportManager = null;
        }

        /// <summary>
        /// Only stores a pick-up record through the manager; the arguments are passed through
        /// unchanged.
        /// </summary>
        public void InsertNewLeaveBalancesExported(int EmployeeId, int LeaveTypeId, int LeaveClassId, DateTime PickedUp, int ExternalAppLeavePickedUpId)
        {
            _leaveBalanceExportManager.InsertNewLeaveBalancesExported(EmployeeId, LeaveTypeId, LeaveClassId, PickedUp, ExternalAppLeavePickedUpId);
        }

        /// <summary>
        /// SPMPInteg and eopOnly default to false and are passed unchanged to the manager. eopOnly
        /// accepts null as well.
        /// </summary>
        public List<LeaveBalanceExportView> GetLeaveBalanceExportList(DateTime fromDate, bool SPMPInteg = false, bool? eopOnly = false)
        {
            return _leaveBalanceExportManager.GetLeaveBalancesForExport(fromDate, SPMPInteg, eopOnly);
        }
    }
}
