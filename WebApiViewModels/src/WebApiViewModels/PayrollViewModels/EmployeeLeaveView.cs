/*
 * Holds one leave balance row for an employee as plain read-write properties, with no validation
 * or logic. EmployeeView lists these in EmployeeLeaves. Dates and quantities are Nullable, so an
 * unset value stays null rather than becoming zero or the minimum date.
 */
using System;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeLeaveView
    {

        /// <summary>
        /// The key is a plain int and defaults to 0 when not set.
        /// </summary>
        public virtual int idEmployeeLeave { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string Surname { get; set; }
        public virtual Nullable<bool> Terminated { get; set; }
        public virtual Nullable<DateTime> TerminationDate { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual Nullable<double> YTDLoading { get; set; }
        public virtual Nullable<DateTime> PostEntDate { get; set; }
        /// <summary>
        /// Hours and days are stored side by side as separate doubles, and nothing here converts
        /// one into the other. HoursPerDay and DaysPerWeek at the end are kept as values, not
        /// applied.
        /// </summary>
        public virtual Nullable<double> PostEntHours { get; set; }
        public virtual Nullable<double> PostEntDays { get; set; }
        public virtual Nullable<DateTime> PostProDate { get; set; }
        public virtual Nullable<double> PostProHours { get; set; }
        public virtual Nullable<double> PostProDays { get; set; }
        public virtual Nullable<DateTime> CurrentAccrualDate { get; set; }
        public virtual Nullable<double> CurrentAccrualHours { get; set; }
        public virtual Nullable<double> PreEntHours { get; set; }
        public virtual Nullable<double> PreEntDays { get; set; }
        public virtual Nullable<DateTime> TakenDate { get; set; }
        public virtual Nullable<double> TakenHours { get; set; }
        public virtual Nullable<bool> SuspendEnt { get; set; }
        public virtual Nullable<bool> FirstEntPeriod { get; set; }
        public virtual Nullable<double> Pre78EntHours { get; set; }
        public virtual Nullable<double> Pre78EntDays { get; set; }
        public virtual Nullable<bool> Grant { get; set; }
        public virtual Nullable<int> NonEntMonths { get; set; }
        /// <summary>
        /// SuspendFrom and SuspendTo are independent, and no check here keeps the start on or
        /// before the end.
        /// </summary>
        public virtual Nullable<DateTime> SuspendFrom { get; set; }
        public virtual Nullable<DateTime> SuspendTo { get; set; }
        public virtual Nullable<bool> NonEntMet { get; set; }
        public virtual string CostCode { get; set; }
        public virtual Nullable<double> LeaveShifts { get; set; }
        public virtual Nullable<double> HoursPerDay { get; set; }
        public virtual Nullable<double> DaysPerWeek { get; set; }
    }
}
