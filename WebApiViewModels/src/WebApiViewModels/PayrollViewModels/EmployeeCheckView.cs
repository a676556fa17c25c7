/*
 * Reports an employee-existence check as three strings (an exists value, a message and a status),
 * with the row id left out of data-contract serialization.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class EmployeeCheckView
	{
		[IgnoreDataMember()]
		public virtual int idEmployeeCheck { get; set; }

		public virtual string  EmployeeExists { get; set; }

		public virtual string  Message { get; set; }

		public virtual string  Status { get; set; }
	}
}
