using System;

namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpView
    {
        public virtual int idPayEvntEmp { get; set; }
        public virtual int EmployeeID { get; set; }
        public virtual int PeriodID { get; set; }
        public virtual string PayeeTFN { get; set; }
        public virtual string ContractorABN { get; set; }
        public virtual string PayeePayrollID { get; set; }
        public virtual string PayeeFamilyName { get; set; }
        public virtual string PayeeFirstName { get; set; }
        public virtual string PayeeOtherName { get; set; }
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
        public virtual Nullable<DateTime> PayeeCommencementDate { get; set; }
        public virtual Nullable<DateTime> PayeeCessationDate { get; set; }
        public virtual Nullable<DateTime> PeriodStartDate { get; set; }
        public virtual Nullable<DateTime> PeriodEndDate { get; set; }
        public virtual Nullable<bool> FinalEventIndicator { get; set; }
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
        public virtual Nullable<bool> TfndPayeeTaxFreeThresholdClaimed { get; set; }
        public virtual Nullable<bool> PayeeHelpIndicator { get; set; }
        public virtual Nullable<bool> PayeeTradeSupportLoanIndicator { get; set; }
        public virtual Nullable<bool> PayeeStudentLoanIndicator { get; set; }
        public virtual Nullable<bool> PayeeSeniorAustralianTaxOffsetClaimed { get; set; }
        public virtual Nullable<double> PayeeTaxOffsetVariationAmount { get; set; }
        public virtual string PayeeDeclarerIdentifier { get; set; }
        public virtual Nullable<DateTime> PayeeDeclarationDate { get; set; }
        public virtual Nullable<bool> PayeeDeclarationAcceptanceIndicator { get; set; }
    }
}
