/*
 * One leave application: employee, leave type, reason and code, reference number, date range,
 * hours and days, status, and the API user fields.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class LeaveApplicationView
    {
        public virtual Nullable<int> LeaveApplicationId { get; set; }
        /// <summary>
        /// Non-nullable, so an unset ApiLeavePlanningId reads as 0.
        /// </summary>
        public virtual int ApiLeavePlanningId { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveReason { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual Nullable<DateTime> StartDate { get; set; }
        public virtual Nullable<DateTime> EndDate { get; set; }
        public virtual Nullable<bool> PayInAdvance { get; set; }
        /// <summary>
        /// A plain bool, false when unset.
        /// </summary>
        public virtual bool Override { get; set; }
        /// <summary>
        /// LeaveHours is double while LeaveDays is decimal; moving a value between them needs an
        /// explicit cast.
        /// </summary>
        public virtual Nullable<double> LeaveHours { get; set; }
        public virtual Nullable<decimal> LeaveDays { get; set; }
        public virtual string ChangeStatus { get; set; }
        /// <summary>
        /// ApiUserId is a non-nullable int, so an unset value reads as 0.
        /// </summary>
        public virtual int ApiUserId { get; set; }
        public virtual string ApiUserName { get; set; }
        public virtual string ApiUserType { get; set; }
        public virtual string ApiUserGroupCode { get; set; }
    }
}
