/*
 * Retrieves salary-sacrifice entries for one income stream by handing the stream id to a manager
 * that reads through the session opened in the context constructor. Construction runs factory,
 * then session, then manager. An explicit Dispose undoes this by rolling back any active
 * transaction and closing the session.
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
    public class PayEvnt0004EmpSalarySacrificeController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0004EmpSalarySacrificeManager PayEvnt0004EmpSalarySacrificeManager;
        /// <summary>
        /// Public and readonly: callers can read the session but cannot swap it, so the manager and
        /// Dispose always act on the same one.
        /// </summary>
        public readonly ISession Session;

        public PayEvnt0004EmpSalarySacrificeController()
        {

        }

        public PayEvnt0004EmpSalarySacrificeController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0004EmpSalarySacrificeManager = new PayEvnt0004EmpSalarySacrificeManager(Session);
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

            // Dropping the manager leaves this instance unusable; a new controller must be created
            // for further queries.
            PayEvnt0004EmpSalarySacrificeManager = null;
        }

        public List<PayEvnt0004EmpSalarySacrificeView> GetPayEvnt0004EmpSalarySacrificeList(int idStp2PayEvntEmpIncomeStream)
        {
            return PayEvnt0004EmpSalarySacrificeManager.GetPayEvnt0004EmpSalarySacrificeList(idStp2PayEvntEmpIncomeStream);
        }
    }
}
