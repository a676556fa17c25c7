/*
 * Describes a single outgoing service request: its business documents, the sender certificate,
 * message type, software details, transport switches and the security token to present. Callers
 * fill these in, then call one of the GetResponse overloads to send it and receive an IResponse.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Dradatix.Core.Services.Model;

namespace Dradatix.Core.Services.Requester
{
    public interface IRequest
    {
        void AddBusinessDocument(BusinessDocument businessDocument);
        BusinessDocument AddBusinessDocument(
            XmlElement instanceDocument, 
            System.DateTime creationDateTime);
        string AgencyIdentifier { get; set; }
        X509Certificate2 BusinessCertificate { get; set; }
        Collection<BusinessDocument> BusinessDocuments { get; }
        MessageTimestampType[] MessageTimestamps { get; }
        string MessageType { get; set; }
        IResponse GetResponse();
        /// <summary>
        /// The token overloads take the same inputs as the SecurityTokenDetails constructors:
        /// expiry as text here, or as a DateTime in the next two, the last also taking a
        /// certificate.
        /// </summary>
        IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, string expiryDateTime);
        IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, System.DateTime expiryDateTime);
        IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, System.DateTime expiryDateTime, X509Certificate2 privateKey);
        StandardBusinessDocumentMessageType SBDM { get; }
        SecurityTokenDetails SecurityTokenDetails { get; set; }
        SoftwareInformationType SoftwareInformation { get; set; }
        bool MTOM { get; set; }
        
        /// <summary>
        /// the service endpoint configuration name
        /// </summary>
        string EndpointConfigurationName { set; }

        bool SchemaValidation { get; set; }
        bool Signing { get; set; }

        void SetSecurityTokenDetails(XmlElement encryptedAssertion, string proofToken, System.DateTime expiryDateTime);
        string ServiceEndpoint { get; set; }
        void SetSoftwareInformation(string organisation, string product, string version);
        string SoftwareSubscriptionId { get; set; }
    }
}
