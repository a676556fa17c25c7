/*
 * Reads lump sum payment views for one employee income stream through a manager holding this
 * instance's session. The context-taking constructor opens that session from a session factory
 * created just for it. Dispose discards an active transaction and closes the session and then the
 * factory; it must be called directly because the class declares no IDisposable.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpLumpSumPaymentController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpLumpSumPaymentManager WePayEvnt0004EmpLumpSumPaymentManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves session, factory and manager null, so the getter cannot be used, while Dispose
        /// still returns quietly.
        /// </summary>
        public WePayEvnt0004EmpLumpSumPaymentController()
        {

        }

        public WePayEvnt0004EmpLumpSumPaymentController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpLumpSumPaymentManager = new WePayEvnt0004EmpLumpSumPaymentManager(Session);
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

            WePayEvnt0004EmpLumpSumPaymentManager = null;
        }

        /// <summary>
        /// Takes an income stream id, not an employee id, as supplied by GetEmpIncomeStreamList.
        /// </summary>
        public List<PayEvnt0004EmpLumpSumPaymentView> GetWePayEvnt0004EmpLumpSumPaymentList(int idStp2PayEvntEmpIncomeStream)
        {
            return WePayEvnt0004EmpLumpSumPaymentManager.GetWePayEvnt0004EmpLumpSumPaymentList(idStp2PayEvntEmpIncomeStream);
        }
        #endregion
    }
}
