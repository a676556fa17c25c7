/*
 * Pages through the payroll's super funds, either all funds or those matching a code. The
 * constructor opens one session for SuperFundManager, and Dispose rolls back any open transaction
 * and closes it.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    /// <summary>
    /// The payroll's super funds, paged. The session is opened in the constructor, so Dispose must
    /// be called.
    /// </summary>
    public class SuperFundController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public SuperFundManager SuperFundManager;
        public readonly ISession Session;

        public SuperFundController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            // The session shares the controller's lifetime and is released only by Dispose.
            Session = ValbedorContext.OpenSession();
            SuperFundManager = new SuperFundManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    // Undoes any transaction a caller left open before the session closes.
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            SuperFundManager = null;
        }

        public PagedObject<SuperFundView> GetSuperFunds(int page, int pageSize)
        {
            // Paging is done entirely by SuperFundManager.
            return SuperFundManager.GetSuperFunds(page, pageSize);
        }

        public PagedObject<SuperFundView> GetSuperFund(string superFundCode, int page, int pageSize)
        {
            // Filters by superFundCode, still paged by page and pageSize.
            return SuperFundManager.GetSuperFundByCode(superFundCode, page, pageSize);
        }
    }
}
