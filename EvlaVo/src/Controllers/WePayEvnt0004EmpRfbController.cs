/*
 * Reads Rfb views for one pay-event employee through a manager sharing this instance's NHibernate
 * session. The context-taking constructor opens that session from a session factory it builds
 * itself. Dispose rolls back an active transaction and closes the session before the factory;
 * callers call it directly because the class declares no IDisposable.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpRfbController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpRfbManager WePayEvnt0004EmpRfbManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Session, factory and manager remain null, so only Dispose can be used on such an
        /// instance.
        /// </summary>
        public WePayEvnt0004EmpRfbController()
        {

        }

        public WePayEvnt0004EmpRfbController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpRfbManager = new WePayEvnt0004EmpRfbManager(Session);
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

            WePayEvnt0004EmpRfbManager = null;
        }

        /// <summary>
        /// Despite the parameter name, WePayEvnt0004Controller passes an employee id
        /// (idPayEvnt0004Emp) here.
        /// </summary>
        public List<PayEvnt0004EmpRfbView> GetWePayEvnt0004EmpRfbList(int idPayEvnt)
        {
            return WePayEvnt0004EmpRfbManager.GetWePayEvnt0004EmpRfbList(idPayEvnt);
        }
        #endregion
    }
}
