/*
 * Adds an Instance number to everything inherited from PayAdvicePDFIdsView.
 */
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class PayAdvicePDFDetailView : PayAdvicePDFIdsView
	{
		public virtual int Instance { get; set; }
	}
}
