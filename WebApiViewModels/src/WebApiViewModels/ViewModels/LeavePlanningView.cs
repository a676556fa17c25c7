/*
 * One leave planning entry: employee, leave type, reason and code, reference number, date range,
 * hours and days taken, status and API user fields.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class LeavePlanningView
    {
        public virtual Nullable<int> LeavePlanningId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveReason { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual Nullable<DateTime> StartDate { get; set; }
        public virtual Nullable<DateTime> EndDate { get; set; }
        /// <summary>
        /// Override and ApiUserId are not nullable, so when unset they read as false and 0.
        /// </summary>
        public virtual bool Override { get; set; }
        /// <summary>
        /// Both taken figures are double, not decimal.
        /// </summary>
        public virtual Nullable<double> HoursTaken { get; set; }
        public virtual Nullable<double> DaysTaken { get; set; }
        public virtual string ChangeStatus { get; set; }
        public virtual int ApiUserId { get; set; }
        public virtual string ApiUserName { get; set; }
        public virtual string ApiUserType { get; set; }
    }
}
