/*
 * Defines five abstract row shapes for a pay event: the employer row, each employee row, and an
 * employee's termination payments, allowances and deductions. The 0002 and 0003 view classes
 * derive from them. They add nothing, or in one case a single total, so a member added here
 * reaches both versions at once. Each of the three item shapes carries an int PayEvntEmpID beside
 * its own id. Every property is virtual, so a derived class, including one generated at runtime,
 * can override it.
 */
using System;

namespace WebApiViewModels.SbrViewModels
{
    /// <summary>
    /// The employer row of a pay event, as the 0002 and 0003 views read it.
    /// Abstract, so the mappings take its members into each view and map no table for it.
    /// </summary>
    public abstract class PayEvntViewBase
    {
        /// <summary>
        /// A plain int, so an unsaved row reads 0 here, never null.
        /// </summary>
        public virtual int idPayEvnt { get; set; }
        public virtual string BmsId { get; set; }
        /// <summary>
        /// ABN, WPN and branch code are held as text, so leading zeros survive. Nothing here checks
        /// their length or digits.
        /// </summary>
        public virtual string PayerAbn { get; set; }
        public virtual string PayerWpn { get; set; }
        public virtual string PayerBranchCode { get; set; }
        public virtual string PayerOrganisationName { get; set; }
        public virtual string PayerContactName { get; set; }
        public virtual string PayerEmailAddress { get; set; }
        public virtual string PayerBusinessHoursPhoneNumber { get; set; }
        /// <summary>
        /// The address parts are all free text, and any of them may be null.
        /// </summary>
        public virtual string PayerAddressLine1 { get; set; }
        public virtual string PayerAddressLine2 { get; set; }
        public virtual string PayerSuburbOrTown { get; set; }
        public virtual string PayerStateOrTerritory { get; set; }
        public virtual string PayerPostcode { get; set; }
        public virtual string PayerCountryCode { get; set; }
        /// <summary>
        /// This is nullable, unlike idPayEvnt and PayeeRecordCount, so an unset date reads null
        /// rather than DateTime.MinValue.
        /// </summary>
        public virtual DateTime? PayUpdateDate { get; set; }
        /// <summary>
        /// A plain int that defaults to 0. Nothing here ties it to the number of employee rows
        /// actually loaded.
        /// </summary>
        public virtual int PayeeRecordCount { get; set; }
        public virtual DateTime? RunDateTimeStamp { get; set; }
        public virtual string SubmissionId { get; set; }
        /// <summary>
        /// bool? has three states. A test such as == true treats null the same as false.
        /// </summary>
        public virtual bool? FullFileReplacementIndicator { get; set; }
        /// <summary>
        /// Totals are double, a binary floating type, so a cent value such as 0.1 is held only
        /// approximately. Round before comparing two totals.
        /// </summary>
        public virtual double? PayerTotalPaygwAmount { get; set; }
        public virtual double? PayerTotalGrossPayments { get; set; }
        /// <summary>
        /// The Rp members hold the payer's own declaration and the Int members the registered
        /// agent's. Each group has an identifier, a nullable date and a nullable acceptance flag.
        /// </summary>
        public virtual string RpPayerDeclarerIdentifier { get; set; }
        public virtual DateTime? RpPayerDeclarationDate { get; set; }
        public virtual bool? RpPayerDeclarationAcceptanceIndicator { get; set; }
        public virtual string IntRegisteredAgentAbn { get; set; }
        public virtual string IntRegisteredAgentNumber { get; set; }
        public virtual string IntRegisteredAgentContactName { get; set; }
        public virtual string IntRegisteredAgentEmailAddress { get; set; }
        public virtual string IntRegisteredAgentBusinessHoursPhoneNumber { get; set; }
        public virtual string IntRegisteredAgentDeclarerIdentifier { get; set; }
        public virtual DateTime? IntRegisteredAgentDeclarationDate { get; set; }
        public virtual bool? IntRegisteredAgentDeclarationAcceptanceIndicator { get; set; }
    }

    /// <summary>
    /// One employee row of a pay event, as the 0002 and 0003 views read it.
    /// Abstract, so the mappings take its members into each view and map no table for it.
    /// </summary>
    public abstract class PayEvntEmpViewBase
    {
        /// <summary>
        /// Only the row id, EmployeeID and PeriodID are plain ints. Every other member here can be
        /// null.
        /// </summary>
        public virtual int idPayEvntEmp { get; set; }
        public virtual int EmployeeID { get; set; }
        public virtual int PeriodID { get; set; }
        public virtual string PayeeTFN { get; set; }
        public virtual string ContractorABN { get; set; }
        public virtual string PayeePayrollID { get; set; }
        public virtual string PayeeFamilyName { get; set; }
        public virtual string PayeeFirstName { get; set; }
        public virtual string PayeeOtherName { get; set; }
        /// <summary>
        /// The birth date is split into three nullable ints, so any part can be missing. Nothing
        /// checks that they form a real date: day 31 with month 2 is held as given.
        /// </summary>
        public virtual Nullable<int> PayeeDayofBirth { get; set; }
        public virtual Nullable<int> PayeeMonthofBirth { get; set; }
        public virtual Nullable<int> PayeeYearofBirth { get; set; }
        public virtual string PayeeAddressLine1 { get; set; }
        public virtual string PayeeAddressLine2 { get; set; }
        public virtual string PayeeSuburbOrTown { get; set; }
        public virtual string PayeeStateOrTerritory { get; set; }
        public virtual string PayeePostcode { get; set; }
        public virtual string PayeeCountryCode { get; set; }
        public virtual string PayeeEmailAddress { get; set; }
        public virtual string PayeePhoneNumber { get; set; }
        /// <summary>
        /// These dates are nullable, so an employee with no cessation date simply leaves
        /// PayeeCessationDate null.
        /// </summary>
        public virtual Nullable<DateTime> PayeeCommencementDate { get; set; }
        public virtual Nullable<DateTime> PayeeCessationDate { get; set; }
        public virtual Nullable<DateTime> PeriodStartDate { get; set; }
        public virtual Nullable<DateTime> PeriodEndDate { get; set; }
        public virtual Nullable<bool> FinalEventIndicator { get; set; }
        /// <summary>
        /// The amounts from here down are nullable doubles, so an amount that was never stored
        /// (null) stays distinct from a stored 0.
        /// </summary>
        public virtual Nullable<double> InbPayeeGrossPayments { get; set; }
        public virtual Nullable<double> InbPayeeCdepPaymentAmount { get; set; }
        public virtual Nullable<double> InbPayeeTotalInbPaygwAmount { get; set; }
        public virtual Nullable<double> InbPayeeExemptForeignIncomeAmount { get; set; }
        public virtual Nullable<double> PayeeVoluntaryAgreementGrossPayment { get; set; }
        public virtual Nullable<double> PayeeTotalVoluntaryAgreementPaygwAmount { get; set; }
        public virtual Nullable<double> PsiPayeeLabourHireGrossPayment { get; set; }
        public virtual Nullable<double> PsiPayeeTotalLabourHirePaygwAmount { get; set; }
        public virtual Nullable<double> PayeeOtherSpecifiedGrossPayments { get; set; }
        public virtual Nullable<double> PayeeTotalOtherSpecifiedPaymentsPaygwAmount { get; set; }
        public virtual Nullable<double> PayeeJpdaForeignEmploymentIncomeGrossAmount { get; set; }
        public virtual Nullable<double> PayeeJpdaForeignEmploymentIncomeForeignTaxPaid { get; set; }
        public virtual Nullable<double> PayeeTotalFeiJpdaPaygwAmount { get; set; }
        public virtual Nullable<double> PayeeWorkingHolidayMakerGrossPayment { get; set; }
        public virtual Nullable<double> PayeeWorkingHolidayMakerPaygwAmount { get; set; }
        public virtual Nullable<double> PayeeGrossPaymentsForeignEmployment { get; set; }
        public virtual Nullable<double> PayeeForeignEmploymentIncomeForeignTaxPaid { get; set; }
        public virtual Nullable<double> PayeeTotalFeiPaygwAmount { get; set; }
        /// <summary>
        /// This is the only text member among the lump sums; A, B, D and E are amounts.
        /// </summary>
        public virtual string PayeeLumpSumPaymentAType { get; set; }
        public virtual Nullable<double> PayeeLumpSumPaymentA { get; set; }
        public virtual Nullable<double> PayeeLumpSumPaymentB { get; set; }
        public virtual Nullable<double> PayeeLumpSumPaymentD { get; set; }
        public virtual Nullable<double> PayeeLumpSumPaymentE { get; set; }
        public virtual Nullable<double> SuperGuaranteeAmount { get; set; }
        public virtual Nullable<double> OteAmount { get; set; }
        public virtual Nullable<double> ReportableEmployerSuperContribution { get; set; }
        public virtual Nullable<double> PayeeRfbTaxableAmount { get; set; }
        public virtual Nullable<double> PayeeRfbExemptAmount { get; set; }
        /// <summary>
        /// The employment type code and residency status are free text. Only the tax-free threshold
        /// claim is a flag.
        /// </summary>
        public virtual string TfndPayeeEmploymentTypeCode { get; set; }
        public virtual string TfndPayeeResidencyStatus { get; set; }
        public virtual Nullable<bool> TfndPayeeTaxFreeThresholdClaimed { get; set; }
        /// <summary>
        /// The HELP, trade support and student loan indicators are separate nullable flags, so any
        /// mix of them, including all null, can be held.
        /// </summary>
        public virtual Nullable<bool> PayeeHelpIndicator { get; set; }
        public virtual Nullable<bool> PayeeTradeSupportLoanIndicator { get; set; }
        public virtual Nullable<bool> PayeeStudentLoanIndicator { get; set; }
        public virtual Nullable<bool> PayeeSeniorAustralianTaxOffsetClaimed { get; set; }
        public virtual Nullable<double> PayeeTaxOffsetVariationAmount { get; set; }
        /// <summary>
        /// The payee declaration has the same three-part shape as the payer's Rp and Int
        /// declarations.
        /// </summary>
        public virtual string PayeeDeclarerIdentifier { get; set; }
        public virtual Nullable<DateTime> PayeeDeclarationDate { get; set; }
        public virtual Nullable<bool> PayeeDeclarationAcceptanceIndicator { get; set; }
    }

    /// <summary>
    /// One termination payment of an employee in a pay event.
    /// Abstract, so the mappings take its members into each view and map no table for it.
    /// </summary>
    public abstract class PayEvntEmpEtpViewBase
    {
        /// <summary>
        /// Both ids are plain ints, so an unset link reads 0.
        /// </summary>
        public virtual int idPayEvntEmpEtp { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        /// <summary>
        /// The ETP code is free text; nothing here limits it to a set of codes.
        /// </summary>
        public virtual string EtpCode { get; set; }
        public virtual Nullable<DateTime> PayeeEtpPaymentDate { get; set; }
        /// <summary>
        /// The tax-free and taxable components are stored separately, and no total of the two is
        /// kept on this row.
        /// </summary>
        public virtual Nullable<double> PayeeTerminationPaymentTaxFreeComponent { get; set; }
        public virtual Nullable<double> PayeeTerminationPaymentTaxableComponent { get; set; }
        public virtual Nullable<double> PayeeTotalEtpPaygwAmount { get; set; }
    }

    /// <summary>
    /// One allowance of an employee in a pay event.
    /// Abstract, so the mappings take its members into each view and map no table for it.
    /// </summary>
    public abstract class PayEvntEmpAllowanceItemViewBase
    {
        public virtual int idPayEvntEmpAllowanceItem { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        /// <summary>
        /// Both type members are text, and nothing here requires either one to be set.
        /// </summary>
        public virtual string AllowanceType { get; set; }
        public virtual string OtherAllowanceType { get; set; }
        public virtual Nullable<double> PayeeAllowanceAmount { get; set; }
    }

    /// <summary>
    /// One deduction of an employee in a pay event.
    /// Abstract, so the mappings take its members into each view and map no table for it.
    /// </summary>
    public abstract class PayEvntEmpDeductionItemViewBase
    {
        /// <summary>
        /// The same pattern as the allowance item: an own id, the employee link, a text type and a
        /// nullable amount.
        /// </summary>
        public virtual int idPayEvntEmpDeductionItem { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        public virtual string DeductionType { get; set; }
        public virtual Nullable<double> PayeeDeductionAmount { get; set; }
    }
}
