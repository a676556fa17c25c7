/*
 * Fetches the Rfb rows for one pay event id through a manager that shares this controller's
 * NHibernate session. Callers construct it with a database context, run their query and then call
 * Dispose themselves, since the class is not IDisposable. Dispose rolls back an active
 * transaction, closes the session and clears the manager.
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
    public class PayEvnt0004EmpRfbController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0004EmpRfbManager PayEvnt0004EmpRfbManager;
        public readonly ISession Session;

        public PayEvnt0004EmpRfbController()
        {
        }

        public PayEvnt0004EmpRfbController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0004EmpRfbManager = new PayEvnt0004EmpRfbManager(Session);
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

            PayEvnt0004EmpRfbManager = null;
        }

        /// <summary>
        /// Keyed by a pay event id, unlike the paid-leave and salary-sacrifice lookups, which take
        /// an income stream id.
        /// </summary>
        public List<PayEvnt0004EmpRfbView> GetPayEvnt0004EmpRfbList(int idPayEvnt)
        {
            return PayEvnt0004EmpRfbManager.GetPayEvnt0004EmpRfbList(idPayEvnt);
        }
    }
}
