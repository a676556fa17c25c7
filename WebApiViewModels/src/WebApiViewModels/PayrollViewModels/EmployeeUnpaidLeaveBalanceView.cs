/*
 * Gives one unpaid-leave balance row: an optional start and end date, EntBalanceHours and
 * ProBalanceHours, hours per day, unprocessed hours and a reference number. Data-contract output
 * omits the row id.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class EmployeeUnpaidLeaveBalanceView
	{
		[IgnoreDataMember()]
		public virtual int idEmployeeUnpaidLeaveBalance { get; set; }

		public virtual DateTime? StartDate { get; set; }

		public virtual DateTime? EndDate { get; set; }

		public virtual double? EntBalanceHours { get; set; }

		public virtual double? ProBalanceHours { get; set; }

		public virtual double? HoursPerDay { get; set; }

		public virtual double? UnprocessedHours { get; set; }

		public virtual string  ReferenceNumber { get; set; }
	}
}
