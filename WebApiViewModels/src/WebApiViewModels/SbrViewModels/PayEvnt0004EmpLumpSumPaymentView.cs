/*
 * A standalone 0004 lump sum row that holds only its integer key.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0004EmpLumpSumPaymentView
    {
        public virtual int idPayEvnt0004EmpLumpSumPayment { get; set; }
    }
}
