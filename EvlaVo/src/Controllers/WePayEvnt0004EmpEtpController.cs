/*
 * Reads Etp views for one employee income stream through a manager bound to a single NHibernate
 * session. The context-taking constructor opens that session from its own freshly built session
 * factory. Dispose rolls back an active transaction and closes the session before the factory; it
 * is a plain public method, so a using block cannot call it.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpEtpController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpEtpManager WePayEvnt0004EmpEtpManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// All resources stay null, so afterwards only Dispose, which checks for null, is usable.
        /// </summary>
        public WePayEvnt0004EmpEtpController()
        {

        }

        public WePayEvnt0004EmpEtpController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpEtpManager = new WePayEvnt0004EmpEtpManager(Session);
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

            WePayEvnt0004EmpEtpManager = null;
        }

        /// <summary>
        /// Keyed by income stream id, as passed from GetEmpIncomeStreamList in
        /// WePayEvnt0004Controller.
        /// </summary>
        public List<PayEvnt0004EmpEtpView> GetWePayEvnt0004EmpEtpList(int idStp2PayEvntEmpIncomeStream)
        {
            return WePayEvnt0004EmpEtpManager.GetWePayEvnt0004EmpEtpList(idStp2PayEvntEmpIncomeStream);
        }
        #endregion
    }
}
