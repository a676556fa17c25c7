/*
 * Collects everything one submission needs (agency, message type, software details, flags,
 * security token, business certificate and business documents) and sends it through a ServiceQuery
 * chosen by service type. The standard business document message is built lazily: setters that
 * affect its content set hasChangedSinceSBDMBuilt, and the next read of SBDM or MessageTimestamps
 * rebuilds the whole message from scratch. GetResponse first runs the isOKToSend checks, throwing
 * InvalidOperationException with the first failure, and only then hands this request to the query,
 * which reads SBDM while sending.
 */
namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;
    using Dradatix.Core.Services.Model;
    using Dradatix.Core.Util;

    public class Request : IRequest
    {
        #region Private attributes

        private string _agencyIdentifier;
        private string _messageType;
        private StandardBusinessDocumentMessageType _sbdm;
        private SoftwareInformationType _softwareInformation;
        private string _softwareSubscriptionId;

        #endregion

        #region Properties

        public string AgencyIdentifier
        {
            get
            {
                return this._agencyIdentifier;
            }
            set
            {
                // An equal value returns early without marking the message as changed; any other
                // value forces a rebuild on the next SBDM read.
                if (value == this._agencyIdentifier)
                    return;
                this._agencyIdentifier = value;
                this.hasChangedSinceSBDMBuilt = true;
            }
        }

        public X509Certificate2 BusinessCertificate { get; set; }

        /// <summary>
        /// The property is read-only, but the collection it returns can still be changed. Documents
        /// added through the AddBusinessDocument methods mark the message as changed; anything
        /// added straight to this collection is only picked up when some other change triggers a
        /// rebuild.
        /// </summary>
        public Collection<BusinessDocument> BusinessDocuments { get; private set; }
        private ServiceType coreService { get; set; }

        /// <summary>
        /// This reads through SBDM, so reading the timestamps can trigger a rebuild, and a rebuild
        /// stamps a new UtcNow time.
        /// </summary>
        public MessageTimestampType[] MessageTimestamps
        {
            get
            {
                return this.SBDM.StandardBusinessDocumentHeader.MessageTimestamps;
            }
        }

        public string MessageType
        {
            get
            {
                return this._messageType;
            }
            set
            {
                if (value == this._messageType)
                    return;
                this._messageType = value;
                this.hasChangedSinceSBDMBuilt = true;
            }
        }

        public string EndpointConfigurationName
        {
            // The value is stored on the service query rather than on the request, and only this
            // assembly can read it.
            internal get
            {
                return serviceQuery.EndpointConfigurationName;
            }
            set
            {
                this.serviceQuery.EndpointConfigurationName = value;
            }
        }

        public StandardBusinessDocumentMessageType SBDM
        {
            get
            {
                // The first read always builds, because the constructor sets the flag. Later reads
                // return the same object until a marking setter runs; then a whole new message
                // replaces it.
                if (this.hasChangedSinceSBDMBuilt)
                {
                    this.buildSBDM();
                }
                return this._sbdm;
            }
        }

        public SecurityTokenDetails SecurityTokenDetails { get; set; }

        public string ServiceEndpoint
        {
            get
            {
                // The getter reads the query's EffectiveServiceEndpoint but the setter writes its
                // ServiceEndpoint, so a value read back after a set is whatever the query
                // resolves.
                return serviceQuery.EffectiveServiceEndpoint;
            }
            set
            {
                this.serviceQuery.ServiceEndpoint = value;
            }
        }
        /// <summary>
        /// When the factory builds the request, this is the factory's own flags object, so changes
        /// made through MTOM, SchemaValidation and Signing here, or through the factory's default
        /// flag properties, are seen by both.
        /// </summary>
        private RequestFlags requestFlags { get; set; }

        public bool MTOM
        {
            get
            {
                return requestFlags.MTOM;
            }
            set
            {
                if (requestFlags.MTOM == value)
                {
                    return;
                }
                requestFlags.MTOM = value;
            }
        }

        public bool SchemaValidation
        {
            get
            {
                return requestFlags.SchemaValidation;
            }
            set
            {
                if (requestFlags.SchemaValidation == value)
                {
                    return;
                }
                requestFlags.SchemaValidation = value;
            }
        }

        /// <summary>
        /// Signing decides whether isOKToSend requires a security token and a business certificate.
        /// </summary>
        public bool Signing
        {
            get
            {
                return requestFlags.Signing;
            }
            set
            {
                if (requestFlags.Signing == value)
                {
                    return;
                }
                requestFlags.Signing = value;
            }
        }

        public SoftwareInformationType SoftwareInformation
        {
            get
            {
                return this._softwareInformation;
            }
            set
            {
                if (this._softwareInformation == value)
                    return;
                this._softwareInformation = value;
                this.hasChangedSinceSBDMBuilt = true;
            }
        }

        public string SoftwareSubscriptionId
        {
            get
            {
                return this._softwareSubscriptionId;
            }
            // Unlike the other setters, this one does not mark the message as changed, because
            // buildHeader does not use the id. Null throws ArgumentNullException and blank text
            // throws ArgumentException.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
                {
                    throw new ArgumentException("value");
                }
                this._softwareSubscriptionId = value;
            }
        }

        private bool hasChangedSinceSBDMBuilt { get; set; }

        private string validationMessage { get; set; }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, whose text is left in
        /// validationMessage for GetResponse. The order is agency, message type, then (only when
        /// Signing is on) token present, token not expired and certificate present, then the three
        /// software fields. Example: a missing agency together with missing software gives only
        /// "Agency Identifier not set."
        /// </summary>
        private bool isOKToSend
        {
            get
            {
                // The message is cleared on every read, so a passing check leaves no old text
                // behind.
                validationMessage = string.Empty;
                if (string.IsNullOrEmpty(AgencyIdentifier))
                {
                    validationMessage = "Agency Identifier not set.";
                    return false;
                }
                else if (string.IsNullOrEmpty(MessageType))
                {
                    validationMessage = "Message Type not set.";
                    return false;
                }
                else
                {
                    if (Signing)
                    {
                        if (SecurityTokenDetails == null)
                        {
                            validationMessage = "Security Token Details not set.";
                            return false;
                        }
                        else if (SecurityTokenDetails.IsExpired())
                        {
                            validationMessage = "Security Token Expired.";
                            return false;
                        }
                        else if (BusinessCertificate == null)
                        {
                            validationMessage = "Business Certificate not set.";
                            return false;
                        }
                    }
                    if (SoftwareInformation == null)
                    {
                        validationMessage = "Software Information not set.";
                        return false;
                    }
                    else if (string.IsNullOrEmpty(SoftwareInformation.OrganisationNameDetailsOrganisationalNameText))
                    {
                        validationMessage = "Software Information - Organisation Name not set.";
                        return false;
                    }
                    else if (string.IsNullOrEmpty(SoftwareInformation.SoftwareInformationProductNameText))
                    {
                        validationMessage = "Software Information - Product Name not set.";
                        return false;
                    }
                    else if (string.IsNullOrEmpty(SoftwareInformation.SoftwareInformationProductVersionText))
                    {
                        validationMessage = "Software Information - Product Version not set.";
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        private ServiceQuery serviceQuery { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults are MTOM off, schema validation off and signing on. The message starts marked
        /// as changed, so the first SBDM read builds it.
        /// </summary>
        private Request()
        {
            bool mtom = false, schema = false, signing = true;
            this.requestFlags = new RequestFlags(mtom, schema, signing);
            this.BusinessDocuments = new Collection<BusinessDocument>();
            this.hasChangedSinceSBDMBuilt = true;
        }

        /// <summary>
        /// AgencyIdentifier and MessageType are assigned through their setters, which also mark the
        /// message as changed. The service query is chosen here, once, from coreService.
        /// </summary>
        private Request(ServiceType coreService, string agencyIdentifier, string messageType) :
            this()
        {
            this.coreService = coreService;
            this.AgencyIdentifier = agencyIdentifier;
            this.MessageType = messageType;
            createServiceQuery();
        }

        /// <summary>
        /// This runs after the chained constructors, so the passed flags object replaces the
        /// default one made above and is kept by reference.
        /// </summary>
        internal Request(ServiceType coreService, string agencyIdentifier, string messageType,
            SoftwareInformationType softwareInformation, RequestFlags requestFlags, X509Certificate2 businessCertificate) :
            this(coreService, agencyIdentifier, messageType)
        {
            this.SoftwareInformation = softwareInformation;
            this.requestFlags = requestFlags;
            this.BusinessCertificate = businessCertificate;
        }

        #endregion

        #region Public Methods

        public void AddBusinessDocument(BusinessDocument businessDocument)
        {
            if (businessDocument == null)
                throw new ArgumentNullException("businessDocument");
            // Contains uses the collection's equality test, so passing a document that is already
            // on the request throws instead of adding it twice.
            if (this.BusinessDocuments.Contains(businessDocument))
                throw new ArgumentException("Business document already exists on the request.");
            this.BusinessDocuments.Add(businessDocument);
            this.hasChangedSinceSBDMBuilt = true;
        }

        /// <summary>
        /// Wraps the XML and creation time in a new BusinessDocument and returns it. No duplicate
        /// check is needed because the object is new.
        /// </summary>
        public BusinessDocument AddBusinessDocument(XmlElement instanceDocument, DateTime creationDateTime)
        {
            var businessDocument = new BusinessDocument(instanceDocument, creationDateTime);
            this.BusinessDocuments.Add(businessDocument);
            this.hasChangedSinceSBDMBuilt = true;
            return businessDocument;
        }

        public void SetSecurityTokenDetails(XmlElement encryptedAssertion, string proofToken, DateTime expiryDateTime)
        {
            this.SecurityTokenDetails = new SecurityTokenDetails(encryptedAssertion, proofToken, expiryDateTime);
        }

        public void SetSecurityTokenDetails(XmlElement encryptedAssertion, string proofToken, string expiryDateTime)
        {
            // Same as the overload above, but the expiry is given as text and turned into a value
            // by SecurityTokenDetails.
            this.SecurityTokenDetails = new SecurityTokenDetails(encryptedAssertion, proofToken, expiryDateTime);
        }

        public void SetSoftwareInformation(string organisation, string product, string version)
        {
            // Empty strings also throw ArgumentNullException here, named after the missing part,
            // the same way the factory's checks do.
            if (string.IsNullOrEmpty(organisation))
                throw new ArgumentNullException("organisation");
            if (string.IsNullOrEmpty(product))
                throw new ArgumentNullException("product");
            if (string.IsNullOrEmpty(version))
                throw new ArgumentNullException("version");
            SoftwareInformationType softwareInformation = new SoftwareInformationType();
            softwareInformation.OrganisationNameDetailsOrganisationalNameText = organisation;
            softwareInformation.SoftwareInformationProductNameText = product;
            softwareInformation.SoftwareInformationProductVersionText = version;
            this.SoftwareInformation = softwareInformation;
            this.hasChangedSinceSBDMBuilt = true;
        }

        #endregion

        #region Put to Actions

        public IResponse GetResponse()
        {
            Logger.Enter(Logger.TraceInfo);
            // isOKToSend fills validationMessage as a side effect, so the check must run before
            // the message text is logged or thrown.
            if (!this.isOKToSend)
            {
                Logger.Write("Request not sent: " + this.validationMessage, Logger.TraceWarning);
                throw new InvalidOperationException(this.validationMessage);
            }

            // The exit is logged before sending, so the trace does not cover the call to the
            // service.
            Logger.Exit(Logger.TraceInfo);
            return serviceQuery.SendRequest(this);
        }

        public IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, DateTime expiryDateTime)
        {
            // The token stays set on the request after this call, so later plain GetResponse calls
            // reuse it.
            this.SetSecurityTokenDetails(encryptedAssertion, proofToken, expiryDateTime);
            return GetResponse();
        }
        public IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, string expiryDateTime)
        {
            this.SetSecurityTokenDetails(encryptedAssertion, proofToken, expiryDateTime);
            return GetResponse();
        }

        public IResponse GetResponse(XmlElement encryptedAssertion, string proofToken, DateTime expiryDateTime, X509Certificate2 privateKey)
        {
            // The certificate passed here replaces BusinessCertificate for this send and for later
            // ones.
            this.BusinessCertificate = privateKey;
            return GetResponse(encryptedAssertion, proofToken, expiryDateTime);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// The header is built first because buildBusinessDocuments writes into it. The flag is
        /// cleared last, so if building throws, the next SBDM read tries again.
        /// </summary>
        private void buildSBDM()
        {
            this._sbdm = new StandardBusinessDocumentMessageType();
            this._sbdm.StandardBusinessDocumentHeader = this.buildHeader();
            this.buildBusinessDocuments();
            this.hasChangedSinceSBDMBuilt = false;
        }

        private StandardBusinessDocumentHeaderType buildHeader()
        {
            StandardBusinessDocumentHeaderType header = new StandardBusinessDocumentHeaderType();
            header.MessageTypeText = this.MessageType;
            header.Receiver = new PartyType();
            header.Receiver.IdentificationDetailsIdentifierNameText = IdentificationDetailsIdentifierNameTextType.AgencyInternetDomainName;
            header.Receiver.IdentificationDetailsIdentifierDesignationText = this.AgencyIdentifier;
            header.SoftwareInformation = this._softwareInformation;
            header.MessageTimestamps = new MessageTimestampType[1];
            header.MessageTimestamps[0] = new MessageTimestampType();
            header.MessageTimestamps[0].MessageTimestampGenerationSourceCode = MessageTimestampGenerationSourceCodeType.BusinessEntity;
            // The timestamp is taken when the message is built, not when it is sent; a message
            // built early and not changed since keeps its first time.
            header.MessageTimestamps[0].MessageTimestampGenerationDatetime = DateTime.UtcNow;
            return header;
        }
        /// <summary>
        /// Numbers documents 1, 2, 3 in collection order and numbers attachments in one run across
        /// all documents. Example: document 1 with two attachments and document 2 with one
        /// attachment give attachments 1, 2 and 3. Each document's header and instance get the same
        /// number, and so do each attachment's header and instance.
        /// </summary>
        private void buildBusinessDocuments()
        {
            int docSequence = 1;
            int attachSequence = 1;
            var businessDocumentHeaders = new List<BusinessDocumentType>();
            var businessDocumentInstances = new List<BusinessDocumentInstanceType>();
            var attachmentInstances = new List<AttachmentInstanceType>();
            foreach (BusinessDocument doc in this.BusinessDocuments)
            {
                BusinessDocumentType docSBDH = doc.BusinessDocumentSBDH;
                BusinessDocumentInstanceType docInst = doc.BusinessDocumentInstance;
                docSBDH.BusinessDocumentSequenceNumber = docSequence.ToString();
                docInst.BusinessDocumentSequenceNumber = docSequence.ToString();
                List<AttachmentType> attachmentHeaders = new List<AttachmentType>();
                foreach (Attachment attachment in doc.Attachments)
                {
                    AttachmentType attachSBDH = attachment.AttachmentSBDH;
                    attachSBDH.MessageAttachmentSequenceNumber = attachSequence.ToString();
                    attachmentHeaders.Add(attachSBDH);
                    AttachmentInstanceType attachInst = attachment.AttachmentInstance;
                    attachInst.MessageAttachmentSequenceNumber = attachSequence.ToString();
                    attachmentInstances.Add(attachInst);
                    attachSequence++;
                }
                // A document without attachments gets null rather than an empty array.
                if (attachmentHeaders.Count > 0)
                {
                    docSBDH.Attachments = attachmentHeaders.ToArray();
                }
                else
                {
                    docSBDH.Attachments = null;
                }
                businessDocumentHeaders.Add(docSBDH);
                businessDocumentInstances.Add(docInst);
                docSequence++;
            }
            // With no documents, neither the header's document list nor the body is set, so both
            // stay null on the new message.
            if (businessDocumentHeaders.Count > 0)
                this._sbdm.StandardBusinessDocumentHeader.BusinessDocuments = businessDocumentHeaders.ToArray();
            if (businessDocumentInstances.Count > 0)
            {
                this._sbdm.StandardBusinessDocumentBody = new StandardBusinessDocumentBodyType();
                this._sbdm.StandardBusinessDocumentBody.BusinessDocumentInstances = businessDocumentInstances.ToArray();
                if (attachmentInstances.Count > 0)
                    this._sbdm.StandardBusinessDocumentBody.AttachmentInstances = attachmentInstances.ToArray();
            }
        }

        private void createServiceQuery()
        {
            // Maps each listed service type to its query. For a value that matches no case,
            // serviceQuery stays null.
            switch (this.coreService)
            {
                case ServiceType.List:
                    serviceQuery = new ListQuery(); break;
                case ServiceType.Lodge:
                    serviceQuery = new LodgeQuery(); break;
                case ServiceType.Prefill:
                    serviceQuery = new PreFillQuery(); break;
                case ServiceType.Prelodge:
                    serviceQuery = new PreLodgeQuery(); break;
            }           
        }
        #endregion
    }
}
