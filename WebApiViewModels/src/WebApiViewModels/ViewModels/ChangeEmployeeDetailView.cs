/*
 * Holds the detail part of an employee change: tax declaration fields, pay and rate settings,
 * award, work pattern and termination data, all in one flat record. Every member can hold null, so
 * a field left unset reads as null rather than 0, false or a default date, which lets a reader
 * tell a field never given from one set to zero. Unlike the sibling change-line views it has no
 * EmpCode or ChangeType of its own.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeDetailView
    {
        /// <summary>
        /// Same name and type as ChangeEmployeeView.ChangeEmployeeId, whose class holds a list of
        /// these; nothing in these classes keeps the two values equal.
        /// </summary>
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        /// <summary>
        /// TFN and ABN are plain strings; no format or length is enforced here.
        /// </summary>
        public virtual string TFN { get; set; }
        public virtual string ABN { get; set; }
        public virtual string TFNPreviousSurname { get; set; }
        public virtual Nullable<DateTime> TFNDateSigned { get; set; }
        /// <summary>
        /// The TFN flags are Nullable&lt;bool&gt;, so each has three states: true, false and unset;
        /// code reading them must handle null, for example with GetValueOrDefault() or ?? false.
        /// </summary>
        public virtual Nullable<bool> TFNEmployeeDeclaration { get; set; }
        public virtual Nullable<bool> TFNPensioner { get; set; }
        public virtual Nullable<bool> TFNTaxFree { get; set; }
        public virtual Nullable<bool> TFNTaxOffset { get; set; }
        public virtual string TFNForSuper { get; set; }
        public virtual Nullable<bool> ABNPayeeDeclaration { get; set; }
        public virtual Nullable<bool> ATOConsent { get; set; }
        public virtual Nullable<bool> IsAustralianResident { get; set; }
        public virtual Nullable<bool> IsWorkingHolidayMaker { get; set; }
        public virtual string VisaCountry { get; set; }
        public virtual Nullable<bool> MedicareClaimsReduction { get; set; }
        public virtual Nullable<int> MedicareNumberOfChildren { get; set; }
        public virtual Nullable<bool> HECS { get; set; }
        public virtual Nullable<bool> SFSS { get; set; }
        public virtual Nullable<bool> FamilyTaxBenefit { get; set; }
        public virtual Nullable<bool> DailyTaxing { get; set; }
        public virtual Nullable<bool> OtherRebates { get; set; }
        /// <summary>
        /// Decimal amounts keep exact decimal fractions, so 0.1 plus 0.2 is exactly 0.3, unlike
        /// with double.
        /// </summary>
        public virtual Nullable<decimal> TotalRebates { get; set; }
        public virtual Nullable<DateTime> VariationDate { get; set; }
        public virtual string TaxScaleCode { get; set; }
        public virtual Nullable<decimal> SpecifyTaxRate { get; set; }
        public virtual Nullable<decimal> OtherIncome { get; set; }
        public virtual Nullable<decimal> NonCashBenefit { get; set; }
        public virtual Nullable<decimal> ReportableFringeBenefit { get; set; }
        public virtual string IRDEmployeeName { get; set; }
        public virtual Nullable<bool> NZStudentLoan { get; set; }
        public virtual Nullable<bool> NZSpecifySLRate { get; set; }
        public virtual Nullable<decimal> NZStudentLoanTaxRate { get; set; }
        public virtual Nullable<bool> NZWithholdingTax { get; set; }
        public virtual Nullable<bool> NZExcludeFromEMS { get; set; }
        /// <summary>
        /// These employment and payment settings are free text, not enums, so their allowed codes
        /// are not checked by this type.
        /// </summary>
        public virtual string BasisOfPayment { get; set; }
        public virtual string BasisOfEmployment { get; set; }
        public virtual string EmploymentType { get; set; }
        public virtual string EarningsType { get; set; }
        public virtual string PaymentType { get; set; }
        /// <summary>
        /// Held as text, not a bool; its accepted values are not defined here.
        /// </summary>
        public virtual string GenerateAutopay { get; set; }
        public virtual string AutopayType { get; set; }
        public virtual Nullable<decimal> AutopayAmount { get; set; }
        /// <summary>
        /// MinimumPay and MaximumPay are independent; nothing here keeps MinimumPay at or below
        /// MaximumPay.
        /// </summary>
        public virtual Nullable<decimal> MinimumPay { get; set; }
        public virtual Nullable<decimal> MaximumPay { get; set; }
        public virtual Nullable<decimal> ServiceHoursToDate { get; set; }
        public virtual Nullable<decimal> NormalHours { get; set; }
        public virtual string PayClass { get; set; }
        public virtual string RateIncreaseCode { get; set; }
        public virtual Nullable<decimal> YearlySalary { get; set; }
        public virtual Nullable<decimal> NormalRate { get; set; }
        public virtual Nullable<decimal> TimeAndHalfRate { get; set; }
        public virtual Nullable<decimal> DoubleTimeRate { get; set; }
        public virtual Nullable<decimal> OtherRate { get; set; }
        /// <summary>
        /// The Award members are separate from the rate fields above; this class does not derive
        /// one from the other.
        /// </summary>
        public virtual string AwardCode { get; set; }
        public virtual string AwardCategoryCode { get; set; }
        public virtual string AwardClassificationCode { get; set; }
        public virtual string AwardConditionGroup { get; set; }
        public virtual Nullable<decimal> AwardRate { get; set; }
        public virtual Nullable<decimal> AwardNormalHours { get; set; }
        public virtual Nullable<decimal> AwardYearlySalary { get; set; }
        public virtual Nullable<decimal> AwardUseThisRate { get; set; }
        /// <summary>
        /// When IsAnnualisedSalary is null or false, AnnualisedAnniversaryDate can still hold a
        /// value; the two are not linked here.
        /// </summary>
        public virtual Nullable<bool> IsAnnualisedSalary { get; set; }
        public virtual Nullable<DateTime> AnnualisedAnniversaryDate { get; set; }
        public virtual string ContractHoursCode { get; set; }
        public virtual string WorkPatternCode { get; set; }
        public virtual Nullable<DateTime> WorkPatternEffectiveFrom { get; set; }
        /// <summary>
        /// A day number as a nullable int; its range and whether it counts from 0 or 1 are not set
        /// by this type.
        /// </summary>
        public virtual Nullable<int> WorkPatternCycleStartDay { get; set; }
        public virtual string WorkPlannerCode { get; set; }
        public virtual string DefaultCostAccount { get; set; }
        public virtual string ReportingTo { get; set; }
        public virtual string PersonalEmail { get; set; }
        /// <summary>
        /// TerminationDate and TerminationReason are independent nullable fields; one may be set
        /// without the other.
        /// </summary>
        public virtual Nullable<DateTime> TerminationDate { get; set; }
        public virtual string TerminationReason { get; set; }
    }
}
