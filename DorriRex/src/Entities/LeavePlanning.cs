/*
 * Records one planned leave entry for an employee as settable properties with no behaviour of its
 * own. Most references and amounts are Nullable, so null stands for "not set" and is distinct from
 * zero. The bool flags, EmployeeID and APIUserID fall back to false or 0 instead.
 */
namespace DorriRex.Entities
{
    using System;

    public class LeavePlanning
    {
        public virtual int idLeavePlanning { get; set; }
        public virtual int EmployeeID { get; set; }
        public virtual Nullable<int> PublicHolidayPlannerID { get; set; }
        public virtual Nullable<int> LeaveTypeID { get; set; }
        public virtual Nullable<int> LeaveReasonID { get; set; }
        /// <summary>
        /// Nothing here relates StartDate to EndDate. Comparing two of these with &lt; yields false
        /// whenever either is null, so a missing date never counts as earlier or later.
        /// </summary>
        public virtual Nullable<System.DateTime> StartDate { get; set; }
        public virtual Nullable<System.DateTime> EndDate { get; set; }
        public virtual bool Override { get; set; }
        /// <summary>
        /// Arithmetic on these Nullable&lt;double&gt; values is lifted: LeaveDaysTaken + 1 is null
        /// while LeaveDaysTaken is null.
        /// </summary>
        public virtual Nullable<double> LeaveDaysTaken { get; set; }
        public virtual Nullable<double> LeaveHoursTaken { get; set; }
        public virtual bool SeparatePayAdvice { get; set; }
        public virtual bool PayInAdvance { get; set; }
        public virtual Nullable<int> NumberofPeriods { get; set; }
        public virtual bool Processed { get; set; }
        public virtual bool DoNotProcess { get; set; }
        public virtual Nullable<int> ProcessPeriodID { get; set; }
        public virtual Nullable<int> LastProcessPeriodID { get; set; }
        public virtual Nullable<double> LeaveHoursPaid { get; set; }
        public virtual Nullable<double> LeaveHoursProcessed { get; set; }
        public virtual Nullable<int> Source { get; set; }
        public virtual Nullable<int> UDLeaveClassID { get; set; }
        public virtual Nullable<int> Frequency { get; set; }
        public virtual Nullable<int> LeaveApplicationID { get; set; }
        public virtual Nullable<int> APILeavePlanningID { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual int APIUserID { get; set; }
        public virtual string APIUserDescription { get; set; }
        public virtual string APIUserTypeName { get; set; }
    }
}
