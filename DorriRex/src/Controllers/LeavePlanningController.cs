using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using WebApiViewModels.ViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Saves the leave bookings sent by the Web API into _iptblLeavePlanning. The session is opened
    /// in the constructor, so Dispose must be called.
    /// </summary>
    public class LeavePlanningController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public LeavePlanningManager LeavePlanningManager;
        public readonly ISession Session;

        public LeavePlanningController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            LeavePlanningManager = new LeavePlanningManager(Session);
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
            LeavePlanningManager = null;
        }

        /// <summary>
        /// One status per request, in order. A request already saved returns no status from the
        /// manager and adds none here.
        /// </summary>
        public IEnumerable<LeavePlanningStatusUpdateView> PostLeavePlanningRequests(List<LeavePlanningView> leavePlanningViews)
        {
            var statusUpdates = new List<LeavePlanningStatusUpdateView>();
            foreach (var leavePlanningView in leavePlanningViews)
            {
                var statusUpdate = LeavePlanningManager.ProcessLeavePlanningRequest(leavePlanningView);
                if (statusUpdate != null)
                {
                    statusUpdates.Add(statusUpdate);
                }
            }
            return statusUpdates;
        }
    }
}
