/*
 * A standalone 0004 termination payment that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpEtpView
    {
        public virtual int idPayEvnt0004EmpEtp { get; set; }
    }
}
