/*
 * Describes one employee's balance for one leave type with the same core groups as the
 * changed-since row: PostEnt, PostPro, PreEnt, Pre78Ent, accrual, taken and suspension figures. It
 * adds a Def copy of the PostEnt and PostPro triples and unprocessed hours and days, but has no
 * termination fields, external leave code or effective date. Every property but the id can be
 * null.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace WebApiViewModels.PayrollViewModels
{
    /// <summary>
    /// [Serializable] lets serializers that honor it write the backing fields of these
    /// auto-properties.
    /// </summary>
    [Serializable()]
	public class EmployeesLeaveBalanceView
	{
		public virtual int idEmployeeLeave { get; set; }

		public virtual string  EmpCode { get; set; }

		public virtual string  FirstName { get; set; }

		public virtual string  Surname { get; set; }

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

        [DataMember()]
        public virtual double? HoursPerDay { get; set; }

		public virtual bool? Grant { get; set; }

		public virtual int? NonEntMonths { get; set; }

		public virtual DateTime? SuspendFrom { get; set; }

		public virtual DateTime? SuspendTo { get; set; }

		public virtual bool? NonEntMet { get; set; }

		public virtual string  CostCode { get; set; }

		public virtual double? LeaveShifts { get; set; }

		public virtual double? DaysPerWeek { get; set; }

		/// <summary>
		/// The Def properties repeat the PostEnt and PostPro date, hours and days triples as a
		/// second set, and nothing here relates the two sets to each other.
		/// </summary>
		[DataMember()]
		public virtual DateTime? DefPostEntDate { get; set; }

		[DataMember()]
		public virtual double? DefPostEntHours { get; set; }

		[DataMember()]
		public virtual double? DefPostEntDays { get; set; }

		[DataMember()]
		public virtual DateTime? DefPostProDate { get; set; }

		[DataMember()]
		public virtual double? DefPostProHours { get; set; }

		[DataMember()]
		public virtual double? DefPostProDays { get; set; }

		/// <summary>
		/// Unprocessed leave comes here as both hours and days, and the type does not convert one
		/// into the other using HoursPerDay.
		/// </summary>
		[DataMember()]
		public virtual double? UnprocessedHours { get; set; }

		[DataMember()]
		public virtual double? UnprocessedDays { get; set; }
	}
}
