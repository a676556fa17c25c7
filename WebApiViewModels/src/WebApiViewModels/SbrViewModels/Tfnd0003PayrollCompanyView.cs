/*
 * Holds one payroll company's identifier, names, address, contacts and signed declaration as flat
 * properties. Apart from its key, every member can be null. Its address and declaration members
 * have the same names and types as those of Tfnd0003TfnDecView.
 */
using System;

namespace WebApiViewModels.SbrViewModels
{
    public class Tfnd0003PayrollCompanyView
    {
        /// <summary>
        /// A plain int key, so it reads 0 until it is set.
        /// </summary>
        public virtual int idPayrollCompany { get; set; }
        public virtual string Context { get; set; }
        public virtual string IdentifierScheme { get; set; }
        public virtual string IdentifierValue { get; set; }
        /// <summary>
        /// StartDate and EndDate are strings, not dates. They compare as text, not by calendar
        /// order.
        /// </summary>
        public virtual string StartDate { get; set; }
        public virtual string EndDate { get; set; }
        /// <summary>
        /// The branch code is a nullable int, so a code written with leading zeros, such as 001, is
        /// held as 1.
        /// </summary>
        public virtual Nullable<int> OrganisationDetailsOrganisationBranchCode { get; set; }
        public virtual string OrganisationNameDetailsOrganisationalNameTypeCode { get; set; }
        public virtual string OrganisationNameDetailsOrganisationalNameText { get; set; }
        public virtual string TradingOrgOrganisationNameDetailsOrganisationalNameTypeCode { get; set; }
        public virtual string TradingOrgOrganisationNameDetailsOrganisationalNameText { get; set; }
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
        /// <summary>
        /// The phone and fax numbers are split into usage code, area code and minimal number. Only
        /// the telephone also has a service line code.
        /// </summary>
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
        /// The accepted indicator is text, unlike the nullable DateTime signature date beside it.
        /// </summary>
        public virtual string DeclarationStatementAcceptedIndicator { get; set; }
        public virtual Nullable<DateTime> DeclarationSignatureDate { get; set; }
        public virtual string DeclarationSignatoryIdentifierText { get; set; }
    }
}
