/*
 * Returns employee code changes since a given time through EmployeeCodesManager, which runs on a
 * payroll NHibernate session opened when the controller is built. Dispose rolls back any active
 * transaction and closes that session.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Controllers
{
    public class EmployeeCodeController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public EmployeeCodesManager employeeCodesManager;
        public readonly ISession Session;

        /// <summary>
        /// Leaves the session and manager null, so GetChangedEmployeeCodes would throw, and Dispose
        /// does nothing apart from clearing the manager.
        /// </summary>
        public EmployeeCodeController()
        {
        }

        public EmployeeCodeController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            employeeCodesManager = new EmployeeCodesManager(Session);
        }       

        /// <summary>
        /// Must be called explicitly, since the class is not IDisposable. Any transaction still
        /// active is rolled back rather than committed.
        /// </summary>
        public void Dispose()
        {
            if(Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            employeeCodesManager = null;
        }

        public List<EmployeeCodeChangesView> GetChangedEmployeeCodes(DateTime changedSince)
        {
            return employeeCodesManager.GetEmployeeCodes(changedSince);
        }
    }
}
