/*
 * Turns a leave planning request received through the web API into a LeavePlanning record, reports
 * the outcome as a status view, and also reads stored leave plans back.
 * ProcessLeavePlanningRequest skips requests whose API id is already stored and opens a
 * transaction. It then lets RequestToLeavePlan validate the request and copy it onto a new entity,
 * and saves and commits only when no error text was gathered. RequestToLeavePlan keeps checking
 * after a failure and appends each problem through AddError, so one response can list several
 * errors. All methods share the one session passed to the constructor.
 */
using DorriRex.Entities;
using DorriRex.Repositories;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Holds no state beyond the injected session, and every query and save goes through it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LeavePlanningManager
    {
        private readonly ISession _session;

        public LeavePlanningManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns null when a record with the request's LeavePlanningId already exists, whether
        /// that is found before or after validation. A null result therefore means a duplicate and
        /// carries no status; any other outcome returns the filled status view.
        /// </summary>
        public LeavePlanningStatusUpdateView ProcessLeavePlanningRequest(LeavePlanningView leavePlanningRequest)
        {
            // The status starts as ProcessingError, so every path except a successful commit
            // returns an error status. The timestamp is taken here and is not refreshed on
            // success.
            var statusUpdate = new LeavePlanningStatusUpdateView
            {
                LeavePlanningId = leavePlanningRequest.LeavePlanningId.Value,
                ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString(),
                ChangeStatusDateTime = DateTime.UtcNow
            };
            // ChangeStatusDate receives the full UTC timestamp here; RequestToLeavePlan overwrites
            // it with only the date part when errors occur.
            statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime ?? statusUpdate.ChangeStatusDateTime.GetValueOrDefault();
            statusUpdate.EmpCode = leavePlanningRequest.EmpCode;

            // This first duplicate check runs outside any transaction, so a request that is
            // already stored returns before a transaction is opened.
            var leavePlanningList =
                    Helper.GetLeavePlanningByApiLeavePlanningId(_session, leavePlanningRequest.LeavePlanningId);
            if (leavePlanningList.Any())
                return null;

            var transaction = _session.BeginTransaction();
            try
            {
                var isValidProcessData = false;
                var leavePlanning = new LeavePlanning();

                // Fills leavePlanning and writes every validation error into
                // statusUpdate.ErrorMessage. RequestToLeavePlan first resets that message to an
                // empty string, so an empty message afterwards means the request passed.
                ProcessImmediateLeavePlan(_session, leavePlanningRequest, leavePlanning, statusUpdate);

                if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                {
                    isValidProcessData = true;
                }

                if (isValidProcessData)
                {
                    // The API id is checked again inside the transaction, just before saving. A
                    // record stored by another request during validation therefore still leads to
                    // rollback and a null result.
                    leavePlanningList =
                        Helper.GetLeavePlanningByApiLeavePlanningId(_session, leavePlanningRequest.LeavePlanningId);
                    if (leavePlanningList.Any())
                    {
                        if (transaction.IsActive)
                            transaction.Rollback();

                        return null;
                    }

                    _session.Save(leavePlanning);

                    // ChangeStatus becomes Active only after Commit returns. If Commit throws, the
                    // catch block rolls back and records the error instead.
                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Active.ToString();
                    }
                }
                else
                {
                    // Validation failed, so nothing is saved and the status keeps ProcessingError
                    // together with the collected messages.
                    if (transaction.IsActive)
                        transaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, Save or Commit ends here. ex.ToString() includes
                // the exception type and stack trace, which is why the message is shortened below.
                if (transaction.IsActive)
                    transaction.Rollback();

                statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                statusUpdate.ErrorMessage =
                            ex.ToString();
            }

            // Caps the message at 500 characters; for example, a 1,200-character exception text
            // keeps only its first 500. Shorter or empty messages are left as they are.
            if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage) &&
                statusUpdate.ErrorMessage.Length > 500)
            {
                statusUpdate.ErrorMessage = statusUpdate.ErrorMessage.Substring(0, 500);
            }

            return statusUpdate;
        }

        /// <summary>
        /// Without empCode the filters apply to all records, and with empCode results are limited
        /// to that employee. Returns null when the employee code is not found or when the filter
        /// value matches none of the three handled cases.
        /// </summary>
        public IEnumerable<LeavePlanning> GetLeavePlanningList(Enums.GetLeavePlanningFilters filterBy, string empCode)
        {
            var id = 0;

            if (string.IsNullOrEmpty(empCode))
            {
                if (filterBy == Enums.GetLeavePlanningFilters.ById)
                {
                    return _session.Query<LeavePlanning>().Where(x => x.idLeavePlanning == id).ToList();
                }

                if (filterBy == Enums.GetLeavePlanningFilters.All)
                {
                    return _session.Query<LeavePlanning>().ToList();
                }

                if (filterBy == Enums.GetLeavePlanningFilters.Outstanding)
                {
                    // Outstanding means records whose Processed flag is false.
                    return _session.Query<LeavePlanning>().Where(x => x.Processed == false).ToList();
                }
            }
            else
            {
                // An unknown employee code gives null, not an empty list.
                var employee = Helper.GetEmployee(_session, empCode);
                if (employee == null)
                    return null;

                // From here id holds the employee id, which the ById filter compares with the
                // booking's employee id.
                id = employee.idEmployee;
                
                if (filterBy == Enums.GetLeavePlanningFilters.ById)
                {
                    return _session.Query<LeavePlanning>().Where(x => x.EmployeeID == id).ToList();
                }

                if (filterBy == Enums.GetLeavePlanningFilters.All)
                {
                    return _session.Query<LeavePlanning>().Where(x => x.EmployeeID == id).ToList();
                }

                if (filterBy == Enums.GetLeavePlanningFilters.Outstanding)
                {
                    // Outstanding for one employee combines both conditions: the record is
                    // unprocessed and belongs to the employee.
                    return _session.Query<LeavePlanning>().Where(x => x.Processed == false).Where(x => x.EmployeeID == id).ToList();
                }
            }

            return null;
        }

        /// <summary>
        /// Considers only records whose Source is the web API value that RequestToLeavePlan stamps
        /// on new entries. Max over the nullable APILeavePlanningID yields null when no such record
        /// has one, and that case is reported as 0.
        /// </summary>
        public int GetMaxApiLeavePlanningId()
        {
            var maxApiId =
                _session.Query<LeavePlanning>().Where(x => x.Source == Constants.WebApiSource).Max(x => x.APILeavePlanningID);

            if (maxApiId.HasValue)
            {
                return maxApiId.Value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the record with that primary key, or null when none matches.
        /// </summary>
        public LeavePlanning GetLeavePlanning(int leavePlanningId)
        {
            return _session.Query<LeavePlanning>().Where(x => x.idLeavePlanning == leavePlanningId).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Forwards to RequestToLeavePlan, which runs its lookups on the manager's own session and
        /// writes errors into statusUpdate.
        /// </summary>
        public void ProcessImmediateLeavePlan(ISession session, LeavePlanningView leavePlanningRequest, LeavePlanning leavePlanning, LeavePlanningStatusUpdateView statusUpdate)
        {
            RequestToLeavePlan(leavePlanningRequest, leavePlanning, statusUpdate);
        }

        /// <summary>
        /// Validates the request field by field and copies accepted values onto leavePlanning. Each
        /// failing check calls AddError, sets ChangeStatus to ProcessingError and carries on, so
        /// the caller sees many problems at once. Some later checks, for the leave code and user
        /// defined leave, run only while ErrorMessage is still empty.
        /// </summary>
        public void RequestToLeavePlan(LeavePlanningView leavePlanningRequest, LeavePlanning leavePlanning, LeavePlanningStatusUpdateView status)
        {
            // empID stays 0 when the employee code is missing or unknown, and the hours and days
            // calculation further down is skipped in that case.
            var empID = 0;
            var phPlannerId = 0;

            // Resetting to an empty string makes ErrorMessage the single success signal that
            // ProcessLeavePlanningRequest reads.
            status.ErrorMessage = string.Empty;

            leavePlanning.APILeavePlanningID = leavePlanningRequest.LeavePlanningId;

            if (!string.IsNullOrEmpty(leavePlanningRequest.EmpCode))
            {
                // A lookup result of zero or less means the code was not found.
                empID = Helper.GetLookupIdByCode(_session, "Employee", leavePlanningRequest.EmpCode);
                if (empID <= 0)
                {
                    status.AddError("Employee Code does not exist.");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                }
                else
                {
                    leavePlanning.EmployeeID = empID;

                    // The employee's public holiday planner id is stored on the record and reused
                    // below when leave hours and days are worked out.
                    phPlannerId = Helper.GetEmployeePublicHolidayPlannerId(_session, leavePlanning.EmployeeID);
                    leavePlanning.PublicHolidayPlannerID = phPlannerId;
                }
            }
            else
            {
                status.AddError("Employee Code is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }

            // Runs whether or not the employee was found; a negative frequency from the helper is
            // treated as no valid frequency.
            leavePlanning.Frequency = Helper.GetEmployeePayFrequency(_session, leavePlanning.EmployeeID);
            if (leavePlanning.Frequency < 0)
            {
                status.AddError("Unable to locate a valid pay frequency for the employee");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }

            // When LeaveReason is empty no lookup happens, and the check below reports the reason
            // as not valid unless the entity already holds a positive id.
            if (!string.IsNullOrEmpty(leavePlanningRequest.LeaveReason))
            {
                leavePlanning.LeaveReasonID = Helper.GetLookupIdByCode(_session, "LeaveReason", leavePlanningRequest.LeaveReason);
            }

            if (!leavePlanning.LeaveReasonID.HasValue || leavePlanning.LeaveReasonID <= 0)
            {
                status.AddError($"LeaveReason {leavePlanningRequest.LeaveReason} is not valid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }

            if (!string.IsNullOrEmpty(leavePlanningRequest.LeaveType))
            {
                leavePlanning.LeaveTypeID = EmployeeEnums.LeaveTypeId(leavePlanningRequest.LeaveType);
            }

            // Zero counts as a valid leave type here; only null or negative results are rejected.
            if (!leavePlanning.LeaveTypeID.HasValue || leavePlanning.LeaveTypeID < 0)
            {
                status.AddError($"LeaveType {leavePlanningRequest.LeaveType} is not valid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }
            else
            {
                // The leave type belonging to the looked-up reason must equal the requested type.
                // For example, if the reason's type lookup gives 3, a request with type 2 is
                // rejected.
                if (leavePlanning.LeaveReasonID.HasValue && leavePlanning.LeaveReasonID > 0)
                {
                    var leaveTypeID = Helper.GetLeaveTypeIdByLeaveReasonId(_session, leavePlanning.LeaveReasonID);
                    if (leavePlanning.LeaveTypeID != leaveTypeID)
                    {
                        status.AddError($"LeaveType {leavePlanningRequest.LeaveType} does not match LeaveReason {leavePlanningRequest.LeaveReason}");
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                    }
                }

                if (leavePlanning.LeaveTypeID.HasValue && leavePlanning.LeaveTypeID > 0)
                {
                    // Payout leave does not need to be assigned to the employee; every other
                    // positive type must be.
                    if (leavePlanning.LeaveTypeID != (int)EmployeeEnums.ELeaveType.Payout)
                        if (!Helper.IsLeaveTypeAssigned(_session, leavePlanning.LeaveTypeID.Value, leavePlanning.EmployeeID))
                        {
                            status.AddError($"LeaveType {leavePlanningRequest.LeaveType} is not assigned to employee {leavePlanningRequest.EmpCode}");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                        }


                }

                // The leave code is checked only when no error has been recorded so far. UDL codes
                // are skipped here because the UDL block below checks them against the user
                // defined leave class.
                if (string.IsNullOrEmpty(status.ErrorMessage) &&
                    !string.IsNullOrEmpty(leavePlanningRequest.LeaveCode))
                {
                    if (leavePlanning.LeaveTypeID != EmployeeEnums.LeaveTypeId(EmployeeEnums.ELeaveType.UDL))
                    {
                        if (!Helper.VerifyEmployeeLeaveTypeAndCode(_session, leavePlanning.EmployeeID,
                            leavePlanning.LeaveTypeID.Value,
                            leavePlanningRequest.LeaveCode))
                        {
                            status.AddError(
                                $"Invalid combination of LeaveType and LeaveCode");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                        }
                    }
                }
            }

            // Dates are copied before they are validated, so the entity holds whatever the request
            // supplied even when a date is missing.
            leavePlanning.StartDate = leavePlanningRequest.StartDate;
            if (!leavePlanning.StartDate.HasValue)
            {
                status.AddError("StartDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }

            leavePlanning.EndDate = leavePlanningRequest.EndDate;
            if (!leavePlanning.EndDate.HasValue)
            {
                status.AddError("EndDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }

            if (leavePlanning.StartDate.HasValue)
            {
                if (leavePlanning.EndDate.HasValue)
                {
                    // Equal start and end dates pass; only a start that falls after the end is
                    // rejected.
                    if (leavePlanningRequest.StartDate > leavePlanningRequest.EndDate)
                    {
                        status.AddError("StartDate cannot later than EndDate");
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(leavePlanningRequest.ReferenceNumber))
            {
                leavePlanning.ReferenceNumber = leavePlanningRequest.ReferenceNumber;
            }

            // With Override set, hours (required) and days (optional) come from the request.
            // Without it, both are calculated by Helper.GetLeaveHoursDays from the dates, the
            // employee and the public holiday planner.
            leavePlanning.Override = leavePlanningRequest.Override;
            if (leavePlanning.Override)
            {
                if (!leavePlanningRequest.HoursTaken.HasValue)
                {
                    status.AddError("Override is true so HoursTaken must be supplied");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                }
                else
                {
                    leavePlanning.LeaveHoursTaken = leavePlanningRequest.HoursTaken.Value;
                }

                // LeaveDaysTaken is never set earlier on this new entity, so DaysTaken is copied
                // whenever the request supplies it.
                if (!leavePlanning.LeaveDaysTaken.HasValue)
                {
                    if (leavePlanningRequest.DaysTaken.HasValue)
                    {
                        leavePlanning.LeaveDaysTaken = leavePlanningRequest.DaysTaken.Value;
                    }
                }
            }
            else
            {
                // The calculation needs a found employee and both dates. If any of these is
                // missing, hours and days are not set here, and the matching errors have already
                // been recorded above.
                if (empID > 0)
                {
                    if (leavePlanning.EndDate.HasValue)
                    {
                        var endDate = leavePlanning.EndDate.Value;

                        if (leavePlanning.StartDate.HasValue)
                        {
                            var startDate = leavePlanning.StartDate.Value;

                            double hours, days;
                            Helper.GetLeaveHoursDays(_session, empID, startDate, endDate, phPlannerId, out hours, out days);

                            leavePlanning.LeaveDaysTaken = days;
                            leavePlanning.LeaveHoursTaken = hours;
                        }
                    }
                }
            }

            // Every record created here is marked with the web API source, which
            // GetMaxApiLeavePlanningId filters on. It also covers one period with process period
            // 0.
            leavePlanning.Source = Constants.WebApiSource;
            leavePlanning.NumberofPeriods = 1;
            leavePlanning.ProcessPeriodID = 0;

            // User defined leave is checked only when the type is valid and no error has been
            // recorded yet.
            if (leavePlanning.LeaveTypeID.HasValue && leavePlanning.LeaveTypeID >= 0 && string.IsNullOrEmpty(status.ErrorMessage))
            {
                if (leavePlanning.LeaveTypeID == EmployeeEnums.LeaveTypeId(EmployeeEnums.ELeaveType.UDL))
                {
                    if (leavePlanning.LeaveReasonID.HasValue)
                    {
                        if (leavePlanning.LeaveReasonID > 0)
                        {
                            // A negative class id from the helper means no user defined leave
                            // exists for this reason.
                            leavePlanning.UDLeaveClassID = Helper.GetUuserDefinedLeaveIdByLeaveReasonId(_session, leavePlanning.LeaveReasonID);
                            if (leavePlanning.UDLeaveClassID < 0)
                            {
                                status.AddError($"No User defined Leave is found for this UDL leave reason");
                                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                            }

                            // For UDL the leave code is mandatory and must fit the leave type,
                            // class, code and employee together.
                            if (!string.IsNullOrEmpty(leavePlanningRequest.LeaveCode))
                            {

                                if (!Helper.IsUdlProvidedCorrectCodeAndReason(_session, leavePlanning.LeaveTypeID.Value, leavePlanning.UDLeaveClassID.Value, leavePlanningRequest.LeaveCode, leavePlanning.EmployeeID))
                                {
                                    status.AddError($"Invalid LeaveReason {leavePlanningRequest.LeaveReason}, LeaveCode {leavePlanningRequest.LeaveCode} for employee {leavePlanningRequest.EmpCode}");
                                    status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                                }
                            }
                            else
                            {
                                status.AddError($"LeaveCode is required for User defined Leave");
                                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                            }
                        }
                        else
                        {
                            status.AddError($"LeaveReason {leavePlanningRequest.LeaveReason} is not valid");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
                        }
                    }
                }
            }

            // The API caller's name, type and id are copied onto the record whatever the
            // validation outcome.
            leavePlanning.APIUserDescription = leavePlanningRequest.ApiUserName;
            leavePlanning.APIUserTypeName = leavePlanningRequest.ApiUserType;
            leavePlanning.APIUserID = leavePlanningRequest.ApiUserId;

            // On failure the status time is restamped and ChangeStatusDate keeps only the date
            // part, so failed requests report when validation finished.
            if (!string.IsNullOrEmpty(status.ErrorMessage))
            {
                status.ChangeStatusDateTime = DateTime.UtcNow;
                status.ChangeStatusDate = status.ChangeStatusDateTime.GetValueOrDefault().Date;
                status.ChangeStatus = EmployeeEnums.EChangeStatus.ProcessingError.ToString();
            }
        }
    }
}
