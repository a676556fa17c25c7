/*
 * Serves paged RDO types and employee RDO balances through EmployeeRdoManager on a payroll
 * NHibernate session that the controller owns. The session is opened in the constructor, used by
 * every query, and released by the standard IDisposable pattern.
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
    public class EmployeeRdoController : IDisposable
    {
        private EmployeeRdoManager _employeeRdoManager;
        private readonly ISession Session;        
        private bool _disposed = false;

        public EmployeeRdoManager EmployeeRdoManager 
        { 
            get 
            { 
                return _employeeRdoManager; 
            } 
            private set 
            { 
                _employeeRdoManager = value; 
            } 
        }

        /// <summary>
        /// Leaves Session and the manager null, so the query methods throw NullReferenceException.
        /// </summary>
        public EmployeeRdoController()
        {
        }
        
        public EmployeeRdoController(ValbedorDbContext valbedorDbContext)
        {                       
            var sessionFactory = Helper.CreatePayrollSession(valbedorDbContext);
            Session = sessionFactory.OpenSession();
            EmployeeRdoManager = new EmployeeRdoManager(Session);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls harmless. Cleanup only runs when disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing)
                {
                    if(Session != null)
                    {     
                        // GetCurrentTransaction can return null when no transaction was begun, so
                        // it is checked before IsActive. Active work is rolled back, not
                        // committed.
                        var currTransaction = Session.GetCurrentTransaction();
                        if(currTransaction != null && currTransaction.IsActive)
                        {
                            currTransaction.Rollback();
                        }
                        Session.Close();
                        Session.Dispose();                         
                    }

                    EmployeeRdoManager = null;
                }
                _disposed = true;
            }      
        }

        /// <summary>
        /// Once called, the manager is null and the query methods throw.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);        
            GC.SuppressFinalize(this);
        }

        public PagedObject<RdoView> GetRDOTypes(int page, int pageSize)
        {
            return EmployeeRdoManager.GetRDOTypes(page, pageSize);
        }

        /// <summary>
        /// A null employeeCode is passed straight to the manager, which decides how it filters.
        /// </summary>
        public PagedObject<EmployeeRdoBalanceView> GetEmployeeRDOBalances(int page, int pageSize, string employeeCode = null)
        {
            return EmployeeRdoManager.GetEmployeeRDOBalances(page, pageSize, employeeCode);
        }
    }      
}
