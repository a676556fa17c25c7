/*
 * A standalone 0004 salary sacrifice row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpSalarySacrificeView
    {
        public virtual int idPayEvnt0004EmpSalarySacrifice { get; set; }
    }
}
