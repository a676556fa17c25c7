/*
 * An empty 0002 termination payment that inherits every shared termination-payment member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpEtpView : PayEvntEmpEtpViewBase
    {
    }
}
