/*
 * An empty 0003 deduction item that inherits every shared deduction member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpDeductionItemView : PayEvntEmpDeductionItemViewBase
    {
    }
}
