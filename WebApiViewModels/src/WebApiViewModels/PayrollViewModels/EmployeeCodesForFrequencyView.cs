/*
 * Holds one employee code with its row id, and neither property is marked for exclusion.
 */
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class EmployeeCodesForFrequencyView
	{
		public virtual int idEmployeeCodesForFrequency { get; set; }

		public virtual string  EmpCode { get; set; }
	}
}
