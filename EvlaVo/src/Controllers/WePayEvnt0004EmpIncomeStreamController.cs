/*
 * Lists the income streams of one pay-event employee through a manager tied to this instance's own
 * session. The context-taking constructor opens that session from a session factory built for it
 * alone. Dispose rolls back an active transaction, then closes the session and the factory in that
 * order; the class has no IDisposable, so Dispose is called by hand.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpIncomeStreamController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpIncomeStreamManager WePayEvnt0004EmpIncomeStreamManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Resources stay null after this constructor, so the getter needs the other one.
        /// </summary>
        public WePayEvnt0004EmpIncomeStreamController()
        {

        }

        public WePayEvnt0004EmpIncomeStreamController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpIncomeStreamManager = new WePayEvnt0004EmpIncomeStreamManager(Session);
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }

            WePayEvnt0004EmpIncomeStreamManager = null;
        }

        /// <summary>
        /// Each returned view's idPayEvnt0004EmpIncomeStream keys the five per-stream reads in
        /// WePayEvnt0004Controller.
        /// </summary>
        public List<PayEvnt0004EmpIncomeStreamView> GetWePayEvnt0004EmpIncomeStreamList(int idPayEvntEmp)
        {
            return WePayEvnt0004EmpIncomeStreamManager.GetWePayEvnt0004EmpIncomeStreamList(idPayEvntEmp);
        }
        #endregion
    }
}
