/*
 * An empty 0003 allowance item that inherits every shared allowance member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpAllowanceItemView : PayEvntEmpAllowanceItemViewBase
    {
    }
}
