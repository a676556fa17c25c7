/*
 * Identifies one payment summary PDF by its id, EmpCode and integer FinancialYear.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    public class PaymentSummaryIdsView
    {
        public virtual int idPaymentSummaryPDF { get; set; }

        public virtual string EmpCode { get; set; }

        public virtual int FinancialYear { get; set; }
        
    }
}
