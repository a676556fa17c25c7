/*
 * One leave line of an employee change: leave type and code, entitlement and pro rata dates with
 * their hours, rate, cost account and leave loading figures.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeLeaveView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveCode { get; set; }
        /// <summary>
        /// Each date is paired with an hours figure; either side of a pair can be null on its own.
        /// </summary>
        public virtual Nullable<DateTime> EntitlementDate { get; set; }
        public virtual Nullable<decimal> EntitlementHours { get; set; }
        public virtual Nullable<DateTime> ProRataDate { get; set; }
        public virtual Nullable<decimal> ProRataHours { get; set; }
        public virtual Nullable<bool> FirstEntitlementPeriod { get; set; }
        /// <summary>
        /// NonEntMonths is a nullable int; no range is set here.
        /// </summary>
        public virtual Nullable<int> NonEntMonths { get; set; }
        public virtual Nullable<decimal> Rate { get; set; }
        public virtual string CostAccount { get; set; }
        public virtual string LeaveLoadingClass { get; set; }
        public virtual Nullable<decimal> YTDLeaveLoading { get; set; }
    }
}
