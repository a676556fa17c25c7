/*
 * A standalone 0004 income stream row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpIncomeStreamView
    {
        public virtual int idPayEvnt0004EmpIncomeStream { get; set; }
    }
}
