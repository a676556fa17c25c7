/*
 * Adds a non-nullable ChangeEmployeeId and EmpCode to StatusUpdateView's members; unlike in
 * ChangeEmployeeView, the id here cannot be null and reads as 0 when unset.
 */
namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeStatusUpdateView : StatusUpdateView
    {
        public virtual int ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
    }
}
