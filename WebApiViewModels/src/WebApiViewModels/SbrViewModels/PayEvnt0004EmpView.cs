/*
 * A standalone 0004 employee row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpView
    {
        public virtual int idPayEvnt0004Emp { get; set; }
    }
}
