/*
 * One leave balance of an employee, found by employee number and leave type or code, with the
 * current accrual date and hours, hours per day and days per week, the PostEnt, PostPro and PreEnt
 * amounts, what was taken, and termination. Every member after the three strings is nullable, so
 * null means no value stored rather than zero.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeLeaveView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string LeaveType { get; set; }
        public virtual string LeaveCode { get; set; }
        public virtual Nullable<DateTime> CurrentAccrualDate { get; set; }
        public virtual Nullable<double> CurrentAccrualHours { get; set; }
        public virtual Nullable<double> HoursPerDay { get; set; }
        public virtual Nullable<double> DaysPerWeek { get; set; }
        public virtual Nullable<DateTime> PostEntDate { get; set; }
        public virtual Nullable<double> PostEntDays { get; set; }
        public virtual Nullable<double> PostEntHours { get; set; }
        public virtual Nullable<DateTime> PostProDate { get; set; }
        public virtual Nullable<double> PostProDays { get; set; }
        public virtual Nullable<double> PostProHours { get; set; }
        public virtual Nullable<double> PreEntDays { get; set; }
        public virtual Nullable<double> PreEntHours { get; set; }
        public virtual Nullable<DateTime> TakenDate { get; set; }
        public virtual Nullable<double> TakenHours { get; set; }
        /// <summary>
        /// Three states: true, false, or null when nothing is stored.
        /// </summary>
        public virtual Nullable<bool> Terminated { get; set; }
        public virtual Nullable<DateTime> TerminationDate { get; set; }
    }
}
