/*
 * Reads paid leave views for one employee income stream through a manager bound to a single
 * session. The context-taking constructor opens that session from a session factory it builds on
 * its own. Dispose rolls back an active transaction and then closes the session and the factory;
 * the class declares no IDisposable, so Dispose has to be called explicitly.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpPaidLeaveController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpPaidLeaveManager WePayEvnt0004EmpPaidLeaveManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Nothing is opened here, so the getter needs the context-taking constructor; Dispose
        /// skips the null resources.
        /// </summary>
        public WePayEvnt0004EmpPaidLeaveController()
        {

        }

        public WePayEvnt0004EmpPaidLeaveController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpPaidLeaveManager = new WePayEvnt0004EmpPaidLeaveManager(Session);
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

            WePayEvnt0004EmpPaidLeaveManager = null;
        }

        /// <summary>
        /// Keyed by income stream id; WePayEvnt0004Controller passes idPayEvnt0004EmpIncomeStream.
        /// </summary>
        public List<PayEvnt0004EmpPaidLeaveView> GetWePayEvnt0004EmpPaidLeaveList(int idStp2PayEvntEmpIncomeStream)
        {
            return WePayEvnt0004EmpPaidLeaveManager.GetWePayEvnt0004EmpPaidLeaveList(idStp2PayEvntEmpIncomeStream);
        }
        #endregion
    }
}
