/*
 * Returns the leave reason list from WeLeaveReasonManager, using an NHibernate session that this
 * controller opens in its constructor and closes in Dispose.
 */
using System;
using NHibernate;
using System.Collections.Generic;
using WeHelper = EvlaVo.Utils.WeHelper;
using EvlaVo.Managers;
using WebApiViewModels.ViewModels;

namespace EvlaVo.Controllers
{
    public class WeLeaveReasonController : IDisposable
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext;
        public WeLeaveReasonManager WeLeaveReasonMgr;
        public readonly ISession Session;

        /// <summary>
        /// Initializes a new instance of the <see cref="WeLeaveReasonController"/> class.
        /// </summary>
        /// <param name="weDbContext">The we database context.</param>
        public WeLeaveReasonController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            // Each instance builds its own factory from the context and opens one session on it;
            // the manager is given that session when it is constructed.
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeLeaveReasonMgr = new WeLeaveReasonManager(Session);
        }

        /// <summary>
        /// Get LeaveReasons.
        /// </summary>
        /// <returns>List of LeaveReasonView</returns>
        public List<LeaveReasonView> GetLeaveReasons()
        {
            return WeLeaveReasonMgr.GetLeaveReasons();
        }

        /// <summary>
        /// Rolls back an active transaction before closing so no uncommitted work stays on the
        /// session, then closes the factory and nulls the factory and manager fields.
        /// </summary>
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            WeLeaveReasonMgr = null;
        }
    }
}
