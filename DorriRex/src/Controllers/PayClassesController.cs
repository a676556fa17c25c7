/*
 * Serves paged pay classes and looks up a single pay class by code through PayClassesManager. The
 * manager uses a payroll NHibernate session created in the constructor. The IDisposable pattern
 * rolls back any open transaction, closes the session and clears the manager.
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
    public class PayClassesController : IDisposable
    {
        private readonly ValbedorDbContext ValbedorDbContext;
        private readonly ISessionFactory ValbedorContext;
        private PayClassesManager _payClassesManager;
        private readonly ISession Session;
        private bool _disposed = false;

        public PayClassesManager PayClassesManager 
        { 
            get 
            { 
                return _payClassesManager; 
            } 
            private set 
            { 
                _payClassesManager = value; 
            } 
        }

        /// <summary>
        /// Creates no session or manager, so both query methods would throw.
        /// </summary>
        public PayClassesController()
        {
        }
        
        public PayClassesController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayClassesManager = new PayClassesManager(Session);
        }

        /// <summary>
        /// Runs cleanup once thanks to _disposed. The current transaction may be null and is
        /// checked first. Active transactions are rolled back rather than saved.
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
                    PayClassesManager = null;
                }
                _disposed = true;
            }      
        }

        public void Dispose()
        {
            Dispose(true);        
            GC.SuppressFinalize(this);
        }

        public PagedObject<PayClassView> GetPayClasses(int page, int pageSize)
        {
            return PayClassesManager.GetPayClasses(page, pageSize);
        }

        /// <summary>
        /// The code is handed to the manager as is; what comes back for an unknown code is decided
        /// by the manager.
        /// </summary>
        public PayClassView GetPayClassByCode(string code)
        {
            return PayClassesManager.GetPayClassByCode(code);
        }
    }
}
