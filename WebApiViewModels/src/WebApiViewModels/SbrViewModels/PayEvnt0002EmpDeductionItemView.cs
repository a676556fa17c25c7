/*
 * An empty 0002 deduction item that inherits every shared deduction member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpDeductionItemView : PayEvntEmpDeductionItemViewBase
    {
    }
}
