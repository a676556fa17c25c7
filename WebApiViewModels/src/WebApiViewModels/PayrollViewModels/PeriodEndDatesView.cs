/*
 * One pay period end date for a pay frequency id, with a processed flag and an integer month.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    public class PeriodEndDatesView
    {
        public virtual int idPeriodEndDates { get; set; }
        public virtual DateTime periodEnd { get; set; }
        public virtual bool isProcessed { get; set; }
        public virtual int payFrequencyID { get; set; }
        public virtual int month { get; set; }
    }
}
