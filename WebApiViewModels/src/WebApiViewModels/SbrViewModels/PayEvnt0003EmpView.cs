/*
 * An empty 0003 employee row that inherits every shared employee member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpView : PayEvntEmpViewBase
    {
    }
}
