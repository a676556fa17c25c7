/*
 * Applies leave application requests through WeLeaveApplicationManager, either one at a time or as
 * a batch, on a session this controller opens. The batch path processes requests with the largest
 * LeaveHours first. It stops calling the manager after the first result whose ChangeStatus is the
 * name of EChangeStatus.E, and every later request gets a generated result with that status
 * instead. The class is IDisposable, and Dispose rolls back an uncommitted transaction before
 * closing.
 */
using System;
using WeHelper = EvlaVo.Utils.WeHelper;
using NHibernate;
using System.Collections.Generic;
using WebApiViewModels.ViewModels;
using EvlaVo.Managers;
using System.Linq;
using WebApiViewModels.Utils;

namespace EvlaVo.Controllers
{
    public class WeLeaveApplicationController: IDisposable
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext;
        public WeLeaveApplicationManager WeLeaveApplicationMgr;

        public readonly ISession Session;

        public WeLeaveApplicationController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeLeaveApplicationMgr = new WeLeaveApplicationManager(Session);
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            WeLeaveApplicationMgr = null;
        }

        /// <summary>
        /// Example: requests of 8, 4 and 2 hours run in that order. If the 8-hour one comes back
        /// with status E, the 4- and 2-hour ones never reach the manager and get skipped results,
        /// so the response still has three entries. A null result from the manager adds nothing and
        /// does not stop the loop.
        /// </summary>
        public IEnumerable<LeaveApplicationStatusUpdateView> PostLeaveApplicationRequests(IEnumerable<LeaveApplicationView> leaveApplicationViewList)
        {
            var response = new List<LeaveApplicationStatusUpdateView>();

            bool loopCont = true;

            foreach (LeaveApplicationView leaveApplicationRequest in leaveApplicationViewList.OrderByDescending(l => l.LeaveHours))
            {
                // A null PayInAdvance becomes false on the caller's request object before the
                // manager sees it, and this happens for skipped requests as well.
                leaveApplicationRequest.PayInAdvance = leaveApplicationRequest.PayInAdvance == null ? false : (bool)leaveApplicationRequest.PayInAdvance;
                if (loopCont)
                {
                    var postProcessResult = WeLeaveApplicationMgr.ProcessLeaveApplicationRequest(leaveApplicationRequest);

                    if (postProcessResult != null)
                    {
                        if (postProcessResult.ChangeStatus == EmployeeEnums.EChangeStatus.E.ToString()) // if the leave application failed, skip the remaining requests
                        {
                            loopCont = false;
                        }
                        response.Add(postProcessResult);
                    }
                }
                else // there was a post failure in a previous leaveApplication processing
                {
                    // Built here, not by the manager. LeaveApplicationId falls back to 0 when
                    // null, the timestamp is UTC, and ChangeStatusDate is its date part.
                    var postProcessResult = new LeaveApplicationStatusUpdateView
                    {
                        LeaveApplicationId = leaveApplicationRequest.LeaveApplicationId ?? 0,
                        ChangeStatus = EmployeeEnums.EChangeStatus.E.ToString(),
                        ChangeStatusDateTime = DateTime.UtcNow,
                        ErrorMessage = "LeaveApplication skipped due to pickup failure in a prior leaveApplication Post Process"
                    };
                    postProcessResult.ChangeStatusDate = postProcessResult.ChangeStatusDateTime.GetValueOrDefault().Date;
                    postProcessResult.EmpCode = leaveApplicationRequest.EmpCode;

                    response.Add(postProcessResult);
                }

            }
            return response;
        }

        public LeaveApplicationStatusUpdateView ProcessLeaveApplicationRequest(LeaveApplicationView leaveApplicationRequest)
        {
            return WeLeaveApplicationMgr.ProcessLeaveApplicationRequest(leaveApplicationRequest);
        }
    }
}
