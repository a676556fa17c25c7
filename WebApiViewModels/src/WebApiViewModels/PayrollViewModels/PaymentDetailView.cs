/*
 * Adds a period id and a print id to the members of PayAdviceSummaryView.
 */
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class PaymentDetailView : PayAdviceSummaryView
	{
        public virtual int PeriodId { get; set; }
        public virtual int PrintId { get; set; }
    }
}
