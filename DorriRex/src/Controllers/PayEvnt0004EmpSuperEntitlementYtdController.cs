/*
 * Loads year-to-date super entitlement entries for one employee record id through a manager that
 * shares this controller's session. Unlike the other controllers here, its Dispose also closes and
 * disposes the session factory built in the constructor. Each instance therefore owns both the
 * factory and the session and releases them in that order.
 */
using DorriRex;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using SbrConnectUtilsLib.Utils;
using WebApiViewModels.AuthenticationViewModels;
using WebApiViewModels.SbrViewModels;
using SbrConnectUtilsLib;

namespace DorriRex.Controllers
{
    public class PayEvnt0004EmpSuperEntitlementYtdController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0004EmpSuperEntitlementYtdManager PayEvnt0004EmpSuperEntitlementYtdManager;
        public readonly ISession Session;

        public PayEvnt0004EmpSuperEntitlementYtdController()
        {

        }

        public PayEvnt0004EmpSuperEntitlementYtdController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0004EmpSuperEntitlementYtdManager = new PayEvnt0004EmpSuperEntitlementYtdManager(Session);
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

            // The session is closed first and the factory second, because the session was opened
            // from this factory.
            if (ValbedorContext != null)
            {
                ValbedorContext.Close();
                ValbedorContext.Dispose();
            }

            PayEvnt0004EmpSuperEntitlementYtdManager = null;
        }

        /// <summary>
        /// The id names an employee within a pay event, not an income stream as in the paid-leave
        /// and salary-sacrifice lookups.
        /// </summary>
        public List<PayEvnt0004EmpSuperEntitlementYtdView> GetPayEvnt0004EmpSuperEntitlementYtdList(int idStp2PayEvntEmp)
        {
            return PayEvnt0004EmpSuperEntitlementYtdManager.GetPayEvnt0004EmpSuperEntitlementYtdList(idStp2PayEvntEmp);
        }
    }
}
