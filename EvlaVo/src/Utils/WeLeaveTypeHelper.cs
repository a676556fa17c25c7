/*
 * Computes long service leave entitlement dates and daily accrual rates from view rows.
 * GetEntitlementDate adds a period to either the employment date or the award date.
 * GetDailyAccrualRate picks the pre-eligibility tier or the eligible tier by comparing an
 * eligibility date with now, then hands that tier to CalculateRate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;


namespace EvlaVo.Utils
{
    public static class WeLeaveTypeHelper
    {
        /// <summary>
        /// Returns null for a missing view, a null unit, an unknown unit or a null base date.
        /// EntitlementCalcDate 0 bases the date on EmploymentDate, and any other value on
        /// AwardDate. For example, unit Year with period 10 gives the base date plus ten years.
        /// </summary>
        public static DateTime? GetEntitlementDate(WeEmpLslEntitledDateView lslDateView)
        {
            if (lslDateView?.EntitlementUnit == null)
                return null;

            // Date calculation either by the Employment Date or Award Date
            if (lslDateView.EntitlementCalcDate == 0)
            {
                switch (lslDateView.EntitlementUnit)
                {
                    // The Income unit adds the period as a number of days.
                    case (int)EWeEntitlementUnit.Income:
                        DateTime? employmentDate = lslDateView.EmploymentDate;

                        return employmentDate?.AddDays((double)lslDateView?.EntitlementPeriod);
                    case (int)EWeEntitlementUnit.Month:
                        employmentDate = lslDateView.EmploymentDate;

                        // A null period adds zero months here, and likewise zero years below.
                        return employmentDate?.AddMonths((int)(lslDateView?.EntitlementPeriod ?? default(long)));
                    case (int)EWeEntitlementUnit.Year:
                        employmentDate = lslDateView.EmploymentDate;

                        return employmentDate?.AddYears((int)(lslDateView?.EntitlementPeriod ?? default(long)));
                }

                return null;
            }
            else
            {
                switch (lslDateView.EntitlementUnit)
                {
                    case (int)EWeEntitlementUnit.Income:
                        DateTime? explicitAwardDate = lslDateView.AwardDate;

                        return explicitAwardDate?.AddDays((double)lslDateView?.EntitlementPeriod);
                    case (int)EWeEntitlementUnit.Month:
                        explicitAwardDate = lslDateView.AwardDate;

                        return explicitAwardDate?.AddMonths((int)(lslDateView?.EntitlementPeriod ?? default(long)));
                    case (int)EWeEntitlementUnit.Year:
                        explicitAwardDate = lslDateView.AwardDate;

                        return explicitAwardDate?.AddYears((int)(lslDateView?.EntitlementPeriod ?? default(long)));
                }

                return null;
            }
        }

        public static double? GetDailyAccrualRate(IList<WeLslAccrualRateView> lslAccrualRates)
        {
            // A row with DaysEmployed 999999 marks the eligible tier; the first row between 1 and
            // 999998 is the tier that applies before eligibility.
            WeLslAccrualRateView lslPreEligibilityRate = lslAccrualRates.FirstOrDefault(l => (l.DaysEmployed > 0) && (l.DaysEmployed < 999999));
            DateTime? lslEligibilityDate;

            // A null tier gives a null eligibility date, which falls through to the eligible tier.
            if (lslPreEligibilityRate?.EntitlementCalcDate != 0)
                lslEligibilityDate =
                    lslPreEligibilityRate?.AwardDate?.AddDays(lslPreEligibilityRate.DaysEmployed);
            else
                lslEligibilityDate =
                    lslPreEligibilityRate?.EmploymentDate?.AddDays(lslPreEligibilityRate.DaysEmployed);

            // An eligibility date still later than the current UTC time means the employee is not
            // yet eligible, so the pre-eligibility rate applies. For example, a base date plus
            // 2555 days that lies in the future picks that tier.
            if (lslEligibilityDate.HasValue && DateTime.Compare(lslEligibilityDate.Value, DateTime.UtcNow) > 0)
            {
                return CalculateRate(lslPreEligibilityRate);
            }

            // If no 999999 tier exists, CalculateRate receives null and the rate is 0.
            return CalculateRate(lslAccrualRates.FirstOrDefault(l => l.DaysEmployed == 999999));
        }

        /// <summary>
        /// Turns a tier into a daily rate by its calculation type; a null tier or an unknown type
        /// gives 0. For example, Accrual with Rate 730 gives 2, and AnnualSalary with Rate 365
        /// gives 12.
        /// </summary>
        public static double CalculateRate(WeLslAccrualRateView lslRate)
        {
            var rate = 0.0;
            switch (lslRate?.CalculationType)
            {
                case (int)EWeLslAccrualCalculationType.None:
                    rate = 0;
                    break;
                case (int)EWeLslAccrualCalculationType.Accrual:
                    rate = lslRate.Rate / 365;
                    break;
                case (int)EWeLslAccrualCalculationType.DailyRate:
                    rate = lslRate.Rate;
                    break;
                case (int)EWeLslAccrualCalculationType.AnnualSalary:
                    rate = lslRate.Rate * 12 / 365;
                    break;
                default:
                    rate = 0;
                    break;
            }

            return rate;
        }
    }
}
