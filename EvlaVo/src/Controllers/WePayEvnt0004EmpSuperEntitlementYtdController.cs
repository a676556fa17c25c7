/*
 * Reads year-to-date super entitlement views for one pay-event employee through a manager bound to
 * a single NHibernate session. The context-taking constructor opens that session from a session
 * factory built for this instance. Dispose rolls back an active transaction and closes the session
 * and then the factory; without an IDisposable declaration, callers must call it themselves.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpSuperEntitlementYtdController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpSuperEntitlementYtdManager WePayEvnt0004EmpSuperEntitlementYtdManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Session, factory and manager stay null, so the getter needs the context-taking
        /// constructor; Dispose tolerates the nulls.
        /// </summary>
        public WePayEvnt0004EmpSuperEntitlementYtdController()
        {

        }

        public WePayEvnt0004EmpSuperEntitlementYtdController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpSuperEntitlementYtdManager = new WePayEvnt0004EmpSuperEntitlementYtdManager(Session);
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

            WePayEvnt0004EmpSuperEntitlementYtdManager = null;
        }

        /// <summary>
        /// Keyed by employee id: WePayEvnt0004Controller passes idPayEvnt0004Emp, reading this once
        /// per employee rather than per income stream.
        /// </summary>
        public List<PayEvnt0004EmpSuperEntitlementYtdView> GetWePayEvnt0004EmpSuperEntitlementYtdList(int idStp2PayEvntEmp)
        {
            return WePayEvnt0004EmpSuperEntitlementYtdManager.GetWePayEvnt0004EmpSuperEntitlementYtdList(idStp2PayEvntEmp);
        }
        #endregion
    }
}
