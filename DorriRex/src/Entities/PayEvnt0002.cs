/*
 * Holds one pay event record as a flat set of properties: payer identity, address and contact
 * details, submission data and totals, and the declarations made by the payer and by a registered
 * agent. The class carries no logic. Its members are virtual like the other entities here, so
 * proxy subclasses can override them.
 */
using System;

namespace DorriRex.Entities
{
    /// <summary>
    /// Declared without an access modifier, so it is internal and only visible inside this
    /// assembly.
    /// </summary>
    class PayEvnt0002
    {
        public virtual int idPayEvnt { get; set; }
        public virtual string BmsId { get; set; }
        public virtual string PayerAbn { get; set; }
        public virtual string PayerWpn { get; set; }
        public virtual string PayerBranchCode { get; set; }
        public virtual string PayerOrganisationName { get; set; }
        public virtual string PayerContactName { get; set; }
        public virtual string PayerEmailAddress { get; set; }
        public virtual string PayerBusinessHoursPhoneNumber { get; set; }
        public virtual string PayerAddressLine1 { get; set; }
        public virtual string PayerAddressLine2 { get; set; }
        public virtual string PayerSuburbOrTown { get; set; }
        public virtual string PayerStateOrTerritory { get; set; }
        public virtual string PayerPostcode { get; set; }
        public virtual string PayerCountryCode { get; set; }
        public virtual DateTime? PayUpdateDate { get; set; }
        /// <summary>
        /// Unlike the other counts and totals this is not nullable, so an unset value reads as 0.
        /// </summary>
        public virtual int PayeeRecordCount { get; set; }
        public virtual DateTime? RunDateTimeStamp { get; set; }
        public virtual string SubmissionId { get; set; }
        /// <summary>
        /// Nullable, so true, false and not given stay three distinct states; the same holds for
        /// the two acceptance indicators below.
        /// </summary>
        public virtual bool? FullFileReplacementIndicator { get; set; }
        public virtual double? PayerTotalPaygwAmount { get; set; }
        public virtual double? PayerTotalGrossPayments { get; set; }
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
}
