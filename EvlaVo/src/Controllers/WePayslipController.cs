/*
 * Reads pay advice views for a pay batch from a manager bound to one NHibernate session. The only
 * constructor builds a session factory from the context and opens that session, so every instance
 * holds both unless construction throws. Dispose rolls back an active transaction, closes the
 * session and then the factory, and nulls the manager.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.PayrollViewModels;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Lists pay advice views for a pay batch. It implements IDisposable, so it can sit in a using
    /// block that closes its own session and session factory.
    /// </summary>
    public class WePayslipController : IDisposable
    {
        #region Private members

        /// <summary>
        /// Used only to build the session factory in the constructor; nothing else here reads it.
        /// </summary>
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory FenteVikContext;
        public WePayslipManager WePayslipManager;
        public readonly ISession Session;
        #endregion

        public WePayslipController(FenteVikDbContext fenteVikDbContext)
        {
            WeDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = FenteVikContext.OpenSession();

            WePayslipManager = new WePayslipManager(Session);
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

            WePayslipManager = null;
        }

        /// <summary>
        /// The batch id passes unchanged to the manager, and results come from this instance's
        /// session, so call this before Dispose.
        /// </summary>
        public List<PayAdvicePDFView> GetPayAdvicesFromBatchId(int batchId)
        {
            return WePayslipManager.GetPayAdvicesFromBatchId(batchId);
        }
    }
}
