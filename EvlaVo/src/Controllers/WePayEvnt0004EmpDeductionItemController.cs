/*
 * Reads deduction item views for one pay-event employee through a manager that shares this
 * instance's single NHibernate session. The context-taking constructor opens that session from a
 * session factory it builds for itself. Dispose rolls back any active transaction, closes the
 * session, then closes the factory; callers invoke it directly because the class declares no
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
    public class WePayEvnt0004EmpDeductionItemController
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpDeductionItemManager WePayEvnt0004EmpDeductionItemManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Session, factory and manager stay null here, so the list getter cannot run, though
        /// Dispose still can.
        /// </summary>
        public WePayEvnt0004EmpDeductionItemController()
        {

        }

        public WePayEvnt0004EmpDeductionItemController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpDeductionItemManager = new WePayEvnt0004EmpDeductionItemManager(Session);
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

            WePayEvnt0004EmpDeductionItemManager = null;
        }

        /// <summary>
        /// Despite the parameter name, WePayEvnt0004Controller passes an employee id
        /// (idPayEvnt0004Emp) here, not a pay event id.
        /// </summary>
        public List<PayEvnt0004EmpDeductionItemView> GetWePayEvnt0004EmpDeductionItemList(int idPayEvnt)
        {
            return WePayEvnt0004EmpDeductionItemManager.GetWePayEvnt0004EmpDeductionItemList(idPayEvnt);
        }
        #endregion
    }
}
