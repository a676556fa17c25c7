/*
 * Carries a leave application's leave hours and cancelled hours, both nullable, with the row id
 * kept out of data-contract output.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class LeaveApplicationRefView
	{
		[IgnoreDataMember()]
		public virtual int idLeaveApplicationRef { get; set; }

		public virtual double? LeaveHours { get; set; }

		public virtual double? CanceledHours { get; set; }
	}
}
