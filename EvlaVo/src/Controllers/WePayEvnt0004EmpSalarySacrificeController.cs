/*
 * Reads salary sacrifice views for one employee income stream through a manager bound to this
 * instance's own session. The context-taking constructor opens that session from a session factory
 * built only for this controller. Dispose rolls back an active transaction, then closes the
 * session and the factory in that order; it is a plain method, since the class declares no
 * IDisposable.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpSalarySacrificeController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpSalarySacrificeManager WePayEvnt0004EmpSalarySacrificeManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves all three resources null, so the getter needs the other constructor, while
        /// Dispose still runs through its null checks.
        /// </summary>
        public WePayEvnt0004EmpSalarySacrificeController()
        {

        }

        public WePayEvnt0004EmpSalarySacrificeController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpSalarySacrificeManager = new WePayEvnt0004EmpSalarySacrificeManager(Session);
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

            WePayEvnt0004EmpSalarySacrificeManager = null;
        }

        /// <summary>
        /// Expects an income stream id, as GetEmpIncomeStreamList in WePayEvnt0004Controller
        /// supplies.
        /// </summary>
        public List<PayEvnt0004EmpSalarySacrificeView> GetWePayEvnt0004EmpSalarySacrificeList(int idStp2PayEvntEmpIncomeStream)
        {
            return WePayEvnt0004EmpSalarySacrificeManager.GetWePayEvnt0004EmpSalarySacrificeList(idStp2PayEvntEmpIncomeStream);
        }
        #endregion
    }
}
