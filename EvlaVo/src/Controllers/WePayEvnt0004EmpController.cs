/*
 * Serves the employee records of a pay event from a manager bound to one session, which the
 * context-taking constructor opens from its own session factory. Reads go by pay event id, by a
 * record id, or by pay event id plus a position. The save method writes a message against an
 * employee record through the same session. Dispose rolls back any active transaction, then closes
 * the session before the factory.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Reads the employee records of a pay event and saves each one's submission message. Owns its
    /// own session factory and session, which Dispose closes.
    /// </summary>
    public class WePayEvnt0004EmpController : IDisposable
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0004EmpManager WePayEvnt0004EmpManager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves session, factory and manager null, so only Dispose, which checks for null, works
        /// on an instance made this way.
        /// </summary>
        public WePayEvnt0004EmpController()
        {

        }

        public WePayEvnt0004EmpController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();

            WePayEvnt0004EmpManager = new WePayEvnt0004EmpManager(Session);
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

            WePayEvnt0004EmpManager = null;
        }

        /// <summary>
        /// WePayEvnt0004Controller calls this with a pay event id and uses each result's
        /// idPayEvnt0004Emp to key the child reads.
        /// </summary>
        public List<PayEvnt0004EmpView> GetWePayEvnt0004EmpList(int idPayEvnt)
        {
            return WePayEvnt0004EmpManager.GetWePayEvnt0004EmpList(idPayEvnt);
        }

        public PayEvnt0004EmpView GetWePayEvnt0004EmpDetails(int idPayEvnt)
        {
            return WePayEvnt0004EmpManager.GetWePayEvnt0004EmpDetails(idPayEvnt);
        }

        public PayEvnt0004EmpView GetWePayEvnt0004EmpByLocation(int idPayEvnt, int position)
        {
            return WePayEvnt0004EmpManager.GetWePayEvnt0004EmpByLocation(idPayEvnt, position);
        }

        /// <summary>
        /// Persists through this instance's session; Dispose rolls back a transaction that is still
        /// active at that point.
        /// </summary>
        public void SaveWePayEvntEmp0004Message(int payEvntEmpId, string message)
        {
            WePayEvnt0004EmpManager.SavePayEvntEmp0004Message(payEvntEmpId, message);
        }
        #endregion
    }
}
