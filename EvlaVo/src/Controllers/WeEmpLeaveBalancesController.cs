/*
 * Reads leave data through WeEmpLeaveBalancesManager: the list of employees with leave, and the
 * leave balances of one employee by code. The constructor opens a dedicated NHibernate session for
 * the manager. Because the class does not declare IDisposable, Dispose must be called explicitly
 * to release that session.
 */
using System.Collections.Generic;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using WebApiViewModels.FenteVikPayrollViewModels;
using EvlaVo.Managers;
using WebApiViewModels.PayrollViewModels;

namespace EvlaVo.Controllers
{
    public class WeEmpLeaveBalancesController 
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext;
        public WeEmpLeaveBalancesManager weEmpLeaveBalancesManager;
        public readonly ISession Session;

        /// <summary>
        /// Factory, session and manager are created in this order because each one needs the one
        /// before it.
        /// </summary>
        public WeEmpLeaveBalancesController(FenteVikDbContext weDbContext)
        {
            this.WeDbContext = weDbContext;
            this.WeContext = WeHelper.CreateSessionFactory(this.WeDbContext);
            this.Session = this.WeContext.OpenSession();
            this.weEmpLeaveBalancesManager = new WeEmpLeaveBalancesManager(this.Session);
        }

        /// <summary>
        /// Rolls back any active transaction before closing the session, then closes the factory
        /// and clears both the factory and manager fields.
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            weEmpLeaveBalancesManager = null;
        }

        /// <summary>
        /// Get leave employees.
        /// </summary>
        /// <returns>List of WeEmployeeBasicView</returns>
        public List<WeEmployeeBasicView> GetWeLeaveEmployees()
        {                        
            return weEmpLeaveBalancesManager.GetWeLeaveEmployees();
        }
               
        /// <summary>
        /// Passes empCode to the manager unchanged and returns its list as is.
        /// </summary>
        public List<EmployeeLeaveForecastView> GetWeEmpLeaveBalances(string empCode)
        { 
            return weEmpLeaveBalancesManager.GetWeEmpLeaveBalances(empCode);
        }

    }
}
