/*
 * Payroll company details laid out as flat fields: a context group under the c prefix,
 * organisation and trading names, one address, a contact name, telephone, fax and email contact
 * data, and a declaration. Unlike the other pay event and TFN declaration classes it is public;
 * every property is virtual and its only constructor is empty. Tfnd0003TfnDec holds a
 * PayrollCompanyID int, and no navigation property joins the two classes.
 */
using System;

namespace DorriRex.Entities
{
    public class Tfnd0003PayrollCompany
    {
        public Tfnd0003PayrollCompany() { }

        public virtual int idPayrollCompany { get; set; }

        public virtual string Context { get; set; }

        public virtual string cIdentifierScheme { get; set; }

        public virtual string cIdentifierValueType { get; set; }

        public virtual string cIdentifierValue { get; set; }

        public virtual string cExplicitMemberDimension { get; set; }

        public virtual string cExplicitMemberValue { get; set; }

        /// <summary>
        /// Context start and end are strings, not DateTime, so nothing parses or checks them on
        /// assignment and their format is whatever the writer supplies.
        /// </summary>
        public virtual string cStartDate { get; set; }

        public virtual string cEndDate { get; set; }

        /// <summary>
        /// Branch code is a nullable int, so a value with leading zeros such as 001 reads back as
        /// 1.
        /// </summary>
        public virtual Nullable<int> OrganisationDetailsOrganisationBranchCode { get; set; }

        public virtual string OrganisationNameDetailsOrganisationalNameTypeCode { get; set; }

        public virtual string OrganisationNameDetailsOrganisationalNameText { get; set; }

        public virtual string TradingOrgOrganisationNameDetailsOrganisationalNameTypeCode { get; set; }

        public virtual string TradingOrgOrganisationNameDetailsOrganisationalNameText { get; set; }

        /// <summary>
        /// The overseas flag is a nullable bool here, whereas Tfnd0003TfnDec declares the same
        /// field as a plain bool.
        /// </summary>
        public virtual Nullable<bool> AddressDetailsOverseasAddressIndicator { get; set; }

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

        public virtual string PersonUnstructuredNameUsageCode { get; set; }

        public virtual string PersonUnstructuredNameFullNameText { get; set; }

        public virtual string ElectronicContactTelephoneUsageCode { get; set; }

        public virtual string ElectronicContactTelephoneServiceLineCode { get; set; }

        public virtual string ElectronicContactTelephoneAreaCode { get; set; }

        public virtual string ElectronicContactTelephoneMinimalNumber { get; set; }

        public virtual string ElectronicContactFacsimileUsageCode { get; set; }

        public virtual string ElectronicContactFacsimileAreaCode { get; set; }

        public virtual string ElectronicContactFacsimileMinimalNumber { get; set; }

        public virtual string ElectronicContactElectronicMailUsageCode { get; set; }

        public virtual string ElectronicContactElectronicMailAddressText { get; set; }

        public virtual string DeclarationStatementTypeCode { get; set; }

        /// <summary>
        /// The accepted indicator is text rather than a bool, and the signature date below is
        /// nullable; this class validates neither.
        /// </summary>
        public virtual string DeclarationStatementAcceptedIndicator { get; set; }

        public virtual Nullable<System.DateTime> DeclarationSignatureDate { get; set; }

        public virtual string DeclarationSignatoryIdentifierText { get; set; }

    }
}
