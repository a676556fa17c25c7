/*
 * Describes one employee's standing for one leave type as a flat row. It holds names and
 * termination state, the PostEnt, PostPro, PreEnt and Pre78Ent balance groups, accrual and taken
 * figures, suspension settings, work-pattern figures and three hour totals. Every property but the
 * id can be null, so any figure may be absent and readers must check for a value before using it.
 */
using System;
using System.ServiceModel;

namespace WebApiViewModels.PayrollViewModels
{
    /// <summary>
    /// [Serializable] lets serializers that honor it write the backing fields of these
    /// auto-properties rather than the properties themselves.
    /// </summary>
    [Serializable()]
	public class EmployeeLeaveBalanceChangesSinceView
	{
		public virtual int idEmployeeLeave { get; set; }

		public virtual string  EmpCode { get; set; }

		public virtual string  FirstName { get; set; }

		public virtual string  Surname { get; set; }

		/// <summary>
		/// Terminated and TerminationDate are set independently, and nothing here keeps one
		/// consistent with the other.
		/// </summary>
		public virtual bool? Terminated { get; set; }

		public virtual DateTime? TerminationDate { get; set; }

		public virtual string  LeaveType { get; set; }

		public virtual string  LeaveCode { get; set; }

		public virtual double? YTDLoading { get; set; }

		public virtual DateTime? PostEntDate { get; set; }

		public virtual double? PostEntHours { get; set; }

		public virtual double? PostEntDays { get; set; }

		public virtual DateTime? PostProDate { get; set; }

		public virtual double? PostProHours { get; set; }

		public virtual double? PostProDays { get; set; }

		public virtual DateTime? CurrentAccrualDate { get; set; }

		public virtual double? CurrentAccrualHours { get; set; }

		public virtual double? PreEntHours { get; set; }

		public virtual double? PreEntDays { get; set; }

		public virtual DateTime? TakenDate { get; set; }

		public virtual double? TakenHours { get; set; }

		public virtual bool? SuspendEnt { get; set; }

		public virtual bool? FirstEntPeriod { get; set; }

		public virtual double? Pre78EntHours { get; set; }

		public virtual double? Pre78EntDays { get; set; }

		public virtual bool? Grant { get; set; }

		public virtual int? NonEntMonths { get; set; }

		public virtual DateTime? SuspendFrom { get; set; }

		public virtual DateTime? SuspendTo { get; set; }

		public virtual bool? NonEntMet { get; set; }

		public virtual string  CostCode { get; set; }

		public virtual double? LeaveShifts { get; set; }

		public virtual double? HoursPerDay { get; set; }

		public virtual double? DaysPerWeek { get; set; }

		public virtual string  ExternalLeaveCode { get; set; }

		public virtual DateTime? EffectiveDate { get; set; }

		/// <summary>
		/// Unlike EmployeesLeaveBalanceView, this row ends with hour-only totals and has no
		/// matching day figures.
		/// </summary>
		public virtual double? TotalUnprocessedHours { get; set; }

		public virtual double? UnprocessedHoursToPeriodEndDate { get; set; }

		public virtual double? TotalAccrualHours { get; set; }
	}
}
