/*
 * Describes one pay period: its id, the pay frequency by id and code, the end date, a processed
 * flag, the tax year, a current-year flag and the month as a string.
 */
using System;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class PayPeriodDetailView
	{
		public virtual int idPeriodDetail { get; set; }

		public virtual int PeriodID { get; set; }

		public virtual int PayFrequencyId { get; set; }

		public virtual string  PayFrequencyCode { get; set; }

		public virtual DateTime PeriodEnd { get; set; }

		public virtual bool IsProcessed { get; set; }

		public virtual int TaxYear { get; set; }

		public virtual bool CurrentYear { get; set; }

		public virtual string Month { get; set; }
	}
}
