/*
 * Validates incoming leave requests against payroll data through one NHibernate session and, when
 * they pass, stores them as LeaveApplication records. ProcessLeaveApplicationRequest is the entry
 * point. It skips requests whose API id is already stored. Otherwise, inside a transaction, it
 * lets RequestToLeaveApplication fill a new entity and gather error text into the status view, and
 * it saves only when no error was recorded. The constructor fixes the source code stamped on
 * filled records and whether reference-number checks run. The other public methods are read-only
 * queries on the same session.
 */
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using DorriRex.Entities;
using DorriRex.Utils;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;

namespace DorriRex.Managers {
    /// <summary>
    /// All lookups, validations and the save run on the session given to the constructor, so a
    /// caller's open transaction or pending changes on that session are visible here.
    /// </summary>
    public class LeaveApplicationManager {
        private readonly ISession _session;
        private readonly int _importSource;
        /// <summary>
        /// Written to LeaveApplication.Source on each filled record and used by
        /// GetMaxApiLeaveApplicationId to restrict the maximum to records from this source.
        /// </summary>
        private readonly string _importSourceCode;
        /// <summary>
        /// When true, RequestToLeaveApplication also compares the request against stored records
        /// with the same reference number, for cancellations and exact duplicates.
        /// </summary>
        private readonly bool _checkReferenceNumber;

        public LeaveApplicationManager(ISession session, int? importSource = Constants.WebApiSource, bool checkReferenceNumberOnSave = false) {
            _session = session;
            // Convert.ToInt32 on a null int? gives 0, so passing null explicitly stores 0 rather
            // than throwing.
            _importSource = Convert.ToInt32(importSource);
            _checkReferenceNumber = checkReferenceNumberOnSave;
            // Any source other than ZalsaZoImport, null included, maps to the WebApi source code.
            _importSourceCode = importSource == Constants.ZalsaZoImport ? Constants.ZalsaZoSourceCode : Constants.WebApiSourceCode;
        }

        /// <summary>
        /// Returns "PickedUp" when the record was saved or already existed, and "Rejected" with
        /// error text when validation failed or an exception occurred. It returns null when a
        /// record with the same API id shows up between validation and save.
        /// </summary>
        public LeaveApplicationStatusUpdateView ProcessLeaveApplicationRequest(LeaveApplicationView leaveApplicationRequest) {
            // Starts pessimistic: the status is Rejected unless validation clears it, and a
            // missing request id is reported as 0.
            var statusUpdate = new LeaveApplicationStatusUpdateView {
                LeaveApplicationId = leaveApplicationRequest.LeaveApplicationId ?? 0,
                ChangeStatus = "Rejected",
                ChangeStatusDateTime = DateTime.UtcNow
            };
            // ChangeStatusDateTime was just set, so the left side is used and ChangeStatusDate
            // keeps the time of day; the error path in RequestToLeaveApplication later overwrites
            // both with a date-only value.
            statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime ?? statusUpdate.ChangeStatusDateTime.GetValueOrDefault();
            statusUpdate.EmpCode = leaveApplicationRequest.EmpCode;

            // A request whose API id is already stored is answered as PickedUp without opening a
            // transaction, so resending the same request gets the same reply instead of an error.
            if (Helper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplicationRequest.LeaveApplicationId).Count > 0) {
                statusUpdate.ChangeStatus = "PickedUp";
                return statusUpdate;
            }

            // The transaction covers the validation reads and the save, and each path that does
            // not save rolls it back.
            var transaction = _session.BeginTransaction();
            try {
                var pickedUp = false;
                var leaveApplication = new LeaveApplication();

                // RequestToLeaveApplication resets ErrorMessage to empty before checking, so an
                // empty message afterwards means every check passed.
                ProcessImmediateLeaveApp(_session, leaveApplicationRequest, leaveApplication, statusUpdate);

                if (string.IsNullOrEmpty(statusUpdate.ErrorMessage)) {
                    statusUpdate.ChangeStatus = "PickedUp";
                    pickedUp = true;
                }

                if (pickedUp) {
                    // Repeats the id lookup inside the transaction just before saving. If a
                    // matching record now exists, the transaction is rolled back and null is
                    // returned, so callers must handle a null result as well as a status.
                    if (Helper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplicationRequest.LeaveApplicationId).Count == 0) {
                        _session.Save(leaveApplication);

                        // IsActive guards the commit and each rollback so that a transaction
                        // already ended on the session is not ended a second time.
                        if (transaction.IsActive)
                            transaction.Commit();
                    }
                    else {
                        if (transaction.IsActive)
                            transaction.Rollback();
                        return null;
                    }
                }
                else {
                    if (transaction.IsActive)
                        transaction.Rollback();
                }
            }
            catch (Exception ex) {
                // Any exception from validation or the save rolls back and turns into a Rejected
                // status carrying the full exception text, stack trace included.
                if (transaction.IsActive)
                    transaction.Rollback();

                statusUpdate.ChangeStatus = "Rejected";
                statusUpdate.ErrorMessage = ex.ToString();
            }

            // Caps the message at 500 characters; a 1200-character exception text, for example,
            // keeps only its first 500.
            if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage) && statusUpdate.ErrorMessage.Length > 500)
                statusUpdate.ErrorMessage = statusUpdate.ErrorMessage.Substring(0, 500);

            return statusUpdate;
        }

        /// <summary>
        /// With no employee code, ById compares idFinaliseLeaveApplication to 0, because empId is
        /// still 0 there. With a code, an unknown employee gives null, and ById and All both return
        /// all of that employee's records. A filter value that no branch handles falls through to
        /// null.
        /// </summary>
        public IEnumerable<LeaveApplication> GetLeaveApplicationList(Enums.GetLeaveApplicationFilters filterBy, string empCode) {
            var empId = 0;

            if (string.IsNullOrEmpty(empCode)) {
                if (filterBy == Enums.GetLeaveApplicationFilters.ById) {
                    return _session.Query<LeaveApplication>().Where(x => x.idFinaliseLeaveApplication == empId).ToList();
                }
                if (filterBy == Enums.GetLeaveApplicationFilters.All) {
                    return _session.Query<LeaveApplication>().ToList();
                }
                if (filterBy == Enums.GetLeaveApplicationFilters.Outstanding) {
                    return _session.Query<LeaveApplication>().Where(x => x.Processed == false).ToList();
                }
            }
            else {
                // The code is resolved to the numeric employee id, which is what
                // LeaveApplication.EmployeeID stores.
                var emp = Helper.GetEmployee(_session, empCode);
                if (emp == null)
                    return null;
                empId = emp.idEmployee;
                if (filterBy == Enums.GetLeaveApplicationFilters.ById) {
                    return _session.Query<LeaveApplication>().Where(x => x.EmployeeID == empId).ToList();
                }
                if (filterBy == Enums.GetLeaveApplicationFilters.All) {
                    return _session.Query<LeaveApplication>().Where(x => x.EmployeeID == empId).ToList();
                }
                if (filterBy == Enums.GetLeaveApplicationFilters.Outstanding) {
                    return _session.Query<LeaveApplication>().Where(x => x.Processed == false).Where(x => x.EmployeeID == empId).ToList();
                }
            }
            return null;
        }

        public int GetMaxApiLeaveApplicationId() {
            // MAX over a nullable column yields null when no record has this source, which is then
            // reported as 0.
            var leaveApplicationId = _session.Query<LeaveApplication>().Where(x => x.Source == _importSourceCode).Max(x => x.APILeavePlanningID);
            return leaveApplicationId ?? 0;
        }

        public LeaveApplication GetLeaveApplication(int leaveApplicationId) {
            // Materialises every record with this API id and returns the first, or null when there
            // is none.
            return _session.Query<LeaveApplication>().Where(x => x.APILeavePlanningID == leaveApplicationId).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Splits the stored records with this reference number by the sign of their hours. Hours
        /// of zero or more count as taken, and negative hours count as cancellations. For example,
        /// 8, 4 and -4 give LeaveHours 12 and CanceledHours 4. Returns null when no record matches.
        /// </summary>
        public LeaveApplicationRefView GetLeaveApplicationByRef(string referenceNumber) {
            var leaveApp = new LeaveApplicationRefView();
            var leaveApps = Helper.GetLeaveApplicationsByReferenceNumber(_session, referenceNumber).ToList();
            if (leaveApps.Count > 0) {
                double? takenTotal = 0;
                double? cancelledTotal = 0;

                for (var i = 0; i < leaveApps.Count; i++) {
                    if (leaveApps[i].LeaveHoursTaken >= 0) {
                        takenTotal += leaveApps[i].LeaveHoursTaken;
                    }
                    else {
                        cancelledTotal += leaveApps[i].LeaveHoursTaken;
                    }
                }

                leaveApp.LeaveHours = takenTotal;
                leaveApp.CanceledHours = Math.Abs(cancelledTotal.Value);

                return leaveApp;
            }
            return null;
        }

        /// <summary>
        /// Delegates straight to RequestToLeaveApplication, which queries through the manager's own
        /// session.
        /// </summary>
        public void ProcessImmediateLeaveApp(ISession session, LeaveApplicationView leaveApplicationRequest, LeaveApplication leaveApplication, LeaveApplicationStatusUpdateView statusUpdate) {
            RequestToLeaveApplication(leaveApplicationRequest, leaveApplication, statusUpdate);
        }

        /// <summary>
        /// Copies the request into the entity while validating it. Most failures append through
        /// AddError and validation continues, so one request can gather several messages. Only the
        /// two duplicate checks return early. The reference-number checks assign ErrorMessage
        /// directly, replacing any earlier text.
        /// </summary>
        public void RequestToLeaveApplication(LeaveApplicationView leaveApplicationRequest, LeaveApplication leaveApplication, LeaveApplicationStatusUpdateView status) {
            var empId = 0;
            var phpId = 0;

            // Later steps test for an empty ErrorMessage to decide whether dependent checks run,
            // so this reset must come first.
            status.ErrorMessage = string.Empty;
            leaveApplication.APILeavePlanningID = leaveApplicationRequest.LeaveApplicationId;

            // A stored record with the same API id ends validation before any other field of the
            // entity is set.
            if (Helper.GetLeaveApplicationByApiLeavePlanningId(_session, leaveApplication.APILeavePlanningID).Count > 0) {
                status.AddError($"The leave application with leave application Id {leaveApplicationRequest.ApiLeavePlanningId} has been already posted into Valbedor payroll.");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                return;
            }

            // A stored record matching employee code, dates, reference number and leave reason
            // also counts as already posted.
            if (Helper.GetLeaveApplicationByReference(_session, leaveApplicationRequest.EmpCode, leaveApplicationRequest.StartDate.Value, leaveApplicationRequest.EndDate.Value, leaveApplicationRequest.ReferenceNumber, leaveApplicationRequest.LeaveReason).Count > 0) {
                status.AddError($"The leave application with reference {leaveApplicationRequest.ReferenceNumber} has been already posted into Valbedor payroll.");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                return;
            }

            if (!string.IsNullOrEmpty(leaveApplicationRequest.EmpCode)) {
                empId = Helper.GetEmployeeIdByCode(_session, leaveApplicationRequest.EmpCode);
                // When the code is unknown or missing, empId stays 0 and the entity gets no
                // employee, but validation continues so the remaining errors are still reported.
                if (empId <= 0) {
                    status.AddError("Employee Code does not exist.");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                }
                else {
                    leaveApplication.EmployeeID = empId;

                    phpId = Helper.GetEmployeePublicHolidayPlannerId(_session, leaveApplication.EmployeeID);
                    leaveApplication.PublicHolidayPlannerID = phpId;
                }
            }
            else {
                status.AddError("Employee Code is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }

            // The pay frequency lookup runs even without a resolved employee; a negative result
            // signals that none was found.
            leaveApplication.Frequency = Helper.GetEmployeePayFrequency(_session, leaveApplication.EmployeeID);
            if (leaveApplication.Frequency < 0) {
                status.AddError("Unable to locate a valid pay frequency for the employee");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }

            if (!string.IsNullOrEmpty(leaveApplicationRequest.LeaveReason))
                leaveApplication.LeaveReasonID = Helper.GetLeaveLeaveReasonIdByCode(_session, leaveApplicationRequest.LeaveReason);

            // The reason id must resolve to a positive value; a missing LeaveReason leaves it null
            // and is reported here.
            if (!leaveApplication.LeaveReasonID.HasValue || leaveApplication.LeaveReasonID <= 0) {
                status.AddError($"LeaveReason {leaveApplicationRequest.LeaveReason} is not valid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }

            // An explicit LeaveType is converted directly. When it is absent or negative, the
            // else-if below derives it from the leave reason instead.
            if (!string.IsNullOrEmpty(leaveApplicationRequest.LeaveType))
                leaveApplication.LeaveTypeID = EmployeeEnums.LeaveTypeId(leaveApplicationRequest.LeaveType);
            if (!leaveApplication.LeaveTypeID.HasValue || leaveApplication.LeaveTypeID < 0) {
                // With an invalid reason no type can be derived, so only the reason error from
                // above is reported.
                if (leaveApplication.LeaveReasonID.HasValue && leaveApplication.LeaveReasonID > 0) {
                    leaveApplication.LeaveTypeID = Helper.GetLeaveTypeIdByLeaveReasonId(_session, leaveApplication.LeaveReasonID);
                    if (leaveApplication.LeaveTypeID < 0) {
                        status.AddError($"LeaveType {leaveApplicationRequest.LeaveType} is not valid");
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                    }
                }
            }
            else {
                if (leaveApplication.LeaveReasonID > 0) {
                    // An explicitly given type must equal the type that the leave reason maps to.
                    if (leaveApplication.LeaveTypeID != Helper.GetLeaveTypeIdByLeaveReasonId(_session, leaveApplication.LeaveReasonID)) {
                        status.AddError($"LeaveType {leaveApplicationRequest.LeaveType} does not match LeaveReason {leaveApplicationRequest.LeaveReason}");
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                    }
                }

                if (leaveApplication.LeaveTypeID > 0) {
                    // Accumulated time is exempt from the check that the type is assigned to the
                    // employee.
                    if (leaveApplication.LeaveTypeID != (int)EmployeeEnums.ELeaveType.AccumulatedTime) {
                        if (!Helper.IsLeaveTypeAssigned(_session, leaveApplication.LeaveTypeID.Value, leaveApplication.EmployeeID)) {
                            status.AddError($"LeaveType {leaveApplicationRequest.LeaveType} is not assigned to employee {leaveApplicationRequest.EmpCode}");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                        }
                    }
                }
                if (string.IsNullOrEmpty(status.ErrorMessage)) //validation between code and type
                {
                    // The code-to-type check runs only for non-UDL types; user-defined leave codes
                    // are checked in the block below.
                    if (!string.IsNullOrEmpty(leaveApplicationRequest.LeaveCode)) {
                        if (leaveApplication.LeaveTypeID != EmployeeEnums.LeaveTypeId(EmployeeEnums.ELeaveType.UserDefinedLeave)) {
                            if (!Helper.VerifyEmployeeLeaveTypeAndCode(_session, leaveApplication.EmployeeID, leaveApplication.LeaveTypeID.Value, leaveApplicationRequest.LeaveCode)) {
                                status.AddError("Invalid combination of LeaveType and LeaveCode");
                                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                            }
                        }
                    }
                }
            }

            // User-defined leave needs three things: a class found from the reason, a LeaveCode,
            // and a valid combination of code, reason and employee for that class.
            if (leaveApplication.LeaveTypeID.HasValue && leaveApplication.LeaveTypeID >= 0 && string.IsNullOrEmpty(status.ErrorMessage)) {
                if (leaveApplication.LeaveTypeID == EmployeeEnums.LeaveTypeId(EmployeeEnums.ELeaveType.UserDefinedLeave)) {
                    if (leaveApplication.LeaveReasonID.HasValue && leaveApplication.LeaveReasonID > 0) {
                        leaveApplication.UDLeaveClassID = Helper.GetUuserDefinedLeaveIdByLeaveReasonId(_session, leaveApplication.LeaveReasonID);
                        if (leaveApplication.UDLeaveClassID < 0) {
                            status.AddError("No User defined Leave is found for this UDL leave reason");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                        }

                        if (!string.IsNullOrEmpty(leaveApplicationRequest.LeaveCode)) {
                            if (!Helper.IsUdlProvidedCorrectCodeAndReason(_session, leaveApplication.LeaveTypeID.Value, leaveApplication.UDLeaveClassID.Value, leaveApplicationRequest.LeaveCode, leaveApplication.EmployeeID)) {
                                status.AddError($"Invalid LeaveReason {leaveApplicationRequest.LeaveReason}, LeaveCode {leaveApplicationRequest.LeaveCode} for employee {leaveApplicationRequest.EmpCode}");
                                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                            }
                        }
                        else {
                            status.AddError("LeaveCode is required for User defined Leave");
                            status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                        }
                    }
                    else {
                        status.AddError($"LeaveReason {leaveApplicationRequest.LeaveReason} is not valid");
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                    }
                }
            }

            leaveApplication.StartDate = leaveApplicationRequest.StartDate;
            if (!leaveApplication.StartDate.HasValue) {
                status.AddError("StartDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }

            leaveApplication.EndDate = leaveApplicationRequest.EndDate;
            if (!leaveApplication.EndDate.HasValue) {
                status.AddError("EndDate is required");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }

            if (leaveApplication.StartDate.HasValue && leaveApplication.EndDate.HasValue) {
                // Compares the request's dates, which were copied to the entity just above; a
                // start on the same day as the end is allowed.
                if (leaveApplicationRequest.StartDate > leaveApplicationRequest.EndDate) {
                    status.AddError("StartDate cannot later than EndDate");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                }
            }

            // Reference-number checks. A negative-hours request is a cancellation and needs at
            // least one stored positive entry with the same reference. Any request is a duplicate
            // when a stored entry matches it on employee, hours, dates and reason.
            if (_checkReferenceNumber) {
                var leaveApplications = Helper.GetLeaveApplicationsByReferenceNumber(_session, leaveApplicationRequest.ReferenceNumber).ToList();
                if (leaveApplicationRequest.LeaveHours < 0) {
                    if (!leaveApplications.Any(l => l.LeaveHoursTaken > 0.0)) {
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                        status.ErrorMessage = "No leave with matching Reference Number found when cancelling leave.";
                    }
                }

                if (leaveApplications.Any(l => l.EmployeeID == leaveApplication.EmployeeID && l.LeaveHoursTaken == leaveApplicationRequest.LeaveHours && l.StartDate == leaveApplication.StartDate && l.EndDate == leaveApplication.EndDate && l.LeaveReasonID == leaveApplication.LeaveReasonID)) {
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                    status.ErrorMessage = "Duplicate leave with same Reference Number found when submitting leave.";
                }
            }

            leaveApplication.Override = leaveApplicationRequest.Override;
            if (leaveApplication.Override) {
                if (!leaveApplicationRequest.LeaveHours.HasValue) {
                    status.AddError("Override is true so LeaveHours must be supplied");
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
                }
                else {
                    // Override keeps the caller's hours, rounded to 4 decimal places with
                    // decimal.Round's default to-even midpoint rule; 7.123456 becomes 7.1235.
                    leaveApplication.LeaveHoursTaken = (double)(decimal.Round((decimal)leaveApplicationRequest.LeaveHours.Value, 4) + 0.0000m);
                }
                // Days are optional under override and are copied only when supplied and not
                // already set on the entity.
                if (!leaveApplication.LeaveDaysTaken.HasValue && leaveApplicationRequest.LeaveDays.HasValue) {
                    leaveApplication.LeaveDaysTaken = (double)(decimal.Round(leaveApplicationRequest.LeaveDays.Value, 4) + 0.0000m);
                }

            }
            else {
                // Without override, hours and days are filled only when the employee resolved and
                // both dates are present. Supplied hours take hours and days from the request.
                // Otherwise both are computed from the date range, the employee and the public
                // holiday planner.
                if (empId > 0) {
                    if (leaveApplication.EndDate != null) {
                        var endDate = (DateTime)leaveApplication.EndDate;
                        if (leaveApplication.StartDate != null) {
                            if (leaveApplicationRequest.LeaveHours != null) {
                                leaveApplication.LeaveHoursTaken = (double)(decimal.Round((decimal)leaveApplicationRequest.LeaveHours.Value, 4) + 0.0000m);
                                leaveApplication.LeaveDaysTaken = (double)(decimal.Round(leaveApplicationRequest.LeaveDays.Value, 4) + 0.0000m);
                            }
                            else {
                                var startDate = (DateTime)leaveApplication.StartDate;
                                Helper.GetLeaveHoursDays(_session, empId, startDate, endDate, phpId, out var hours, out var days);
                                leaveApplication.LeaveDaysTaken = (double)(decimal.Round((decimal)days, 4) + 0.0000m);
                                leaveApplication.LeaveHoursTaken = (double)(decimal.Round((decimal)hours, 4) + 0.0000m);
                            }
                        }
                    }
                }
            }

            // Set whether or not validation passed; the entity is only persisted by the caller
            // when the status has no error.
            leaveApplication.Source = _importSourceCode;
            leaveApplication.NumberofPeriods = null;

            leaveApplication.ReferenceNumber = leaveApplicationRequest.ReferenceNumber;
            leaveApplication.APIUserDescription = leaveApplicationRequest.ApiUserName;
            leaveApplication.APIUserTypeName = leaveApplicationRequest.ApiUserType;
            leaveApplication.APIUserID = leaveApplicationRequest.ApiUserId;
            leaveApplication.APIUserGroupCode = leaveApplicationRequest.ApiUserGroupCode;

            // Any error refreshes the timestamp, truncates ChangeStatusDate to the date and forces
            // Rejected, so the caller sees one consistent rejection whatever order the checks
            // failed in.
            if (!string.IsNullOrEmpty(status.ErrorMessage)) {
                status.ChangeStatusDateTime = DateTime.UtcNow;

                status.ChangeStatusDate = status.ChangeStatusDateTime.Value.Date;
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Rejected.ToString();
            }
        }
    }
}
