/*
 * Adds a non-nullable LeaveApplicationId and EmpCode to StatusUpdateView's members.
 */
namespace WebApiViewModels.ViewModels
{
    public class LeaveApplicationStatusUpdateView : StatusUpdateView
    {
        public virtual int LeaveApplicationId { get; set; }
        public virtual string EmpCode { get; set; }
    }
}
