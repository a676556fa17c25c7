/*
 * Adds a change id, which here cannot be null, and an employee number to StatusUpdateView.
 */
using WebApiViewModels.ViewModels;

namespace WebApiViewModels.FenteVikViewModels
{
    public class WeChangeEmployeeStatusUpdateView : StatusUpdateView
    {
        public virtual int ChangeEmployeeId { get; set; }
        public virtual string EmployeeNo { get; set; }
    }
}
