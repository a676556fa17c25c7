/*
 * An empty 0002 allowance item that inherits every shared allowance member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpAllowanceItemView : PayEvntEmpAllowanceItemViewBase
    {
    }
}
