using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.XPath;
using Dradatix.Core.Util;

namespace Dradatix.Core.Signing
{
    /// <summary>
    /// Client inspector for the signing flow. On send it adds a cloned SAML assertion and a
    /// certificate token to the wsse:Security header. It signs the SBDM element and the token with
    /// the certificate's key. It then HMAC-signs the body, the assertion and that first signature
    /// with the decoded proof token. On a non-fault reply it strips the wsu:Id from the SBDM
    /// element.
    /// </summary>
    public class SbrSigningMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// The constant SAML2_NS for the SAML2 (Security Assertion Markup Language) namespace/
        /// </summary>
        private const string SAML2_NS = "urn:oasis:names:tc:SAML:2.0:assertion";

        /// <summary>
        /// The constant SAML2_NS_PREFIX for the SAML2 (Security Assertion Markup Language) namespace prefix.
        /// </summary>
        private const string SAML2_NS_PREFIX = "saml2";

        /// <summary>
        /// The constant WSU_NS for the oasis wssecurity utility namespace.
        /// </summary>
        private const string WSU_NS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        /// <summary>
        /// The constant WSU_NS_PREFIX for the oasis wssecurity utility namespace prefix
        /// </summary>
        private const string WSU_NS_PREFIX = "wsu";

        /// <summary>
        /// The constant WSU_ID_ATTRIBUTE_NAME for the Id attribute name.
        /// </summary>
        private const string WSU_ID_ATTRIBUTE_NAME = "Id";

        /// <summary>
        /// The constant WSSE_10_NS for the OASIS WS-Security 1.0 namespace.
        /// </summary>
        private const string WSSE_10_NS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        
        /// <summary>
        /// The constant WSSE_11_NS for the OASIS WS-Security 1.1 namespace.
        /// </summary> 
        private const string WSSE_11_NS = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        
        /// <summary>
        /// The constant WSSE_NS_PREFIX for the OASIS WS-Security 1.0 and 1.1 namespace prefix.
        /// </summary> 
        private const string WSSE_NS_PREFIX = "wsse";
        
        /// <summary>
        /// The constant WSSE_BASE_64_BINARY_ENCODING_TYPE for the WSSE base 64 binary encoding type.
        /// </summary>
        private const string WSSE_BASE_64_BINARY_ENCODING_TYPE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        /// <summary>
        /// The constant WSSE_BINARY_SECURITY_TOKEN_NAME for the BinarySecurityToken name.
        /// </summary> 
        private const string WSSE_BINARY_SECURITY_TOKEN_NAME = "BinarySecurityToken";

        /// <summary>
        /// The constant WSSE_ENCODING_TYPE_ATTRIBUTE for the WSSE encoding type attribute.
        /// </summary> 
        private const string WSSE_ENCODING_TYPE_ATTRIBUTE = "EncodingType";

        /// <summary>
        /// The constant WSSE_KEY_IDENTIFIER_NAME for the WSSE key identifier token name.
        /// </summary> 
        private const string WSSE_KEY_IDENTIFIER_NAME = "KeyIdentifier";

        /// <summary>
        /// The constant WSSE_REFERENCE_NAME for the WSSE reference token name.
        /// </summary>
        private const string WSSE_REFERENCE_NAME = "Reference";

        /// <summary>
        /// The constant WSSE_SECURITY_NAME for the security token name.
        /// </summary> 
        private const string WSSE_SECURITY_NAME = "Security";

        /// <summary>
        /// The constant WSSE_SECURITY_TOKEN_REFERENCE_NAME for the WSSE security token reference name.
        /// </summary>
        private const string WSSE_SECURITY_TOKEN_REFERENCE_NAME = "SecurityTokenReference";

        /// <summary>
        /// The constant WSSE_SUBJECT_KEY_IDENTIFIER_VALUE_TYPE for the X509 subject key identifier value type.
        /// </summary>
        private const string WSSE_SUBJECT_KEY_IDENTIFIER_VALUE_TYPE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";

        /// <summary>
        /// The constant WSSE_URI_ATTRIBUTE for the WSSE URI (uniform resource identifier) attribute.
        /// </summary>
        private const string WSSE_URI_ATTRIBUTE = "URI";

        /// <summary>
        /// The constant WSSE_VALUE_TYPE_ATTRIBUTE for the WSSE value type attribute.
        /// </summary>
        private const string WSSE_VALUE_TYPE_ATTRIBUTE = "ValueType";

        /// <summary>
        /// The constant WSSE_X509_V3_VALUE_TYPE for the WSSE X509v3 certificate attribute.
        /// </summary>
        private const string WSSE_X509_V3_VALUE_TYPE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";

        /// <summary>
        /// The constant ID_ATTRIBUTE_NAME for the Id attribute name.
        /// </summary> 
        private const string ID_ATTRIBUTE_NAME = "Id";
        
        /// <summary>
        /// The constant XML_DIG_SIG_NS for The HTTP namespace for XML digital signatures.
        /// </summary> 
        private const string XML_DIG_SIG_NS = "http://www.w3.org/2000/09/xmldsig#";
        
        /// <summary>
        /// The constant XML_DIG_SIG_NS_PREFIX for the XML digital signature namespace prefix.
        /// </summary> 
        private const string XML_DIG_SIG_NS_PREFIX = "ds";
        
        /// <summary>
        /// The constant XML_DIG_SIG_SIGNATURE_NAME for the signature name for the soap xml.
        /// </summary> 
        private const string XML_DIG_SIG_SIGNATURE_NAME = "Signature";

        /// <summary>
        /// The constant XML_DIG_SIG_KEYINFO_NAME for the key Info tag name.
        /// </summary>
        private const string XML_DIG_SIG_KEYINFO_NAME = "KeyInfo";

        /// <summary>
        /// The constant XML_DIG_SIG_X509_DATA for the X509Data tag name.
        /// </summary>
        private const string XML_DIG_SIG_X509_DATA = "X509Data";

        /// <summary>
        /// The constant XML_DIG_SIG_X509_ISSUER_SERIAL for the X509 Issuer Serial tag name.
        /// </summary>
        private const string XML_DIG_SIG_X509_ISSUER_SERIAL = "X509IssuerSerial";

        /// <summary>
        /// The constant XML_DIG_SIG_X509_ISSUER_NAME for the X509 Issuer Name tag name.
        /// </summary>
        private const string XML_DIG_SIG_X509_ISSUER_NAME = "X509IssuerName";

        /// <summary>
        /// The constant XML_DIG_SIG_X509_SERIAL_NUMBER for the X509SerialNumber tag name.
        /// </summary>
        private const string XML_DIG_SIG_X509_SERIAL_NUMBER = "X509SerialNumber";

        /// <summary>
        /// The constant XML_DIG_SIG_X509_CERTIFICATE for the X509Certificate tag name.
        /// </summary>
        private const string XML_DIG_SIG_X509_CERTIFICATE = "X509Certificate";
        
        /// <summary>
        /// The constant SOAP_1_2_NS for the SOAP 1.2 namespace.
        /// </summary> 
        private const string SOAP_1_2_NS = "http://www.w3.org/2003/05/soap-envelope";
        
        /// <summary>
        /// The constant SOAP_NS_PREFIX for the SOAP namespace prefix.
        /// </summary> 
        private const string SOAP_NS_PREFIX = "soap";
        
        /// <summary>
        /// The constant SOAP_BODY_NAME for the SOAP body name.
        /// </summary> 
        private const string SOAP_BODY_NAME = "Body";
        
        /// <summary>
        /// The constant SOAP_ENVELOPE_NAME for the SOAP envelope name.
        /// </summary> 
        private const string SOAP_ENVELOPE_NAME = "Envelope";
        
        /// <summary>
        /// The constant SOAP_HEADER_NAME for the SOAP header name.
        /// </summary> 
        private const string SOAP_HEADER_NAME = "Header";

        /// <summary>
        /// The constant SBDM_NS for the standard business document metadata namespace.
        /// </summary> 
        private const string SBDM_NS = "http://sbr.gov.au/comn/sbdm.02.data";
        
        /// <summary>
        /// The constant SBDM_NS_PREFIX for the standard business document metadata namespace prefix.
        /// </summary> 
        private const string SBDM_NS_PREFIX = "sbdm";
        
        /// <summary>
        /// The constant SBDM_MESSAGE_NAME for the standard business document message name.
        /// </summary> 
        private const string SBDM_MESSAGE_NAME = "StandardBusinessDocumentMessage";
        
        /// <summary>
        /// The constant SOAP_BODY_XPATH for the SOAP body xpath (xml path.)
        /// </summary> 
        private const string SOAP_BODY_XPATH = "//" + SOAP_NS_PREFIX + ":" + SOAP_BODY_NAME;
        
        /// <summary>
        /// The constant SOAP_HEADER_XPATH for the SOAP hearder xpath (xml path)
        /// </summary> 
        private const string SOAP_HEADER_XPATH = "//" + SOAP_NS_PREFIX + ":" + SOAP_HEADER_NAME;
        
        /// <summary>
        /// The constant SECURITY_HEADER_XPATH for the security header xpath (xml path)
        /// </summary> 
        private const string SECURITY_HEADER_XPATH = "//" + WSSE_NS_PREFIX + ":" + WSSE_SECURITY_NAME;
        
        /// <summary>
        /// The constant SBDM_XPATH for the standard business document message xpath (xml path)
        /// </summary> 
        private const string SBDM_XPATH = "//" + SBDM_NS_PREFIX + ":" + SBDM_MESSAGE_NAME;

        /// <summary>
        /// Initializes a new instance of the <see cref="SbrSigningMessageInspector"></see> class.
        /// </summary> 
        public SbrSigningMessageInspector()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SbrSigningMessageInspector"/> class.
        /// </summary>
        /// <param name="assertion">
        /// The XmlDocument of the assertion
        /// </param>
        /// <param name="proofToken">
        /// The base 64 encoded proof token
        /// </param>
        /// <param name="clientCertificate">
        /// The client certificate
        /// </param>
        /// <param name="isMtom">
        /// Is the message mtom?
        /// </param>
        public SbrSigningMessageInspector(XmlElement assertion, string proofToken, X509Certificate2 clientCertificate, bool isMtom)
        {
            if (assertion == null)
            {
                throw new ArgumentNullException("assertion");
            }
            if (proofToken == null)
            {
                throw new ArgumentNullException("proofToken");
            }
            if (clientCertificate == null)
            {
                throw new ArgumentNullException("clientCertificate");
            }
            // The assertion is stored as given and cloned on every send, so one instance can sign
            // many requests without the stored element gaining an Id.
            _assertion = assertion;
            _proofToken = proofToken;
            _clientCertificate = clientCertificate;
            _isMtom = isMtom;
        }

        /// <summary>
        /// Custom Namespace Manager for XPath searches
        /// </summary> 
        public static readonly XmlNamespaceManager NamespaceManager = initialiseNamespaceManager();
        
        /// <summary>
        /// Client certificate for the message inspector for signing and encrypting messages
        /// </summary>
        private X509Certificate2 _clientCertificate;
        
        /// <summary>
        /// SAML2 assertion for the message.
        /// </summary> 
        private XmlElement _assertion;
        
        /// <summary>
        /// Base 64 encoded proof token to use for signing SAML 2 signatures and referring to encryption keys.
        /// </summary>
        private string _proofToken;

        /// <summary>
        /// Is the message inspector inspecting an mtom message
        /// </summary>
        private bool _isMtom;

        /// <summary>
        /// Key info clause that writes a security token reference to the binary security token.
        /// </summary>
        private class SecurityTokenReference : KeyInfoClause
        {
            /// <summary>
            /// Gets or sets the BinarySecurityToken element.
            /// </summary>
            public XmlElement BinarySecurityToken
            {
                get;
                set;
            }

            /// <summary>
            /// Converts the STR to XML representation.
            /// </summary>
            /// <returns>The XML Element</returns>
            public override XmlElement GetXml()
            {
                // Only the token's Id value is read here, and the new elements are created in the
                // token's own document.
                var result = BinarySecurityToken.OwnerDocument.CreateElement(WSSE_NS_PREFIX, WSSE_SECURITY_TOKEN_REFERENCE_NAME, WSSE_10_NS);

                var reference = BinarySecurityToken.OwnerDocument.CreateElement(WSSE_NS_PREFIX, WSSE_REFERENCE_NAME, WSSE_10_NS);
                // GetAttribute matches by qualified name. The token's Id is created with no prefix
                // in the wsu namespace, so "Id" matches it; a prefixed "wsu:Id" would not match.
                var tempId = BinarySecurityToken.GetAttribute("Id");
                reference.SetAttribute(WSSE_URI_ATTRIBUTE, "#" + tempId);
                reference.SetAttribute(WSSE_VALUE_TYPE_ATTRIBUTE, WSSE_X509_V3_VALUE_TYPE);
                result.AppendChild(reference);

                return result;
            }

            /// <summary>
            /// Loading from XML is not supported.
            /// </summary>
            /// <param name="element">The XML element.</param>
            /// <exception cref="System.NotSupportedException"></exception>
            public override void LoadXml(XmlElement element)
            {
                // This clause is only ever written into a signature, never loaded from one.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// After receive the reply.
        /// </summary>
        /// <param name="reply">The reply <see cref="Message"/>.</param>
        /// <param name="correlationState">State of the correlation.</param>
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            Logger.Enter(Logger.TraceInfo);
            Logger.Write("SbrSigningMessageInspector", Logger.TraceVerbose);

            // The state must be the Guid that BeforeSendRequest returns, or this cast throws.
            var guid = (Guid)correlationState;

            // Fault replies pass through untouched. A successful reply is read once to edit it, so
            // it must be replaced by a rebuilt message.
            if (!reply.IsFault)
            {
                var doc = MessageToXmlDocument(reply);
                var nav = doc.CreateNavigator();
            
                // A successful reply must contain an SBDM element.
                var sbdmNode = nav.SelectSingleNode(SBDM_XPATH, NamespaceManager).UnderlyingObject as XmlElement;
                if (sbdmNode.HasAttribute(WSU_ID_ATTRIBUTE_NAME, WSU_NS))
                {
                    sbdmNode.RemoveAttribute(WSU_ID_ATTRIBUTE_NAME, WSU_NS);
                }

                // The whole envelope, headers included, is read back from the edited document.
                // Properties are then copied from the consumed reply.
                var message = Message.CreateMessage(new XmlNodeReader(doc), int.MaxValue, reply.Version);
                message.Properties.CopyProperties(reply.Properties);

                reply = message;

                Logger.Exit(Logger.TraceInfo);
            }
        }

        /// <summary>
        /// Before sending a message make sure the message contains a signature block.
        /// </summary>
        /// <param name="request">The message to send.</param>
        /// <param name="channel">The channel.</param>
        /// <returns>A new correlation id.</returns>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            Logger.Enter(Logger.TraceInfo);
            Logger.Write("SbrSigningMessageInspector", Logger.TraceVerbose);

            XmlDocument xmlRequest = null;

            try
            {
                // This reads, and so consumes, the request. All later work is on the document, and
                // the request is closed and replaced at the end.
                xmlRequest = MessageToXmlDocument(request);
                
                var xmlNavigator = xmlRequest.CreateNavigator();

                // The proof token is decoded before any editing. A malformed value fails here, and
                // the bytes become the HMAC key for the second signature.
                var secret = Convert.FromBase64String(_proofToken);

                // create or find the soap header.
                var securityHeaderNavigator = xmlNavigator.SelectSingleNode(SECURITY_HEADER_XPATH, NamespaceManager);
                XmlElement securityHeader;
                // The header lookups match only SOAP 1.2 and WS-Security 1.0 namespaces. If there
                // is no Security header, one is created, and a soap:Header too if that is missing.
                if (securityHeaderNavigator == null)
                {
                    var soapHeaderNavigator = xmlNavigator.SelectSingleNode(SOAP_HEADER_XPATH, NamespaceManager);
                    XmlElement soapHeader;
                    if (soapHeaderNavigator == null)
                    {
                        var soapEnvelope = xmlNavigator.SelectSingleNode(SOAP_NS_PREFIX + ":" + SOAP_ENVELOPE_NAME, NamespaceManager).UnderlyingObject as XmlElement;
                        soapHeader = xmlRequest.CreateElement(SOAP_NS_PREFIX, SOAP_HEADER_NAME, SOAP_1_2_NS);
                        soapEnvelope.PrependChild(soapHeader);
                    }
                    else
                    {
                        soapHeader = soapHeaderNavigator.UnderlyingObject as XmlElement;
                    }

                    // add the WSSE security header
                    securityHeader = xmlRequest.CreateElement(WSSE_NS_PREFIX, WSSE_SECURITY_NAME, WSSE_10_NS);
                    soapHeader.AppendChild(securityHeader);
                }
                else
                {
                    // An existing Security header is reused, and the new token and signatures go
                    // after its current children.
                    securityHeader = securityHeaderNavigator.UnderlyingObject as XmlElement;
                }

                var soapBody = xmlNavigator.SelectSingleNode(SOAP_BODY_XPATH, NamespaceManager).UnderlyingObject as XmlElement; 

                // Each id is a prefix plus a fresh GUID ("Body-" followed by 36 characters), so
                // ids never repeat across requests.
                var soapBodyId = "Body-" + Guid.NewGuid();
                // The Id is placed in the wsu namespace, which base SignedXml cannot resolve;
                // WsseSignedXml.GetIdElement finds it.
                soapBody.SetAttribute(ID_ATTRIBUTE_NAME, WSU_NS, soapBodyId);
                
                var assertionId = "Assertion-" + Guid.NewGuid();
                // Cloned so the stored assertion never carries a per-request Id.
                var assertion = _assertion.Clone() as XmlElement;
                assertion.SetAttribute(ID_ATTRIBUTE_NAME, WSU_NS, assertionId);

                // create the binary security token and populate it with the certificate
                var binarySecurityToken = xmlRequest.CreateElement(WSSE_NS_PREFIX, WSSE_BINARY_SECURITY_TOKEN_NAME, WSSE_10_NS);
                // The Id is created without a prefix, which SecurityTokenReference.GetXml relies
                // on when it reads the attribute back.
                var bstId = "BinarySecurityToken-" + Guid.NewGuid();
                var bstIdAttribute = xmlRequest.CreateAttribute(ID_ATTRIBUTE_NAME, WSU_NS);
                bstIdAttribute.Value = bstId;
                binarySecurityToken.SetAttributeNode(bstIdAttribute);
                binarySecurityToken.SetAttribute(WSSE_ENCODING_TYPE_ATTRIBUTE, WSSE_BASE_64_BINARY_ENCODING_TYPE);
                binarySecurityToken.SetAttribute(WSSE_VALUE_TYPE_ATTRIBUTE, WSSE_X509_V3_VALUE_TYPE);
                // DER bytes of the certificate, base64 encoded to match the EncodingType and
                // ValueType set above.
                binarySecurityToken.InnerText = Convert.ToBase64String(_clientCertificate.GetRawCertData());

                
                // get a reference to the sbr sbdm block
                var sbdmId = "sbdm-" + Guid.NewGuid();
                // The request must contain an SBDM element. If it does not, the failure is wrapped
                // below.
                var sbdmNode = xmlNavigator.SelectSingleNode(SBDM_XPATH, NamespaceManager).UnderlyingObject as XmlElement;
                sbdmNode.SetAttribute(ID_ATTRIBUTE_NAME, WSU_NS, sbdmId);
                
                // add the saml 2 token and binary security token to the messages wsse security header
                // assertion must go first.
                securityHeader.AppendChild(xmlRequest.ImportNode(assertion, true));
                // Resulting Security order is assertion, token, certificate signature, then HMAC
                // signature.
                securityHeader.AppendChild(binarySecurityToken);

                // normalize the document
                xmlRequest.Normalize();
                // The reload returns a new document, so every element held from before (header,
                // body, SBDM, token) no longer belongs to xmlRequest. A new XmlDocument drops
                // whitespace-only text on load.
                xmlRequest = NormalizeXmlDocument(xmlRequest);

                // sign the sbdm block and binary security token with the certificate
                var signedXml = new WsseSignedXml(xmlRequest);
                // This Id is kept because the second signature references it.
                var signatureId = "Signature-" + Guid.NewGuid();
                signedXml.Signature.Id = signatureId;
                // The certificate must carry an accessible RSA private key for RSA-SHA1.
                signedXml.SigningKey = _clientCertificate.PrivateKey;

                var refDoc = new Reference();
                refDoc.Uri = "#" + sbdmId;
                refDoc.DigestMethod = SignedXml.XmlDsigSHA1Url;

                // This one exclusive canonicalization transform instance is added to every
                // reference of both signatures.
                var excC14NTransform = new XmlDsigExcC14NTransform();
                refDoc.AddTransform(excC14NTransform);
                signedXml.AddReference(refDoc);

                // Add binary security token
                refDoc = new Reference();
                refDoc.Uri = "#" + bstId;
                refDoc.DigestMethod = SignedXml.XmlDsigSHA1Url;
                refDoc.AddTransform(excC14NTransform);
                signedXml.AddReference(refDoc);

                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

                // Add securityTokenReference to KeyInfo
                signedXml.KeyInfo = new KeyInfo();
                var securityTokenReference = new SecurityTokenReference();
                securityTokenReference.BinarySecurityToken = binarySecurityToken;
                signedXml.KeyInfo.AddClause(securityTokenReference);
 
                // Digests are taken from the reloaded document, which is the tree that is sent.
                signedXml.ComputeSignature();

                var signatureXml = signedXml.GetXml();
                // This is looked up again because the earlier header element belongs to the
                // document before the reload.
                securityHeader = xmlRequest.SelectSingleNode(SECURITY_HEADER_XPATH, NamespaceManager) as XmlElement;
                securityHeader.AppendChild(signatureXml);

                // normalize again perform second signature
                xmlRequest.Normalize();
                xmlRequest = NormalizeXmlDocument(xmlRequest);
                signedXml = new WsseSignedXml(xmlRequest);
                // Nothing references this Id.
                signedXml.Signature.Id = "Signature-" + Guid.NewGuid();
                
                var soapBodyReference = new Reference();
                soapBodyReference.Uri = "#" + soapBodyId;
                soapBodyReference.DigestMethod = SignedXml.XmlDsigSHA1Url;
                soapBodyReference.AddTransform(excC14NTransform);
                signedXml.AddReference(soapBodyReference);

                var assertionReference = new Reference();
                assertionReference.Uri = "#" + assertionId;
                assertionReference.DigestMethod = SignedXml.XmlDsigSHA1Url;
                assertionReference.AddTransform(excC14NTransform);
                signedXml.AddReference(assertionReference);

                // Signature.Id is a plain Id attribute, so base SignedXml resolves this reference
                // without the wsu fallback.
                var sbrSignatureReference = new Reference();
                sbrSignatureReference.Uri = "#" + signatureId;
                sbrSignatureReference.DigestMethod = SignedXml.XmlDsigSHA1Url;
                sbrSignatureReference.AddTransform(excC14NTransform);
                signedXml.AddReference(sbrSignatureReference);

                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                // This signature gets no KeyInfo; its key is only the proof-token bytes.
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigHMACSHA1Url;

                var hmac = new System.Security.Cryptography.HMACSHA1(secret);

                signedXml.ComputeSignature(hmac);

                var xmlSignedSAML2 = signedXml.GetXml();
                // This is looked up again because the previous header element predates the second
                // reload.
                securityHeader = xmlRequest.SelectSingleNode(SECURITY_HEADER_XPATH, NamespaceManager) as XmlElement;

                securityHeader.AppendChild(xmlSignedSAML2);

                Message requestMessage;
                // The MTOM path re-encodes through binary XML so BinaryObject content is carried
                // as base64 bytes. The other path reads the document directly.
                if (_isMtom)
                {
                    Logger.Write("MTOM", Logger.TraceVerbose);
                    requestMessage = XmlDocumentToMessage(xmlRequest, request.Version);
                }
                else
                {
                    Logger.Write("Not MTOM", Logger.TraceVerbose);
                    requestMessage = Message.CreateMessage(new XmlNodeReader(xmlRequest), int.MaxValue, request.Version);
                }

                // copy the original message properties
                requestMessage.Properties.CopyProperties(request.Properties);

                // dispose of the original message
                request.Close();
                request = requestMessage;

                // A fresh Guid is handed to AfterReceiveReply as its correlation state.
                var correlationState = Guid.NewGuid();
                Logger.Exit(Logger.TraceInfo);
                return correlationState;
            }
            catch (Exception ex)
            {
                // The document is null only if reading the request failed. Otherwise the log holds
                // whatever state signing reached.
                if (xmlRequest != null)
                {
                    Logger.Write("Request message: " + xmlRequest.OuterXml, Logger.TraceVerbose);
                }
                // Every failure, including a missing body or SBDM element, surfaces as
                // SBRException with the cause as inner exception.
                throw new Services.Requester.SBRException("An Exception occurred signing the request message.", ex);
            }
        }

        /// <summary>
        /// Copies a message body into an XML document.
        /// </summary>
        /// <param name="messageToOutput">The message to read the message from.</param>
        /// <param name="bufferMessage">Boolean to indicate if the message should be buffered (it can only be read once).</param>
        /// <returns>The XML document.</returns>
        public static XmlDocument MessageToXmlDocument(ref Message messageToOutput, bool bufferMessage)
        {
            var result = new XmlDocument();

            // A message can be read only once. When buffering, the caller gets a fresh copy from
            // the buffer and the other copy is consumed here. Without buffering, the caller's
            // message is consumed.
            if (bufferMessage)
            {
                using (var buffer = messageToOutput.CreateBufferedCopy(int.MaxValue))
                {
                    using (var message = buffer.CreateMessage())
                    {
                        messageToOutput = buffer.CreateMessage();
                        result.Load(MessageToStream(message));
                    }
                }
            }
            else
            {
                result.Load(MessageToStream(messageToOutput));
            }

            return result;
        }

        /// <summary>
        /// Normalizes the document by saving it and loading it into a new document.
        /// </summary>
        /// <param name="doc">The document to normalize.</param>
        /// <returns>The reloaded XML document.</returns>
        public static XmlDocument NormalizeXmlDocument(XmlDocument doc)
        {
            // A new document is returned. Nodes taken from the input do not belong to it.
            var result = new XmlDocument();

            using (var stream = new MemoryStream())
            {
                doc.Save(stream);
                stream.Position = 0;
                result.Load(stream);
            }

            return result;
        }

        /// <summary>
        /// Copies a message body into an XML document.
        /// </summary>
        /// <param name="messageToOutput">The message to read the message from.</param>
        /// <returns>The XML document.</returns>
        public static XmlDocument MessageToXmlDocument(Message messageToOutput)
        {
            return MessageToXmlDocument(ref messageToOutput, false);
        }

        /// <summary>
        /// Copies a message body into a .net <see cref="Stream"/>.
        /// </summary>
        /// <param name="messageToOutput">The message to read the message from.</param>
        /// <param name="bufferMessage">Boolean to indicate if the message should be buffered (It can only be read once).</param>
        /// <returns>The stream holding the message.</returns>
        public static Stream MessageToStream(ref Message messageToOutput, bool bufferMessage)
        {
            // Same buffering rule as MessageToXmlDocument. The returned MemoryStream does not
            // depend on the disposed buffer.
            if (bufferMessage)
            {
                Stream result;

                using (var messageBuffer = messageToOutput.CreateBufferedCopy(int.MaxValue))
                {
                    using (var message = messageBuffer.CreateMessage())
                    {
                        messageToOutput = messageBuffer.CreateMessage();
                        result = MessageToStream(message);
                    }
                }

                return result;
            }

            return MessageToStream(messageToOutput);
        }

        /// <summary>
        /// Copies a message body into a .net <see cref="Stream"/>.
        /// </summary>
        /// <param name="messageToOutput">The message to read the message from.</param>
        /// <returns>The stream holding the message.</returns>
        public static Stream MessageToStream(Message messageToOutput)
        {
            if (messageToOutput == null)
            {
                throw new ArgumentNullException("messageToOutput");
            }

            var stream = new MemoryStream();

            var settings = new XmlWriterSettings();
            // With the default NewLineHandling.Replace, line breaks in text are written as "\n",
            // so "\r\n" never reaches the loaded document.
            settings.NewLineChars = "\n";

            // CloseOutput defaults to false, so disposing the writers leaves the stream open. The
            // caller owns it.
            using (var xmlWriter = XmlWriter.Create(stream, settings))
            {
                using (var dictionaryWriter = XmlDictionaryWriter.CreateDictionaryWriter(xmlWriter))
                {
                    messageToOutput.WriteMessage(dictionaryWriter);
                    // Flushed before rewinding, or buffered output would be missing from the
                    // stream.
                    xmlWriter.Flush();

                    stream.Position = 0;

                    return stream;
                }
            }
        }

        /// <summary>
        /// Initializes the namespace manager.
        /// </summary>
        /// <returns>The namespace manager.</returns>
        private static XmlNamespaceManager initialiseNamespaceManager()
        {
            // XPath matches by namespace URI, so these prefixes need not equal the ones in the
            // message. wsse is bound to 1.0 only.
            var namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace(SOAP_NS_PREFIX, SOAP_1_2_NS);
            namespaceManager.AddNamespace(SBDM_NS_PREFIX, SBDM_NS);
            namespaceManager.AddNamespace(SAML2_NS_PREFIX, SAML2_NS);
            namespaceManager.AddNamespace(WSU_NS_PREFIX, WSU_NS);
            namespaceManager.AddNamespace(WSSE_NS_PREFIX, WSSE_10_NS);
            namespaceManager.AddNamespace(XML_DIG_SIG_NS_PREFIX, XML_DIG_SIG_NS);
            return namespaceManager;
        }

        /// <summary>
        /// Finds the SBDM xml element id.
        /// </summary>
        /// <param name="xmlDoc">The XML document.</param>
        /// <returns>The sbdm id.</returns>
        private static string FindSbdmID(XmlDocument xmlDoc)
        {
            var doc = xmlDoc.CreateNavigator();
            var returnValue = doc.Select(SBDM_XPATH, NamespaceManager);

            // Only the first SBDM element in document order is read. If there is none, this
            // throws.
            if (returnValue.MoveNext())
            {
                return returnValue.Current.GetAttribute(ID_ATTRIBUTE_NAME, WSU_NS);
            }
            else
            {
                throw new ArgumentException("No SBDM Id found.");
            }
        }

        /// <summary>
        /// Converts an XML document into a .net <see cref="Message"/> class.
        /// </summary>
        /// <param name="xmlRequestMessage">The XML Document.</param>
        /// <param name="messageVersion">The message version.</param>
        /// <returns>.Net message.</returns>
        private static Message XmlDocumentToMessage(XmlDocument xmlRequestMessage, MessageVersion messageVersion)
        {
            // The document is copied node by node through a binary writer so BinaryObject elements
            // stream as base64. The result is buffered before the memory stream and reader are
            // disposed, because the message would otherwise read from closed objects.
            Message result;
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(memoryStream))
                {
                    // Reading starts at the root element, so nothing before it, such as the
                    // declaration, is copied.
                    using (var nodeReader = new XmlNodeReader(xmlRequestMessage.DocumentElement))
                    {
                        using (var reader = XmlDictionaryReader.CreateDictionaryReader(nodeReader))
                        {
                            // The first Read lands on the root. Every writeNode call advances the
                            // reader, so the loop ends at EOF.
                            reader.Read();
                            while (!reader.EOF)
                            {
                                writeNode(reader, writer);
                            }
                            writer.Flush();
                        }
                    }

                    memoryStream.Position = 0;

                    // Maximum quotas keep large attachments from hitting reader limits.
                    using (var reader = XmlDictionaryReader.CreateBinaryReader(memoryStream, XmlDictionaryReaderQuotas.Max))
                    {
                        result = Message.CreateMessage(reader, int.MaxValue, messageVersion);

                        // read buffered copy to convert message back to xmldocument
                        using (var buffer = result.CreateBufferedCopy(int.MaxValue))
                        {
                            result = buffer.CreateMessage();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the node to the binary reader.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        /// <param name="writer">The XML writer.</param>
        private static void writeNode(XmlReader reader, XmlDictionaryWriter writer)
        {
            // Reads that consume a whole node already leave the reader on the next one. Another
            // Read would skip a node.
            bool doNotReadNextNode = false;
            // Elements whose name contains "BinaryObject" are copied as base64 content in chunks.
            if (reader.Name.Contains("BinaryObject"))
            {
                writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                writer.WriteAttributes(reader, false);
                int bytesRead = 0;
                // Each pass decodes at most 78000 bytes, so memory per chunk stays bounded
                // whatever the attachment size.
                byte[] buffer = new byte[78000];
                // Returns 0 once the content is exhausted, leaving the reader past the end
                // element.
                while ((bytesRead = reader.ReadElementContentAsBase64(buffer, 0, buffer.Length)) > 0)
                {
                    writer.WriteBase64(buffer, 0, bytesRead);
                }
                writer.WriteEndElement();
                doNotReadNextNode = true;
            }
            else
            {
                // Node types not listed, such as whitespace and processing instructions, fall
                // through without being written.
                switch (reader.NodeType)
                {
                    case XmlNodeType.CDATA:
                        writer.WriteCData(reader.Value);
                        break;
                    case XmlNodeType.Comment:
                        writer.WriteComment(reader.Value);
                        break;
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        break;
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        writer.WriteAttributes(reader, false);

                        // An empty element produces no EndElement node, so it is closed here.
                        if (reader.IsEmptyElement)
                            writer.WriteEndElement();
                        break;
                    case XmlNodeType.Text:
                        // WriteNode copies the text and moves the reader on by itself.
                        writer.WriteNode(reader, false);
                        doNotReadNextNode = true;
                        break;
                    // Attributes are copied with their element by WriteAttributes.
                    case XmlNodeType.Attribute:
                        break;
                }
            }
            if (!doNotReadNextNode)
            {
                reader.Read();
            }
        }
    }
}
