/*
 * Flat record of one payee's figures for a period: identity, address, employment dates, gross and
 * withheld amounts by income group, lump sums, super, fringe benefit amounts, TFN declaration
 * flags and a payee declaration. The class has no access modifier, so it is internal to its
 * assembly, and every property is virtual. Allowance, deduction and termination payment items are
 * kept in their own classes, which carry a PayEvntEmpID number, rather than this class holding
 * lists of them.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0002Emp
    {
        public PayEvnt0002Emp() { }

        public virtual int idPayEvntEmp { get; set; }
        
        /// <summary>
        /// EmployeeID and PeriodID are non-nullable, so an unset record reads 0 for both rather
        /// than null.
        /// </summary>
        public virtual int EmployeeID { get; set; }
        
        public virtual int PeriodID { get; set; }
        
        /// <summary>
        /// Both the TFN and the ABN are held as text, so leading zeros and any formatting survive
        /// exactly as written.
        /// </summary>
        public virtual string PayeeTFN { get; set; }
        
        public virtual string ContractorABN { get; set; }
        
        public virtual string PayeePayrollID { get; set; }
        
        public virtual string PayeeFamilyName { get; set; }
        
        public virtual string PayeeFirstName { get; set; }
        
        public virtual string PayeeOtherName { get; set; }
        
        /// <summary>
        /// Birth date is split into three separate nullable ints; nothing here checks that they
        /// form a real date, so day 31 with month 2 can be stored, and any one of the three can be
        /// null while the others are set.
        /// </summary>
        public virtual Nullable<int> PayeeDayofBirth { get; set; }
        
        public virtual Nullable<int> PayeeMonthofBirth { get; set; }
        
        public virtual Nullable<int> PayeeYearofBirth { get; set; }
        
        public virtual string PayeeAddressLine1 { get; set; }
        
        public virtual string PayeeSuburbOrTown { get; set; }
        
        public virtual string PayeeStateOrTerritory { get; set; }
        
        public virtual string PayeePostcode { get; set; }
        
        public virtual string PayeeCountryCode { get; set; }
        
        public virtual string PayeeEmailAddress { get; set; }
        
        public virtual string PayeePhoneNumber { get; set; }
        
        public virtual Nullable<System.DateTime> PayeeCommencementDate { get; set; }
        
        public virtual Nullable<System.DateTime> PayeeCessationDate { get; set; }
        
        public virtual Nullable<System.DateTime> PeriodStartDate { get; set; }
        
        public virtual Nullable<System.DateTime> PeriodEndDate { get; set; }
        
        /// <summary>
        /// Nullable bool, so it has three states: true, false and not set.
        /// </summary>
        public virtual Nullable<bool> FinalEventIndicator { get; set; }
        
        /// <summary>
        /// Money amounts from here on are nullable doubles, so a missing amount (null) is kept
        /// apart from a reported zero.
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
        /// The A lump sum alone has a companion type field; B, D and E carry only an amount.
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
        
        public virtual string TfndPayeeEmploymentTypeCode { get; set; }
        
        public virtual string TfndPayeeResidencyStatus { get; set; }
        
        /// <summary>
        /// These flags are nullable bools, so each can read true, false or not given, unlike the
        /// plain bool flags in Tfnd0003TfnDec.
        /// </summary>
        public virtual Nullable<bool> TfndPayeeTaxFreeThresholdClaimed { get; set; }
        
        public virtual Nullable<bool> PayeeHelpIndicator { get; set; }
        
        public virtual Nullable<bool> PayeeTradeSupportLoanIndicator { get; set; }
        
        public virtual Nullable<bool> PayeeStudentLoanIndicator { get; set; }
        
        public virtual Nullable<bool> PayeeSeniorAustralianTaxOffsetClaimed { get; set; }
        
        public virtual Nullable<double> PayeeTaxOffsetVariationAmount { get; set; }
        
        /// <summary>
        /// The declarer identifier, date and acceptance flag are stored independently; nothing here
        /// requires one when another is set.
        /// </summary>
        public virtual string PayeeDeclarerIdentifier { get; set; }
        
        public virtual Nullable<System.DateTime> PayeeDeclarationDate { get; set; }
        
        public virtual Nullable<bool> PayeeDeclarationAcceptanceIndicator { get; set; }

    }
}
