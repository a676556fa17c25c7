using System;
using System.Diagnostics.CodeAnalysis;
using DorriRex.Managers;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Implements the standard dispose pattern; the _disposed flag makes repeated Dispose calls
    /// harmless.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PayRateHistoryController : IDisposable
    {
        /// <summary>
        /// Throw exceptions that would come from Manager rather than Controller
        /// </summary>
        public PayRateHistoryManager PayRateHistoryManager { get; private set; }
        
        private readonly NHibernate.ISession Session;
        private bool _disposed;
        
        /// <summary>
        /// With no session the manager stays null and every query throws NullReferenceException.
        /// </summary>
        public PayRateHistoryController()
        {
        }
        
        /// <summary>
        /// The session factory is kept only as a local, so Dispose closes the session but not the
        /// factory.
        /// </summary>
        public PayRateHistoryController(ValbedorDbContext valbedorDbContext)
        {
            var valbedorContext = DorriRex.Utils.Helper.CreatePayrollSession(valbedorDbContext);
            Session = valbedorContext.OpenSession();
            PayRateHistoryManager = new PayRateHistoryManager(Session);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Managed objects are touched only on the explicit path; on a finalizer call they
                // may already be collected.
                if (disposing)
                {
                    // Dispose managed resources
                    if (Session != null)
                    {
                        // GetCurrentTransaction can return null when no transaction was begun, so
                        // the null check is needed before reading IsActive.
                        var transaction = NHibernate.SessionExtensions.GetCurrentTransaction(Session); // get current transaction
                        if (transaction != null && transaction.IsActive)
                        {
                            transaction.Rollback();
                        }
                        Session.Close();
                        Session.Dispose();
                    }

                    PayRateHistoryManager = null;
                }

                // Set even when disposing is false so cleanup never runs twice.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // No finalizer work remains after an explicit dispose.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Get paginated rate history for all employees
        /// </summary>
        /// <param name="page">Page number (1-based)</param>
        /// <param name="pageSize">Number of records per page</param>
        /// <param name="employeeCode">Optional employee code filter</param>
        /// <param name="effectiveFrom">Optional effective from date filter</param>
        /// <param name="effectiveTo">Optional effective to date filter</param>
        /// <returns>Paginated rate history records</returns>
        public PagedObject<PayRateHistoryView> GetPayRateHistory(int page, int pageSize, string employeeCode = null, 
            DateTime? effectiveFrom = null, DateTime? effectiveTo = null)
        {
            return PayRateHistoryManager.GetPayRateHistory(page, pageSize, employeeCode, effectiveFrom, effectiveTo);
        }
        
        /// <summary>
        /// Get rate history for a specific employee by code with pagination
        /// </summary>
        /// <param name="page">Page number (1-based)</param>
        /// <param name="pageSize">Number of records per page</param>
        /// <param name="employeeCode">Employee code required for filtering</param>
        /// <param name="effectiveFrom">Optional effective from date filter</param>
        /// <param name="effectiveTo">Optional effective to date filter</param>
        /// <returns>Paginated rate history records for the specific employee</returns>
        public PagedObject<PayRateHistoryView> GetPayRateHistoryByCode(int page, int pageSize, string employeeCode, 
            DateTime? effectiveFrom = null, DateTime? effectiveTo = null)
        {
            // A null or empty code short-circuits to an empty page with a total of 0 instead of
            // running the unfiltered query, which would return every employee's history. For
            // example, page 2 with pageSize 20 still returns an empty page with 0 records.
            if (string.IsNullOrEmpty(employeeCode))
            {
                return WebUtils.Utils.PagedListMapper.NHibernateListToPagedObject(new System.Collections.Generic.List<PayRateHistoryView>(), page, pageSize, 0);
            }
            
            return PayRateHistoryManager.GetPayRateHistory(page, pageSize, employeeCode, effectiveFrom, effectiveTo);
        }
    }
}
