/*
 * A standalone 0004 allowance item that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpAllowanceItemView
    {
        public virtual int idPayEvnt0004EmpAllowanceItem { get; set; }
    }
}
