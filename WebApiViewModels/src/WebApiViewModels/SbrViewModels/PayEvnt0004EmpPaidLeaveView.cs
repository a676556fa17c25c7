/*
 * A standalone 0004 paid leave row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpPaidLeaveView
    {
        public virtual int idPayEvnt0004EmpPaidLeave { get; set; }
    }
}
