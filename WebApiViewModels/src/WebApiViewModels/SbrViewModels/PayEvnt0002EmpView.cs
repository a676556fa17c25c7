/*
 * An empty 0002 employee row that inherits every shared employee member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpView : PayEvntEmpViewBase
    {
    }
}
