/*
 * Holds a pay advice row with AdviceNo, EmployeeId and PeriodId, the period dates, and two
 * non-nullable gross figures, TPGross and YTDGross.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace WebApiViewModels.PayrollViewModels
{
    /// <summary>
    /// A pay advice keyed by the external ZalsaZoId instead of EmpCode.
    /// </summary>
    public class PayAdviceSummaryWithZalsaZoIdView
    {
        /// <summary>
        /// Excluded from data-contract serialisation by [IgnoreDataMember].
        /// </summary>
        [IgnoreDataMember]
        public virtual int idPayAdviceSummaryWithZalsaZoId { get; set; }
        public virtual string ZalsaZoId { get; set; }
        public virtual int AdviceNo { get; set; }
        public virtual int EmployeeId { get; set; }
        public virtual DateTime PeriodStart { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual int PeriodId { get; set; }
        /// <summary>
        /// Because both gross figures are non-nullable doubles, they read 0 when not set.
        /// </summary>
        public virtual double TPGross { get; set; }
        public virtual double YTDGross { get; set; }
        

    }
}
