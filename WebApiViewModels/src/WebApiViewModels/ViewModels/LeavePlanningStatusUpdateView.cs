/*
 * Adds a non-nullable LeavePlanningId and EmpCode to StatusUpdateView's members.
 */
namespace WebApiViewModels.ViewModels
{
    public class LeavePlanningStatusUpdateView : StatusUpdateView
    {
        public virtual int LeavePlanningId { get; set; }
        public virtual string EmpCode { get; set; }
    }
}
