/*
 * Key set locating a pay advice summary by employee id, advice number, period id and period end
 * date, without amounts.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
   public class PayAdviceSummaryIdsView
    {
        public virtual int idPayAdviceSummaryIds { get; set; }
        public virtual int EmployeeId { get; set; }
        public virtual int PayAdviceNumber { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual int PeriodId { get; set; }
    }
}
