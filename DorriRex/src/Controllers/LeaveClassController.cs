/*
 * Serves paged leave classes per company id through LeaveClassManager, which runs on a payroll
 * NHibernate session opened in the constructor. The standard IDisposable pattern rolls back any
 * active transaction and closes the session. After disposal, the manager is null.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Diagnostics.CodeAnalysis;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    [ExcludeFromCodeCoverage]
    public class LeaveClassController : IDisposable
    {
        private readonly ValbedorDbContext ValbedorDbContext;
        private readonly ISessionFactory ValbedorContext;
        private LeaveClassManager _leaveClassManager;
        private readonly ISession Session;
        private bool _disposed = false;

        public LeaveClassManager LeaveClassManager 
        { 
            get 
            { 
                return _leaveClassManager; 
            } 
            private set 
            { 
                _leaveClassManager = value; 
            } 
        }

        /// <summary>
        /// Opens no session, so LeaveClassManager stays null and GetLeaveClasses throws.
        /// </summary>
        public LeaveClassController()
        {
        }

        public LeaveClassController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            LeaveClassManager = new LeaveClassManager(Session);
        }
        /// <summary>
        /// Guarded by _disposed so it runs once. GetCurrentTransaction may be null, which is
        /// checked before the rollback. Pending work is rolled back, never committed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing)
                {
                    if(Session != null)
                    {
                        var currTransaction = Session.GetCurrentTransaction();
                        if(currTransaction != null && currTransaction.IsActive)
                        {
                            currTransaction.Rollback();
                        }
                        Session.Close();
                        Session.Dispose();              
                    }
                    LeaveClassManager = null;
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
             Dispose(true);        
             GC.SuppressFinalize(this);
        }

        /// <summary>
        /// coId and the optional leaveType filter are passed to the manager unchanged, and a null
        /// leaveType is passed as null.
        /// </summary>
        public PagedObject<LeaveClassView> GetLeaveClasses(int page, int pageSize, int coId, string leaveType = null)
        {
            return LeaveClassManager.GetLeaveClasses(page, pageSize, coId, leaveType);
        }
    }
}
