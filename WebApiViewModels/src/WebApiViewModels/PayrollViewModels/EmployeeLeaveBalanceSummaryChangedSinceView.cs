/*
 * Summarises one employee's balance for one leave code as balance, unprocessed and available hours
 * plus an effective date, each nullable. Data-contract output omits the row id.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class EmployeeLeaveBalanceSummaryChangedSinceView
	{
		[IgnoreDataMember()]
		public virtual int idEmployeeLeaveBalanceSummaryChangedSince { get; set; }

		public virtual string  EmpCode { get; set; }

		public virtual string  LeaveType { get; set; }

		public virtual string  LeaveCode { get; set; }

		public virtual double? BalanceHours { get; set; }

		public virtual DateTime? EffectiveDate { get; set; }

		public virtual double? Unprocessed { get; set; }

		public virtual double? AvailableHours { get; set; }
	}
}
