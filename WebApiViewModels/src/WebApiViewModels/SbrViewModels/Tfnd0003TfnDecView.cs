/*
 * Holds one employee's tax file number declaration as flat properties. It covers the identifiers,
 * residency and payment basis, tax offset and student loan flags, current and previous names, an
 * address and a signed declaration. Its PayrollCompanyID is a plain int beside its own key. Its
 * address and declaration members match those of Tfnd0003PayrollCompanyView in name and type.
 */
using System;

namespace WebApiViewModels.SbrViewModels
{
    public class Tfnd0003TfnDecView
    {
        public virtual int idTfnd0003TfnDec { get; set; }
        /// <summary>
        /// A plain int, so an unset value reads 0, not null.
        /// </summary>
        public virtual int PayrollCompanyID { get; set; }
        public virtual string IdentifiersTaxFileNumberIdentifier { get; set; }
        /// <summary>
        /// The exemption type is a nullable number, while the other code members here are strings.
        /// </summary>
        public virtual Nullable<int> IdentificationExemptionDetailsTFNExemptionTypeCode { get; set; }
        public virtual DateTime? PersonDemographicDetailsBirthDate { get; set; }
        /// <summary>
        /// The payroll number is a nullable int, so leading zeros are dropped and a number
        /// containing letters cannot be held.
        /// </summary>
        public virtual int? IdentifiersEmploymentPayrollNumberIdentifier { get; set; }
        public virtual string PaymentArrangementTerminationCode { get; set; }
        /// <summary>
        /// bool? and Nullable&lt;bool&gt; below are the same type, so every flag here has three
        /// states: true, false or null.
        /// </summary>
        public virtual bool? ResidencyTaxPurposesPersonStatusIndicator { get; set; }
        public virtual string PaymentArrangementPaymentBasisCode { get; set; }
        public virtual bool? TaxOffsetClaimTaxFreeThresholdIndicator { get; set; }
        public virtual Nullable<bool> TaxOffsetClaimDependantSpouseIndicator { get; set; }
        public virtual bool? TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator { get; set; }
        public virtual bool? TaxOffsetClaimZoneIndicator { get; set; }
        public virtual Nullable<bool> TaxOffsetClaimOverseasForcesIndicator { get; set; }
        public virtual Nullable<bool> TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator { get; set; }
        public virtual bool? StudentLoanHigherEducationLoanProgrammeIndicator { get; set; }
        public virtual Nullable<bool> StudentLoanTradeSupportIndicator { get; set; }
        public virtual Nullable<bool> StudentLoanStudentStartupLoanIndicator { get; set; }
        public virtual Nullable<bool> StudentLoanStudentStartupLoanAbstudyIndicator { get; set; }
        public virtual bool? StudentLoanStudentFinancialSupplementSchemeIndicator { get; set; }
        /// <summary>
        /// The current and previous name groups have the same five text members. Each member is
        /// null until it is set.
        /// </summary>
        public virtual string CurrentPersonNameDetailsPersonNameTypeCode { get; set; }
        public virtual string CurrentPersonNameDetailsCurrencyCode { get; set; }
        public virtual string CurrentPersonNameDetailsFamilyNameText { get; set; }
        public virtual string CurrentPersonNameDetailsGivenNameText { get; set; }
        public virtual string CurrentPersonNameDetailsOtherGivenNameText { get; set; }
        public virtual string PreviousPersonNameDetailsPersonNameTypeCode { get; set; }
        public virtual string PreviousPersonNameDetailsCurrencyCode { get; set; }
        public virtual string PreviousPersonNameDetailsFamilyNameText { get; set; }
        public virtual string PreviousPersonNameDetailsGivenNameText { get; set; }
        public virtual string PreviousPersonNameDetailsOtherGivenNameText { get; set; }
        public virtual bool? AddressDetailsOverseasAddressIndicator { get; set; }
        public virtual string AddressDetailsUsageCode { get; set; }
        public virtual string AddressDetailsAttentionToText { get; set; }
        public virtual string AddressDetailsLine1Text { get; set; }
        public virtual string AddressDetailsLine2Text { get; set; }
        public virtual string AddressDetailsLine3Text { get; set; }
        public virtual string AddressDetailsLine4Text { get; set; }
        public virtual string AddressDetailsLocalityNameText { get; set; }
        public virtual string AddressDetailsPostcodeText { get; set; }
        public virtual string AddressDetailsStateOrTerritoryCode { get; set; }
        public virtual string AddressDetailsCountryNameText { get; set; }
        public virtual string AddressDetailsCountryCode { get; set; }
        /// <summary>
        /// The accepted indicator is text, while the signature date is a nullable DateTime.
        /// </summary>
        public virtual string DeclarationStatementTypeCode { get; set; }
        public virtual string DeclarationStatementAcceptedIndicator { get; set; }
        public virtual DateTime? DeclarationSignatureDate { get; set; }
        public virtual string DeclarationSignatoryIdentifierText { get; set; }
    }
}
