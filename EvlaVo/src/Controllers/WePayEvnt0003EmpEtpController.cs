/*
 * Wraps one NHibernate session for reading Etp views of pay-event employees. The context-taking
 * constructor builds a session factory, opens a session from it and hands that session to the
 * manager, and both getters pass straight through to that manager. Dispose releases the session
 * and then the factory. The class declares no IDisposable, so callers must call Dispose directly
 * rather than rely on a using block.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;
using EvlaVo.RecordFactories.PAYEVNT0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0003EmpEtpController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0003EmpEtpManager WePayEvnt0003EmpEtpManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves the session, factory and manager null, so the getters need the other constructor;
        /// Dispose still runs because it null-checks both resources.
        /// </summary>
        public WePayEvnt0003EmpEtpController()
        {

        }

        public WePayEvnt0003EmpEtpController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0003EmpEtpManager = new WePayEvnt0003EmpEtpManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                // An active transaction is rolled back before closing, so unfinished work in this
                // session is discarded rather than left pending.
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

            WePayEvnt0003EmpEtpManager = null;
        }

        public PayEvnt0003EmpEtpView GetWePayEvntEmpEtpDetails(int idPayEvntEmpEtp)
        {
            return WePayEvnt0003EmpEtpManager.GetWePayEvntEmpEtpDetails(idPayEvntEmpEtp);
        }

        public List<PayEvnt0003EmpEtpView> GetWePayEvnt0003EmpEtpList(int idPayEvntEmp)
        {
            return WePayEvnt0003EmpEtpManager.GetWePayEvnt0003EmpEtpList(idPayEvntEmp);
        }
        #endregion
    }
}
