/*
 * Wraps a LeaveApplicationManager around an NHibernate session on the payroll database, and also
 * opens a second session on the common database. Query methods and lookups forward to the manager
 * or to Helper. The constructor that takes a ValbedorDbContext builds both session factories,
 * opens one session from each and gives the payroll session to the manager, so it must run before
 * any query method. The parameterless constructor sets only ImportSource and leaves the sessions
 * and the manager null. PostLeaveApplicationRequests pushes a batch through the manager one
 * request at a time and stops calling it after the first API failure.
 */
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Utils;
using static DorriRex.Utils.Enums;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.ViewModels;
using EChangeStatus = WebApiViewModels.Utils.EmployeeEnums.EChangeStatus;

namespace DorriRex.Controllers
{
    public class LeaveApplicationController : System.IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public ISessionFactory CommonContext;
        public LeaveApplicationManager LeaveApplicationManager;
        public readonly ISession Session;
        public readonly ISession CommonSession;
        /// <summary>
        /// Passed to the manager with every request it processes; the parameterless constructor
        /// sets it to Constants.WebApiSource.
        /// </summary>
        public readonly int ImportSource;

        public LeaveApplicationController()
        {
            ImportSource = Constants.WebApiSource;
        }

        public LeaveApplicationController(ValbedorDbContext valbedorDbContext, int? importSource = Constants.WebApiSource, bool checkReferenceNumberOnSave = false)
        {
            ValbedorDbContext = valbedorDbContext;
            // The default Constants.WebApiSource applies only when the argument is omitted. An
            // explicit null is turned into 0 by Convert.ToInt32.
            ImportSource = Convert.ToInt32(importSource);
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            CommonContext = Helper.CreateCommonSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            LeaveApplicationManager = new LeaveApplicationManager(Session, ImportSource, checkReferenceNumberOnSave);
        }

        public void Dispose()
        {
            // Any transaction still active is rolled back, so uncommitted manager work is
            // discarded rather than flushed. The session is then closed and disposed, and the
            // common session gets the same treatment below.
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            if (CommonSession != null)
            {
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }
                CommonSession.Close();
                CommonSession.Dispose();
            }

            // Once this is cleared, every query method on this instance throws
            // NullReferenceException.
            LeaveApplicationManager = null;
        }

        public IEnumerable<LeaveApplication> GetLeaveApplicationList(GetLeaveApplicationFilters filterBy, string empCode)
        {
            return LeaveApplicationManager.GetLeaveApplicationList(filterBy, empCode);
        }

        public LeaveApplication GetLeaveApplication(int leaveApplicationId)
        {
            return LeaveApplicationManager.GetLeaveApplication(leaveApplicationId);
        }

        public LeaveApplicationRefView GetLeaveApplicationByRef(string referenceNumber)
        {
            return LeaveApplicationManager.GetLeaveApplicationByRef(referenceNumber);
        }

        public IEnumerable<LeaveApplicationStatusUpdateView> PostLeaveApplicationRequests(IEnumerable<LeaveApplicationView> leaveApplicationViewList)
        {
            var changeStatusList = new List<LeaveApplicationStatusUpdateView>();
            var continueProcessing = true;

            // Requests are handled by LeaveHours, largest first, for example 8, then 4, then 2.
            // OrderByDescending is stable, so requests with equal hours keep their input order.
            foreach (var l in leaveApplicationViewList.OrderByDescending(l => l.LeaveHours))
            {
                // The caller's view object is changed in place, so the manager never sees a null
                // PayInAdvance.
                if (l.PayInAdvance == null) l.PayInAdvance = false;

                LeaveApplicationStatusUpdateView changeStatus;
                if (continueProcessing)
                {
                    changeStatus = LeaveApplicationManager.ProcessLeaveApplicationRequest(l);
                    // A null result from the manager adds nothing, so the returned list can be
                    // shorter than the input.
                    if (changeStatus != null)
                    {
                        // Statuses are compared by their string form, because ChangeStatus holds
                        // the enum name as text.
                        if (changeStatus.ChangeStatus == EChangeStatus.APIfailed.ToString())
                        {
                            // The failing request's own status is still added below. Every later
                            // request in the loop takes the skip branch instead of reaching the
                            // manager.
                            continueProcessing = false;
                        }
                        changeStatusList.Add(changeStatus);
                    }
                    continue;
                }

                // Builds a synthetic APIfailed status so that each skipped request still appears
                // in the result. A missing LeaveApplicationId becomes 0.
                changeStatus = new LeaveApplicationStatusUpdateView()
                {
                    LeaveApplicationId = l.LeaveApplicationId.GetValueOrDefault(),
                    ChangeStatus = EChangeStatus.APIfailed.ToString(),
                    ChangeStatusDateTime = DateTime.UtcNow,
                    ErrorMessage = "LeaveApplication skipped due to pickup failure in a prior leaveApplication Post Process"
                };
                // Keeps only the UTC date part of the timestamp set just above.
                changeStatus.ChangeStatusDate = changeStatus.ChangeStatusDateTime.GetValueOrDefault().Date;
                changeStatus.EmpCode = l.EmpCode;
                changeStatusList.Add(changeStatus);
            }
            return changeStatusList;
        }

        public int GetLookupIdByCode(string type, string code)
        {
            return Helper.GetLookupIdByCode(Session, type, code);
        }

        public string GetLookupCodeById(string type, int? id)
        {
            return Helper.GetLookupCodeById(Session, type, id);
        }

        /// <summary>
        /// Both Helper calls run on the payroll session, not on the common one.
        /// </summary>
        public int GetMaxApiLeaveId()
        {
            return Helper.GetMaxApiLeavePlanningId(Session);
        }
        public List<int> GetMissingApiLeaveIds(int minApiLeaveId)
        {
            return Helper.GetMissingApiLeaveIdList(Session, minApiLeaveId);
        }
    }
}
