/*
 * Long service leave entitlement inputs for one row: award and employment dates, a calculation
 * date number, and an entitlement period and unit.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmpLslEntitledDateView
    {
        public virtual int Id { get; set; }
        public virtual Nullable<DateTime> AwardDate { get; set; }
        public virtual Nullable<DateTime> EmploymentDate { get; set; }
        public virtual int EntitlementCalcDate { get; set; }
        public virtual Nullable<double> EntitlementPeriod { get; set; }
        /// <summary>
        /// A raw number; cast to EWeEntitlementUnit, 0 is Income, 1 Month and 2 Year, and null
        /// means no unit is stored.
        /// </summary>
        public virtual Nullable<long> EntitlementUnit { get; set; }
    }
}
