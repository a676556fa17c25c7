/*
 * Holds one employee's payment summary figures for a financial year as plain properties with no
 * logic. Most amounts and counts are ints, so they carry whole numbers only.
 */
using System;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
    public class PaymentSummaryDataView
    {
        /// <summary>
        /// JsonIgnore keeps the key out of JSON output. On deserialization it stays 0 unless set in
        /// code.
        /// </summary>
        [JsonIgnore]
        public virtual int idPSEmployee { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string SecondName { get; set; }
        public virtual string Surname { get; set; }
        /// <summary>
        /// DateOfBirth and PeriodPaymentEnd are non-nullable, so an unset date reads as
        /// DateTime.MinValue.
        /// </summary>
        public virtual DateTime DateOfBirth { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Suburb { get; set; }
        public virtual string State { get; set; }
        /// <summary>
        /// PostCode is held as an int, so a code written as 0800 is stored as 800; zero padding is
        /// not kept in this value.
        /// </summary>
        public virtual int PostCode { get; set; }
        public virtual string Country { get; set; }
        public virtual int FinancialYear { get; set; }
        public virtual string PDFType { get; set; }
        public virtual DateTime PeriodPaymentEnd { get; set; }
        public virtual string TFN { get; set; }
        public virtual int PSType { get; set; }
        /// <summary>
        /// Monetary fields such as GrossPayments and TotalTax are ints, so any fractional part has
        /// to be removed before assignment.
        /// </summary>
        public virtual int GrossPayments { get; set; }
        public virtual int TotalTax { get; set; }
        public virtual int TotalAllowances { get; set; }
        public virtual int LumpSumA { get; set; }
        public virtual int LumpSumB { get; set; }
        public virtual int LumpSumD { get; set; }
        public virtual int LumpSumE { get; set; }
        public virtual int CDEP { get; set; }
        public virtual int OtherIncome { get; set; }
        public virtual int ReportableFB { get; set; }
        public virtual int WitholdingRate { get; set; }
        public virtual int NonCashBenefit { get; set; }
        public virtual int PreJuly83Days { get; set; }
        public virtual int PostJune83Days { get; set; }
        public virtual int PreJuly83 { get; set; }
        public virtual int PostJune83 { get; set; }
        public virtual int PostJune94 { get; set; }
        public virtual int AssessableAmount { get; set; }
        public virtual string DeathBenefit { get; set; }
        public virtual string DeathBenefitType { get; set; }
        /// <summary>
        /// ATOFileCreated is a plain bool, so it reads false until set.
        /// </summary>
        public virtual bool ATOFileCreated { get; set; }
        public virtual string LHPaymentType { get; set; }
        public virtual string UnionDescription { get; set; }
        public virtual int Union { get; set; }
        public virtual string WorkplaceGivingDesc { get; set; }
        public virtual int WorkplaceGiving { get; set; }
        public virtual int AustTotalTax { get; set; }
        public virtual int ETPPaymentCode { get; set; }
        public virtual int Export { get; set; }
    }

}
