/*
 * Reports which country the payroll database is set up for, as a string produced by a manager
 * reading through this controller's session. The context constructor opens that session. Dispose
 * must be called explicitly, since the class is not IDisposable, and it rolls back any active
 * transaction and closes the session.
 */
using DorriRex;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using SbrConnectUtilsLib.Utils;
using WebApiViewModels.AuthenticationViewModels;
using WebApiViewModels.SbrViewModels;
using SbrConnectUtilsLib;

namespace DorriRex.Controllers
{
    public class PayrollDatabaseCountryController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayrollDatabaseCountryManager payrollDbCountryManager;
        /// <summary>
        /// Stays null after the parameterless constructor, which is why Dispose tests it before
        /// use.
        /// </summary>
        public readonly ISession Session;



        public PayrollDatabaseCountryController()
        {

        }

        public PayrollDatabaseCountryController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            payrollDbCountryManager = new PayrollDatabaseCountryManager(Session);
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

            payrollDbCountryManager = null;
        }

        /// <summary>
        /// Takes no arguments; the country comes from the database this session points at.
        /// </summary>
        public string GetPayrollDbCountry()
        {
            return payrollDbCountryManager.GetPayrollCountry();
        }


    }
}
