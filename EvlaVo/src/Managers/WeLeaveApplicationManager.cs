/*
 * Turns an incoming leave request into a staged leave record and returns the outcome as a status
 * view. ProcessLeaveApplicationRequest first turns away an id that already has a stored record. It
 * then opens a transaction and passes a new entity and the status through ProcessImmediateLeaveApp
 * to RequestToLeaveApplication, which copies and checks the fields and records errors on the
 * status. The record is saved and committed only when no error message remains and a second
 * duplicate check passes; otherwise the transaction is rolled back. The one status object is
 * shared by all three methods and carries the result back.
 */
using System;
using NHibernate;
using System.Linq;
using EvlaVo.Entities;
using EvlaVo.Utils;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;

namespace EvlaVo.Managers
{
    public class WeLeaveApplicationManager
    {     
        /// <summary>
        /// Session supplied by the caller; every query, the transaction and the save in this class
        /// run through it.
        /// </summary>
        private readonly ISession _session;

        public WeLeaveApplicationManager(ISession session)
        {
            _session = session;
        }
               
        /// <summary>
        /// Returns null instead of a status when a record with the same leave application id
        /// already exists, found either before the transaction or at the second check just before
        /// saving, so callers must treat null as its own outcome.
        /// </summary>
        public LeaveApplicationStatusUpdateView ProcessLeaveApplicationRequest(LeaveApplicationView leaveApplicationRequest)
        {
            // The status starts as Failed and moves to Completed only after the checks pass, so an
            // exception or rejected request leaves it failed. A missing LeaveApplicationId is
            // reported as 0.
            LeaveApplicationStatusUpdateView status = new LeaveApplicationStatusUpdateView
            {
                LeaveApplicationId = leaveApplicationRequest.LeaveApplicationId.GetValueOrDefault(),
                ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString(),
                ChangeStatusDateTime = DateTime.UtcNow,
                EmpCode = leaveApplicationRequest.EmpCode,
            };
            // At this point the date field holds the full UTC time; the failure path in
            // RequestToLeaveApplication later cuts it down to the date part.
            status.ChangeStatusDate = status.ChangeStatusDateTime;
            var pendingRequests = WeHelper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplicationRequest.LeaveApplicationId);

            if (pendingRequests.Any())
            {
                return null;
            }
            using (var tx = _session.BeginTransaction())
            {
                try
                {
                    bool persistLeaveApplication = false;
                    var leaveApplication = new WeStagedLeaveApplication();                   
                    ProcessImmediateLeaveApp(_session, leaveApplicationRequest, leaveApplication, status);                  
                    if (string.IsNullOrEmpty(status.ErrorMessage))
                    {
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Completed.ToString();
                        persistLeaveApplication = true;
                    }
                    if (persistLeaveApplication)
                    {
                        // Checking again inside the transaction narrows the gap in which a request
                        // with the same id could be stored between the first check and this save.
                        var others = WeHelper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplicationRequest.LeaveApplicationId);

                        if (!others.Any())
                        {
                            // The entity's Id was set to null during the checks, and Save stores
                            // it as a new row.
                            _session.Save(leaveApplication);
                            if (tx.IsActive)
                            {
                                tx.Commit();
                            }
                        }else
                        {
                            if (tx.IsActive)
                            {
                                tx.Rollback();
                            }
                            return null;
                        }
                    }
                    else
                    {
                        if (tx.IsActive)
                        {
                            tx.Rollback();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (tx.IsActive)
                    {
                        tx.Rollback();
                    }
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
                    // The whole exception text, stack trace included, is stored here, which is why
                    // the length cap below is needed.
                    status.ErrorMessage = ex.ToString();
 
                }

                // Caps the message at 500 characters; for example, a 1,200-character exception
                // text keeps only its first 500.
                if (!string.IsNullOrEmpty(status.ErrorMessage) && status.ErrorMessage.Length > 500)
                {
                    status.ErrorMessage = status.ErrorMessage.Substring(0, 500);
                }
                return status;
            }
           
        }

        /// <summary>
        /// Passes the request, the entity and the status straight through to
        /// RequestToLeaveApplication.
        /// </summary>
        public void ProcessImmediateLeaveApp(ISession session, LeaveApplicationView leaveApplicationRequest,  WeStagedLeaveApplication leaveApplication, LeaveApplicationStatusUpdateView statusUpdate)
        {
            RequestToLeaveApplication(leaveApplicationRequest, leaveApplication, statusUpdate);
        }

        /// <summary>
        /// Fills the staged entity from the request and checks it, reporting problems only through
        /// the status object. Except for the duplicate check, which returns at once, every check
        /// runs, so one pass can collect several errors; the caller treats a non-empty ErrorMessage
        /// as failure.
        /// </summary>
        public void RequestToLeaveApplication( LeaveApplicationView leaveApplicationRequest, WeStagedLeaveApplication leaveApplication,LeaveApplicationStatusUpdateView status)
        {

            int employeeId = 0;
            // Clearing the message first means the caller's empty check reflects only errors found
            // in this call.
            status.ErrorMessage = string.Empty;
            leaveApplication.ApiLeaveApplicationId = leaveApplicationRequest.LeaveApplicationId;
            var pendingApplications = WeHelper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplication.ApiLeaveApplicationId);
            // When a stored record with the same id is found, checking stops here and the entity
            // is left only partly filled.
            if (pendingApplications.Count > 0)
            {
                status.AddError($"The leave application with leave application Id {leaveApplicationRequest.ApiLeavePlanningId} has been already posted into Valbedor payroll.");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
                return;
            }

            var pending = WeHelper.GetLeaveApplicationByReference(_session,leaveApplicationRequest.EmpCode, leaveApplicationRequest.ReferenceNumber);
            // Every staged application starts as Pending, and the null Id makes the later save
            // create a new row.
            leaveApplication.LeaveStatus = "Pending";
            leaveApplication.Id = null;
            if (leaveApplicationRequest.LeaveHours != null)
            {
                // LeaveHours is divided by 24, so a request of 12 is stored as 0.5 and one of 36
                // as 1.5; a missing value is stored as 0.
                leaveApplication.Hours = Convert.ToSingle(leaveApplicationRequest.LeaveHours.Value) / 24;
            }
            else
            {
                leaveApplication.Hours = 0;
            }

            if (!string.IsNullOrEmpty(leaveApplicationRequest.EmpCode))
            {
                employeeId = WeHelper.GetEmployeeIdByCode(_session, leaveApplicationRequest.EmpCode);
                // A result of zero or less means no employee matched the code, and EmployeeId is
                // then left unset.
                if (employeeId <= 0)
                {
                    status.AddError("Employee Code does not exist.");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
                }
                else
                {
                    leaveApplication.EmployeeId = employeeId;
                }
            }
            else
            {
                status.AddError("Employee Code is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }

            // with leave reason, the related leave type is inferred automatically unless no leave reason assigned or the specified leave reason doesn't exist
            if (!string.IsNullOrEmpty(leaveApplicationRequest.LeaveReason))
            {
                leaveApplication.LeaveTypeId =WeHelper.GetLeaveLeaveReasonIdByCode(_session, leaveApplicationRequest.LeaveReason);                 
            }
            // When LeaveTypeId is still null here, both this message and the LeaveType message
            // below are added; a negative id adds only the second one.
            if (leaveApplication.LeaveTypeId is null)
            {
                status.AddError($"LeaveReason {leaveApplicationRequest.LeaveReason} is not valid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();

            }
            if (leaveApplication.LeaveTypeId is null or < 0)
            {
                status.AddError($"LeaveType {leaveApplicationRequest.LeaveType} is not valid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }

           
            leaveApplication.RequestFrom = leaveApplicationRequest.StartDate;
            if (leaveApplication.RequestFrom is null)
            {
                status.AddError("StartDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }
            leaveApplication.RequestTo = leaveApplicationRequest.EndDate;
            if (leaveApplication.RequestTo is null)
            {
                status.AddError("EndDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }

            // Equal start and end dates pass; only a start date strictly after the end date is
            // rejected.
            if(leaveApplication.RequestFrom != null && leaveApplication.RequestTo != null&& leaveApplicationRequest.StartDate != null && leaveApplicationRequest.EndDate != null && leaveApplicationRequest.StartDate> leaveApplicationRequest.EndDate)
            {
                status.AddError("StartDate cannot later than EndDate");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }

            leaveApplication.ReferenceNumber = leaveApplicationRequest.ReferenceNumber;
            
            // PickedUpDate uses local time, unlike the UTC timestamps on the status.
            leaveApplication.PickedUpDate = DateTime.Now;
            if (!string.IsNullOrEmpty(status.ErrorMessage))
            {

                // On failure the timestamp is refreshed and ChangeStatusDate keeps only the date;
                // for example, a failure at 14:30 UTC records midnight of that day.
                status.ChangeStatusDateTime = DateTime.UtcNow;
                status.ChangeStatusDate = status.ChangeStatusDateTime.GetValueOrDefault().Date;
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString();
            }
        }

        
    }
}
