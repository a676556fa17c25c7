/*
 * Header record for a pay event at payer level: payer identity and address, the update date, a
 * payee count and totals, submission flags, and two separate declaration blocks, one under the Rp
 * prefix and one for a registered agent under the Int prefix. It is internal and every property is
 * virtual.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0003
    {
        public PayEvnt0003() { }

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
        
        public virtual Nullable<System.DateTime> PayUpdateDate { get; set; }
        
        /// <summary>
        /// A plain int that reads 0 until set; nothing in this class counts payee rows to fill it.
        /// </summary>
        public virtual int PayeeRecordCount { get; set; }
        
        public virtual Nullable<System.DateTime> RunDateTimeStamp { get; set; }
        
        /// <summary>
        /// SubmissionId is text, and the replacement flag below is a nullable bool with three
        /// states.
        /// </summary>
        public virtual string SubmissionId { get; set; }
        
        public virtual Nullable<bool> FullFileReplacementIndicator { get; set; }
        
        /// <summary>
        /// The payer totals are stored values only; this class does not add them up from any payee
        /// records.
        /// </summary>
        public virtual Nullable<double> PayerTotalPaygwAmount { get; set; }
        
        public virtual Nullable<double> PayerTotalGrossPayments { get; set; }
        
        public virtual Nullable<double> PayerTotalATOGrossPayments { get; set; }
        
        public virtual string RpPayerDeclarerIdentifier { get; set; }
        
        public virtual Nullable<System.DateTime> RpPayerDeclarationDate { get; set; }
        
        public virtual Nullable<bool> RpPayerDeclarationAcceptanceIndicator { get; set; }
        
        public virtual string IntRegisteredAgentAbn { get; set; }
        
        public virtual string IntRegisteredAgentNumber { get; set; }
        
        public virtual string IntRegisteredAgentContactName { get; set; }
        
        public virtual string IntRegisteredAgentEmailAddress { get; set; }
        
        public virtual string IntRegisteredAgentBusinessHoursPhoneNumber { get; set; }
        
        /// <summary>
        /// This declaration trio mirrors the Rp one above field for field and is set independently
        /// of it.
        /// </summary>
        public virtual string IntRegisteredAgentDeclarerIdentifier { get; set; }
        
        public virtual Nullable<System.DateTime> IntRegisteredAgentDeclarationDate { get; set; }
        
        public virtual Nullable<bool> IntRegisteredAgentDeclarationAcceptanceIndicator { get; set; }

    }
}
