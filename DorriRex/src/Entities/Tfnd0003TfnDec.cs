/*
 * One TFN declaration for a payee under a payroll company, linked only by the PayrollCompanyID
 * number: identifiers, birth date, payment arrangement, residency, tax offset and study loan
 * flags, current and previous names, address and declaration. It is internal with an empty
 * constructor and virtual properties. Several fields that are nullable elsewhere are plain value
 * types here, so an unset instance reports defaults rather than null.
 */
using System;

namespace DorriRex.Entities
{
    class Tfnd0003TfnDec
    {
        public Tfnd0003TfnDec() { }

        public virtual int idTfnd0003TfnDec { get; set; }
        
        public virtual int PayrollCompanyID { get; set; }
        
        public virtual string IdentifiersTaxFileNumberIdentifier { get; set; }
        
        /// <summary>
        /// The exemption type code is a nullable int beside the text TFN, so a declaration can
        /// carry an identifier, a code, both or neither.
        /// </summary>
        public virtual Nullable<int> IdentificationExemptionDetailsTFNExemptionTypeCode { get; set; }
        
        /// <summary>
        /// A non-nullable DateTime, so an unset birth date reads DateTime.MinValue, not null.
        /// </summary>
        public virtual System.DateTime PersonDemographicDetailsBirthDate { get; set; }
        
        /// <summary>
        /// The payroll number is an int here, while PayEvnt0002Emp and PayEvnt0003Emp hold
        /// PayeePayrollID as a string.
        /// </summary>
        public virtual int IdentifiersEmploymentPayrollNumberIdentifier { get; set; }
        
        public virtual string PaymentArrangementTerminationCode { get; set; }
        
        /// <summary>
        /// Plain bools such as this one read false until set, so an unset flag cannot be told apart
        /// from a stated no; the nullable bools in this class can also hold null.
        /// </summary>
        public virtual bool ResidencyTaxPurposesPersonStatusIndicator { get; set; }
        
        public virtual string PaymentArrangementPaymentBasisCode { get; set; }
        
        public virtual bool TaxOffsetClaimTaxFreeThresholdIndicator { get; set; }
        
        public virtual Nullable<bool> TaxOffsetClaimDependantSpouseIndicator { get; set; }
        
        public virtual bool TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator { get; set; }
        
        public virtual bool TaxOffsetClaimZoneIndicator { get; set; }
        
        public virtual Nullable<bool> TaxOffsetClaimOverseasForcesIndicator { get; set; }
        
        public virtual Nullable<bool> TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator { get; set; }
        
        public virtual bool StudentLoanHigherEducationLoanProgrammeIndicator { get; set; }
        
        public virtual Nullable<bool> StudentLoanTradeSupportIndicator { get; set; }
        
        public virtual Nullable<bool> StudentLoanStudentStartupLoanIndicator { get; set; }
        
        public virtual Nullable<bool> StudentLoanStudentStartupLoanAbstudyIndicator { get; set; }
        
        public virtual bool StudentLoanStudentFinancialSupplementSchemeIndicator { get; set; }
        
        /// <summary>
        /// Current and previous names use the same five fields; string fields read null until
        /// assigned, so the previous set can simply stay empty.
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
        
        /// <summary>
        /// Non-nullable here, unlike the nullable flag of the same name on Tfnd0003PayrollCompany.
        /// </summary>
        public virtual bool AddressDetailsOverseasAddressIndicator { get; set; }
        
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
        
        public virtual string DeclarationStatementTypeCode { get; set; }
        
        public virtual string DeclarationStatementAcceptedIndicator { get; set; }
        
        /// <summary>
        /// Also non-nullable, so a declaration without a signing date reads DateTime.MinValue.
        /// </summary>
        public virtual System.DateTime DeclarationSignatureDate { get; set; }
        
        public virtual string DeclarationSignatoryIdentifierText { get; set; }

    }
}
