/*
 * An empty 0003 termination payment that inherits every shared termination-payment member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpEtpView : PayEvntEmpEtpViewBase
    {
    }
}
