/*
 * Inputs for a long service leave accrual rate: award and employment dates, days employed, the
 * rate, a calculation date number and a calculation type.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeLslAccrualRateView
    {
        public virtual int Id { get; set; }
        public virtual Nullable<DateTime> AwardDate { get; set; }
        public virtual Nullable<DateTime> EmploymentDate { get; set; }
        public virtual long DaysEmployed { get; set; }
        public virtual double Rate { get; set; }
        public virtual int EntitlementCalcDate { get; set; }
        /// <summary>
        /// A raw number; cast to EWeLslAccrualCalculationType, 0 is None, 1 Accrual, 2 DailyRate
        /// and 3 AnnualSalary.
        /// </summary>
        public virtual Nullable<long> CalculationType { get; set; }
    }
}
