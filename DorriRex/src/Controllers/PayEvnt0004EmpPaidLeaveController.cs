/*
 * Lists paid-leave entries for one income stream by passing its integer id to a manager that
 * queries through this controller's session. The context constructor builds a factory, opens the
 * session and creates the manager in that order. Dispose must be called explicitly, as the class
 * is not IDisposable.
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
    public class PayEvnt0004EmpPaidLeaveController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0004EmpPaidLeaveManager PayEvnt0004EmpPaidLeaveManager;
        /// <summary>
        /// Readonly, so the session opened in the constructor is the only one this instance ever
        /// holds, and Dispose cannot reopen it.
        /// </summary>
        public readonly ISession Session;

        public PayEvnt0004EmpPaidLeaveController()
        {
        }

        public PayEvnt0004EmpPaidLeaveController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0004EmpPaidLeaveManager = new PayEvnt0004EmpPaidLeaveManager(Session);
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

            PayEvnt0004EmpPaidLeaveManager = null;
        }

        /// <summary>
        /// The id goes to the manager unchanged, with no range check here; after Dispose this
        /// throws NullReferenceException.
        /// </summary>
        public List<PayEvnt0004EmpPaidLeaveView> GetPayEvnt0004EmpPaidLeaveList(int idStp2PayEvntEmpIncomeStream)
        {
            return PayEvnt0004EmpPaidLeaveManager.GetPayEvnt0004EmpPaidLeaveList(idStp2PayEvntEmpIncomeStream);
        }
    }
}
