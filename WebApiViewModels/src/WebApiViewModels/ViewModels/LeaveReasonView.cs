/*
 * One leave reason with its leave type's code, description and entitlement rules: pro rata and
 * maximum entitlement amounts, each paired with a period and an Each text field, plus an accrual
 * rate.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// A live leave reason with its leave type's entitlement rules (DorriRex's LeaveReasonViewMap
    /// reads it from a subselect).
    /// </summary>
    public class LeaveReasonView
    {
        /// <summary>
        /// The ids and PayrollLinkToken are non-nullable value types, unlike the entitlement
        /// amounts, which are null when not set.
        /// </summary>
        public virtual int LeaveReasonId { get; set; }
        public virtual string LeaveReasonCode { get; set; }
        public virtual string LeaveReasonDescription { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual string LeaveDescription { get; set; }
        public virtual Guid PayrollLinkToken { get; set; }
        public virtual int LeaveTypesId { get; set; }
        public virtual Nullable<decimal> ProrataEntitle { get; set; }
        public virtual string ProrataEach { get; set; }
        public virtual Nullable<decimal> ProrataPeriod { get; set; }
        public virtual string ProrataPeriodEach { get; set; }
        public virtual Nullable<decimal> EntitleMax { get; set; }
        public virtual string EntitleEach { get; set; }
        public virtual Nullable<decimal> EntitlePeriod { get; set; }
        public virtual string EntitlePeriodEach { get; set; }
        /// <summary>
        /// IsHourly is held as text, not a bool; its accepted values are not defined here.
        /// </summary>
        public virtual string IsHourly { get; set; }
        public virtual Nullable<decimal> AccrualRate { get; set; }
    }
}
