/*
 * Holds one staged leave row: type and code as strings, entitlement and pro-rata dates with hour
 * amounts, a rate and an int ChangeType. AddToLeave on the parent fills EmpCode and the
 * StagedEmployee link.
 */
namespace DorriRex.Entities
{
    using System;

    public class StagedEmployeeLeave
    {
        public virtual int idStagedEmployeeLeave { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual string CostAccount { get; set; }
        public virtual string LeaveLoadingClass { get; set; }
        public virtual Nullable<decimal> YTDLeaveLoading { get; set; }
        public virtual Nullable<System.DateTime> EntitlementDate { get; set; }
        /// <summary>
        /// EntitlementHours and ProRataHours are Nullable&lt;decimal&gt;, so EntitlementHours +
        /// ProRataHours is null if either is null. Use GetValueOrDefault() to treat a missing value
        /// as 0.
        /// </summary>
        public virtual Nullable<decimal> EntitlementHours { get; set; }
        public virtual Nullable<System.DateTime> ProRataDate { get; set; }
        public virtual Nullable<decimal> ProRataHours { get; set; }
        public virtual int ChangeType { get; set; }
        public virtual Nullable<decimal> Rate { get; set; }
        public virtual Nullable<int> NonEntMonths { get; set; }
        public virtual string FirstEntitlementPeriod { get; set; }
        public virtual StagedEmployee StagedEmployee { get; set; }
    }
}
