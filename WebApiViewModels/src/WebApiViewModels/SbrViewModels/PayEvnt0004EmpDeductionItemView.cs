/*
 * A standalone 0004 deduction item that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpDeductionItemView
    {
        public virtual int idPayEvnt0004EmpDeductionItem { get; set; }
    }
}
