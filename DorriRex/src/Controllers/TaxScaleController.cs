/*
 * Serves paged tax scales, optionally for one financial year, through TaxScaleManager. Unlike the
 * payroll controllers, the session comes from Helper.CreateCommonSession. The session is opened in
 * the constructor and released by the IDisposable pattern, which rolls back any open transaction
 * first.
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
    public class TaxScaleController : IDisposable
    {
        private TaxScaleManager _taxScaleManager;
        private readonly ISession Session;
        private bool _disposed = false;

        public TaxScaleManager TaxScaleManager 
        { 
            get 
            { 
                return _taxScaleManager; 
            } 
            private set 
            { 
                _taxScaleManager = value; 
            } 
        }

        /// <summary>
        /// Leaves TaxScaleManager null, so GetTaxScales throws.
        /// </summary>
        public TaxScaleController()
        {
        }
        
        public TaxScaleController(ValbedorDbContext valbedorDbContext)
        {
            // Uses the common session factory, not the payroll one used by the other controllers.
            var sessionFactory = Helper.CreateCommonSession(valbedorDbContext);
            Session = sessionFactory.OpenSession(); 
            TaxScaleManager = new TaxScaleManager(Session);
        }

        /// <summary>
        /// The _disposed flag stops a second run. A null current transaction is allowed, and active
        /// ones are rolled back.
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
                    TaxScaleManager = null;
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
        /// A null financialYear is passed to the manager unchanged, and the manager decides what it
        /// means.
        /// </summary>
        public PagedObject<TaxScaleView> GetTaxScales(int page, int pageSize, int? financialYear = null)
        {
            return TaxScaleManager.GetTaxScales(page, pageSize, financialYear);
        }
    }
}
