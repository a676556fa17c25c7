/*
 * Holds one deleted-employee record, pairing the employee id and code with the deletion time,
 * while data-contract serialization skips the row id.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class DeletedEmployeesView
	{
		[IgnoreDataMember()]
		public virtual int idDeletedEmployees { get; set; }

		public virtual int EmpId { get; set; }

		public virtual string  EmpCode { get; set; }

		public virtual DateTime DeletedDate { get; set; }
	}
}
