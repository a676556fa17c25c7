/*
 * Holds one employee detail record as a flat set of read-write properties, with no logic or
 * validation of its own. EmployeeView carries a list of these in its EmployeeDetail property. Most
 * value types are wrapped in Nullable, so a value that was never supplied stays null instead of
 * collapsing to false or zero. idEmployeeDetail and DaysInCycle are plain ints that default to 0.
 * Every property is virtual, so a subclass can override any of them.
 */
using System;
using WebApiViewModels.Utils;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeDetailView
    {
        /// <summary>
        /// A plain int, so a record built without a key carries 0 rather than null.
        /// </summary>
        public virtual int idEmployeeDetail { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string Surname { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual string PreferredName { get; set; }
        /// <summary>
        /// Tax file and business numbers are kept as strings, so any spacing or leading zeros in
        /// the supplied value are stored unchanged.
        /// </summary>
        public virtual string TFN { get; set; }
        public virtual string ABN { get; set; }
        public virtual string BasisOfPayment { get; set; }
        /// <summary>
        /// Nullable flags have three states: null for not given, plus true and false. Callers must
        /// test HasValue before reading Value.
        /// </summary>
        public virtual Nullable<bool> IsAustralianResident { get; set; }
        public virtual Nullable<bool> MedicareClaimsReduction { get; set; }
        public virtual Nullable<int> MedicareNumberOfChildren { get; set; }
        public virtual Nullable<bool> HECS { get; set; }
        public virtual Nullable<bool> SFSS { get; set; }
        public virtual string GenerateAutopay { get; set; }
        public virtual string EmploymentType { get; set; }
        /// <summary>
        /// Pay limits, hours, rates and amounts from here on are doubles. Nothing in this class
        /// relates MinimumPay to MaximumPay, or any rate to another.
        /// </summary>
        public virtual Nullable<double> MinimumPay { get; set; }
        public virtual Nullable<double> MaximumPay { get; set; }
        public virtual Nullable<double> ServiceHoursToDate { get; set; }
        public virtual Nullable<double> NormalHours { get; set; }
        public virtual string PayClass { get; set; }
        public virtual string RateIncreaseCode { get; set; }
        public virtual Nullable<double> YearlySalary { get; set; }
        public virtual Nullable<double> AutopayAmount { get; set; }
        public virtual Nullable<double> NormalRate { get; set; }
        public virtual Nullable<double> TimeAndHalfRate { get; set; }
        public virtual Nullable<double> DoubleTimeRate { get; set; }
        public virtual Nullable<double> OtherRate { get; set; }
        public virtual Nullable<double> AwardRate { get; set; }
        public virtual string DefaultCostAccount { get; set; }
        public virtual string WorkPlannerCode { get; set; }
        /// <summary>
        /// Termination date and reason are independent properties; setting one does not set or
        /// clear the other.
        /// </summary>
        public virtual Nullable<DateTime> TerminationDate { get; set; }
        public virtual string TerminationReason { get; set; }
        /// <summary>
        /// The NZ-prefixed values form their own group, and each student loan flag sits beside its
        /// own rate, for example NZStudentLoanCIR with NZStudentLoanCIRTaxRate. This class does not
        /// tie a rate to its flag.
        /// </summary>
        public virtual Nullable<bool> NZStudentLoan { get; set; }
        public virtual Nullable<bool> NZSpecifySLRate { get; set; }
        public virtual Nullable<double> NZStudentLoanTaxRate { get; set; }
        public virtual Nullable<bool> NZExcludeFromEMS { get; set; }
        public virtual Nullable<bool> NZWithholdingTax { get; set; }
        public virtual string IRDEmployeeName { get; set; }
        public virtual Nullable<DateTime> TFNDateSigned { get; set; }
        public virtual string TFNForSuper { get; set; }
        public virtual string TaxScaleCode { get; set; }
        public virtual Nullable<double> SpecifyTaxRate { get; set; }
        public virtual Nullable<bool> FamilyTaxBenefit { get; set; }
        public virtual Nullable<bool> OtherRebates { get; set; }
        public virtual Nullable<double> TotalRebates { get; set; }
        public virtual Nullable<bool> DailyTaxing { get; set; }
        public virtual Nullable<DateTime> VariationDate { get; set; }
        public virtual Nullable<double> ReportableFringeBenefit { get; set; }
        public virtual Nullable<double> OtherIncome { get; set; }
        public virtual Nullable<double> NonCashBenfit { get; set; }
        public virtual string PaymentType { get; set; }
        public virtual string EarningsType { get; set; }
        public virtual string ContractHoursCode { get; set; }
        public virtual string AutopayType { get; set; }
        public virtual string DefaultEmail { get; set; }
        public virtual Nullable<bool> EmailUsedForPayslips { get; set; }
        public virtual Nullable<bool> EmailUsedForPaymentSummaries { get; set; }
        public virtual string EmailType { get; set; }
        public virtual Nullable<double> NZTaxRate { get; set; }
        public virtual Nullable<bool> NZStudentLoanCIR { get; set; }
        public virtual Nullable<double> NZStudentLoanCIRTaxRate { get; set; }
        public virtual Nullable<bool> NZStudentLoanBOR { get; set; }
        public virtual Nullable<double> NZStudentLoanBORTaxRate { get; set; }
        public virtual string NZStudentLoanBORType { get; set; }
        public virtual Nullable<bool> TfnTaxFree { get; set; }
        public virtual Nullable<bool> IsWorkingHolidayMaker { get; set; }
        public virtual string VisaCountry { get; set; }
        public virtual Nullable<bool> IsAnnualisedSalary { get; set; }
        /// <summary>
        /// System.DateTime here is the same type as DateTime above; the full name changes nothing.
        /// </summary>
        public virtual Nullable<System.DateTime> AnnualisedAnniversaryDate { get; set; }
        public virtual string PayMethod { get; set; }
        public virtual Nullable<bool> MedicareExemption { get; set; }
        public virtual Nullable<bool> MedicareSurcharge { get; set; }
        public virtual Nullable<int> MedicareSurchargePercent { get; set; }
        public virtual Nullable<bool> IsCloselyHeldPayee { get; set; }
        public virtual string WorkPatternCode { get; set; }
        /// <summary>
        /// Unlike its neighbours, DaysInCycle is not nullable, so an unset cycle reads as 0.
        /// </summary>
        public virtual int DaysInCycle { get; set; }
        public virtual Nullable<System.DateTime> EffectiveFrom { get; set; }
        /// <summary>
        /// Four nullable TimeSpan values bound two halves. TimeSpan allows negative values and
        /// spans longer than a day, and no check here keeps a start before its end.
        /// </summary>
        public virtual Nullable<TimeSpan> FirstHalfStartTime { get; set; }
        public virtual Nullable<TimeSpan> FirstHalfEndTime { get; set; }
        public virtual Nullable<TimeSpan> SecondHalfStartTime { get; set; }
        public virtual Nullable<TimeSpan> SecondHalfEndTime { get; set; }
    }
}
