/*
 * Answers two audit-log questions for one employee: the latest changes, and whether the employee
 * exists. It does this by delegating to a manager bound to a session this controller opens.
 * Disposal follows the standard dispose pattern with a flag, so repeated Dispose calls release the
 * session only once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DorriRex.Managers;
using NHibernate;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    [ExcludeFromCodeCoverage]
    public class AuditLogsController : IDisposable
    {
        /// <summary>
        /// Throw exceptions that would come from Manager rather than Controller
        /// </summary>
        public AuditLogsManager AuditLogsManager { get; private set; }
        
        /// <summary>
        /// Shared with the manager; it stays null after the parameterless constructor, which the
        /// null check in Dispose allows for.
        /// </summary>
        private readonly NHibernate.ISession Session;
        private bool _disposed;
        
        public AuditLogsController()
        {
        }
        
        public AuditLogsController(ValbedorDbContext valbedorDbContext)
        {
            // The factory is held only in a local, so nothing in this class can close it later;
            // only the session is tracked.
            var valbedorContext = DorriRex.Utils.Helper.CreatePayrollSession(valbedorDbContext);
            Session = valbedorContext.OpenSession();
            AuditLogsManager = new AuditLogsManager(Session);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose returns here, so Close and Dispose are not called twice on the same
            // session.
            if (_disposed)
                return;

            // With disposing false only the flag is set; within this class the only call passes
            // true.
            if (disposing)
            {
                // Dispose managed resources
                if (Session != null)
                {
                    var transaction = Session.GetCurrentTransaction();
                    if (transaction != null && transaction.IsActive)
                    {
                        transaction.Rollback();
                    }
                    Session.Close();
                    Session.Dispose();
                }

                AuditLogsManager = null;
            }

            _disposed = true;
        }
        
        public AuditLogLastChangesView GetLastChanges(string employeeId)
        {
            return AuditLogsManager.GetLastChanges(employeeId);
        }

        public bool EmployeeExists(string employeeId)
        {
            return AuditLogsManager.EmployeeExists(employeeId);
        }
    }
}
