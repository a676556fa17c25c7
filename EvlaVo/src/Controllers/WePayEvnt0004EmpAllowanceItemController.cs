/*
 * Reads allowance item views for one employee income stream through a manager bound to this
 * instance's own NHibernate session. The context-taking constructor opens that session from a
 * freshly built session factory. Dispose rolls back any active transaction and closes the session
 * and then the factory; it is a plain method here, not an IDisposable implementation.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0004EmpAllowanceItemController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpAllowanceItemManager WePayEvnt0004EmpAllowanceItemManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves Session, factory and manager null, so the list getter needs the other
        /// constructor; Dispose stays callable because it checks for null.
        /// </summary>
        public WePayEvnt0004EmpAllowanceItemController()
        {

        }

        public WePayEvnt0004EmpAllowanceItemController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpAllowanceItemManager = new WePayEvnt0004EmpAllowanceItemManager(Session);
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

            WePayEvnt0004EmpAllowanceItemManager = null;
        }

        /// <summary>
        /// The id is an income stream id: WePayEvnt0004Controller passes
        /// idPayEvnt0004EmpIncomeStream here.
        /// </summary>
        public List<PayEvnt0004EmpAllowanceItemView> GetWePayEvnt0004EmpAllowanceItemList(int idStp2PayEvntEmpIncomeStream)
        {
            return WePayEvnt0004EmpAllowanceItemManager.GetWePayEvnt0004EmpAllowanceItemList(idStp2PayEvntEmpIncomeStream);
        }
        #endregion
    }
}
