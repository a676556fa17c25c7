/*
 * A standalone 0004 Rfb row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpRfbView
    {
        public virtual int idPayEvnt0004EmpRfb { get; set; }
    }
}
