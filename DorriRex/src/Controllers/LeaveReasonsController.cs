/*
 * Serves leave reasons from the payroll database through a LeaveReasonManager bound to one
 * NHibernate session. The constructor that takes a ValbedorDbContext opens that session, and
 * Dispose rolls back any active transaction, then closes and disposes it. The parameterless
 * constructor leaves the session and the manager null, so on such an instance Dispose is the only
 * method that does not throw.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WebApiViewModels.ViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    public class LeaveReasonsController : System.IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public readonly LeaveReasonManager LeaveReasonManager;
        public readonly ISession Session;

        public LeaveReasonsController()
        {

        }

        public LeaveReasonsController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            LeaveReasonManager = new LeaveReasonManager(Session);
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
        }

        public IEnumerable<LeaveReasonView> GetLeaveReasons()
        {
            return LeaveReasonManager.GetLeaveReasonsList();
        }

        /// <summary>
        /// With the defaults, the call asks the manager for page 1 with up to 1000 reasons per
        /// page; paging itself happens in the manager.
        /// </summary>
        public PagedObject<LeaveReasonView> GetLiveLeaveReasons(int page = 1, int pageSize = 1000)
        {
            return LeaveReasonManager.GetPagedLeaveReasonsList(page, pageSize);
        }

        [ExcludeFromCodeCoverage]
        public PagedObject<LeaveReasonView> GetLiveLeaveReasonsExtended(
                int page = 1,
                int pageSize = 1000,
                string leaveReasonCode = null)
        {
            // A null leaveReasonCode is passed to the manager unchanged, together with the same
            // paging defaults as GetLiveLeaveReasons.
            return LeaveReasonManager.GetPagedLeaveReasonsListExtended(page, pageSize, leaveReasonCode);
        }
    }
}
