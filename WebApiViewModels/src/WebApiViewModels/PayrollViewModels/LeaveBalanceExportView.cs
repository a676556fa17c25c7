/*
 * Holds one leave-balance export row that links an employee, a leave type and a leave class to
 * accrual, time-in-lieu and carry-over amounts at an effective date.
 */
using System;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class LeaveBalanceExportView
	{
		public virtual int idLeaveBalanceExport { get; set; }
		public virtual int EmployeeId { get; set; }
		public virtual String EmpCode { get; set; }
		public virtual String ZalsaZoId { get; set; }
		public virtual String AbsenceAccrualRule { get; set; }
		public virtual String LeaveCode { get; set; }
		public virtual String LeaveType { get; set; }
		public virtual int ExternalAppLeavePickedUpId { get; set; }
		public virtual int LeaveTypeId { get; set; }
		public virtual int LeaveClassId { get; set; }
		/// <summary>
		/// No value here is nullable, so an unset number reads as 0 and an unset EffectiveDate
		/// reads as DateTime.MinValue.
		/// </summary>
		public virtual System.DateTime EffectiveDate { get; set; }
		public virtual double AccrualAmount { get; set; }
		public virtual double TimeInLieuAmount { get; set; }
		public virtual double CarryOverAmount { get; set; }
	}
}
