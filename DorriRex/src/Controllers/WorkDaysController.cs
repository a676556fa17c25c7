/*
 * Opens one payroll-database session for the controller's lifetime and passes it to the manager
 * that works out an employee's work days and hours between two dates. Dispose must run after use;
 * it rolls back an active transaction and then closes the session.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// An employee's work days and hours between two dates, from the work pattern. The session is
    /// opened in the constructor, so Dispose must be called.
    /// </summary>
    public class WorkDaysController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public WorkDaysManager WorkDaysManager;
        public readonly ISession Session;

        public WorkDaysController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            WorkDaysManager = new WorkDaysManager(Session);
        }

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
            // After this, GetEmployeeWorkDays throws a NullReferenceException.
            WorkDaysManager = null;
        }

        public EmployeeWorkDaysView GetEmployeeWorkDays(string empCode, DateTime startDate, DateTime endDate)
        {
            // Nothing is checked here; the employee code and both dates reach the manager exactly
            // as given.
            return WorkDaysManager.GetEmpWorkDays(empCode, startDate, endDate);
        }
    }
}
