/*
 * Records one employee-code change as the current code, the previous code and the update time,
 * while data-contract serialization skips the row id.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class EmployeeCodeChangesView
	{
		[IgnoreDataMember()]
		public virtual int idEmployeeCodeChanges { get; set; }

		public virtual string  EmpCode { get; set; }

		public virtual string  OldEmpCode { get; set; }

		public virtual DateTime UpdateDate { get; set; }
	}
}
