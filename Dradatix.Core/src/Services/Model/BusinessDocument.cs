/*
 * Wraps one business document of a standard business document message as a header entry
 * (BusinessDocumentType) paired with a body entry (BusinessDocumentInstanceType). Its properties
 * read and write straight through to those two objects and raise a change notification only when
 * the value differs. An object is built in one of two ways: hydrated from an existing header/body
 * pair, as the response parser does, or created from an XBRL instance element. The second way
 * starts from empty header and body objects, then sets a UTC creation time and a business
 * identifier and reads the validation URI from the instance's schemaRef.
 */
namespace Dradatix.Core.Services.Model
{
    #region using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Xml;
    using System.Xml.XPath;
    using Util;

    #endregion

    /// <summary>
    ///   Type used to encapsulatea a original message.
    /// </summary>
    public class BusinessDocument : ModelBase
    {
        #region  Properties

        /// <summary>
        /// Created empty by the hydrating constructor, which every other constructor chains to, so
        /// it is never null after construction; the AddAttachment overloads and the response parser
        /// fill it.
        /// </summary>
        public Collection<Attachment> Attachments { get; private set; }

        public BusinessDocumentInstanceType BusinessDocumentInstance { get; private set; }

        public BusinessDocumentType BusinessDocumentSBDH { get; private set; }
        
        /// <summary>
        ///   Gets or sets BusinessGeneratedIdentifier.
        /// </summary>
        public string BusinessGeneratedIdentifier
        {
            get { return BusinessDocumentSBDH.BusinessDocumentBusinessGeneratedIdentifierText; }
            set
            {
                // Returning early on an equal value keeps OnPropertyChanged from firing when
                // nothing changed; each setter in this class follows the same pattern.
                if (value == BusinessDocumentSBDH.BusinessDocumentBusinessGeneratedIdentifierText)
                {
                    return;
                }

                BusinessDocumentSBDH.BusinessDocumentBusinessGeneratedIdentifierText = value;

                OnPropertyChanged("BusinessGeneratedIdentifier");
            }
        }

        /// <summary>
        ///   Gets or sets CreationDateTime.
        /// </summary>
        public DateTime CreationDateTime
        {
            get { return BusinessDocumentSBDH.BusinessDocumentCreationDatetime; }

            set
            {
                // The stored value always goes through ToUniversalTime, so with a local offset of
                // +10:00 a value of 20:00 local (or of unspecified kind) is stored as 10:00 UTC.
                if (value == BusinessDocumentSBDH.BusinessDocumentCreationDatetime)
                {
                    return;
                }

                // Ensure UTC time always.
                BusinessDocumentSBDH.BusinessDocumentCreationDatetime = value.ToUniversalTime();
                
                OnPropertyChanged("CreationDateTime");
            }
        }

        /// <summary>
        ///   Gets or sets DisplayName.
        /// </summary>
        public override string DisplayName
        {
            //  QUESTION if BusinessDocumentSBDH is null this blows up.  Previous constructor-based code InstanceDocument and ValidationURI can't
            //  be null since they are constructor parameters.  This code is here to allow partial hydration during getting status where 
            //  only limited information is provided by the service call.
            get
            {
                string result;

                // A document hydrated with only partial information can lack a header; the name is
                // then empty and the identifier getters, which dereference the header, are not
                // reached.
                if (BusinessDocumentSBDH != null)
                {
                    // Prefers the business identifier and falls back to the government one when it
                    // is null or empty: sequence number "1", an empty business identifier and
                    // government identifier "G7" give "1 G7".
                    var identifier = String.IsNullOrEmpty(BusinessGeneratedIdentifier) ? GovernmentGeneratedIdentifier : BusinessGeneratedIdentifier;
                    result = SequenceNumber + " " + identifier;
                }
                else
                {
                    result = String.Empty;
                }

                return result;
            }
        }

        /// <summary>
        ///   Gets or sets GovernmentGeneratedIdentifier.
        /// </summary>
        public string GovernmentGeneratedIdentifier
        {
            get { return BusinessDocumentSBDH.BusinessDocumentGovernmentGeneratedIdentifierText; }
            set
            {
                if (value == BusinessDocumentSBDH.BusinessDocumentGovernmentGeneratedIdentifierText)
                {
                    return;
                }
                
                BusinessDocumentSBDH.BusinessDocumentGovernmentGeneratedIdentifierText = value;

                OnPropertyChanged("GovernmentGeneratedIdentifier");
            }
        }

        /// <summary>
        ///   Gets or sets InstanceDocument.
        /// </summary>
        public XmlElement InstanceDocument
        {
            get { return BusinessDocumentInstance.BusinessDocumentInstanceText; }
            
            private set
            {
                if (value == BusinessDocumentInstance.BusinessDocumentInstanceText)
                {
                    return;
                }
                BusinessDocumentInstance.BusinessDocumentInstanceText = value;
                // Each change of instance re-reads the validation URI from its schemaRef, so
                // ValidationUri follows the instance; a failed read only logs a warning and keeps
                // the old URI.
                setValidationUriFromInstance(value);

                OnPropertyChanged("InstanceDocument");
            }
        }

        /// <summary>
        ///   Gets or sets SequenceNumber.
        /// </summary>
        public string SequenceNumber
        {
            get { return BusinessDocumentSBDH.BusinessDocumentSequenceNumber; }

            // Setting is limited to this assembly. The number goes to both the header entry and
            // the body instance because the two are paired by that number when a response is read,
            // and DisplayName is notified because it is built from it.
            internal set
            {
                if (value == BusinessDocumentSBDH.BusinessDocumentSequenceNumber)
                {
                    return;
                }

                // Set the attribute in the ServiceData - used for client managment of the Service Data
                BusinessDocumentSBDH.BusinessDocumentSequenceNumber = value;

                //  Set the value on the InstanceDocument in the SBDB.
                BusinessDocumentInstance.BusinessDocumentSequenceNumber = value;

                // This will pick up all binding paths referencing DisplayName or the SequenceNumber.
                OnPropertyChanged("DisplayName");

                OnPropertyChanged("SequenceNumber");
            }
        }

        /// <summary>
        ///   Gets or sets ValidationURI.
        /// </summary>
        public string ValidationUri
        {
            get { return BusinessDocumentSBDH.BusinessDocumentValidationUniformResourceIdentifierText; }
            set
            {
                if (value == BusinessDocumentSBDH.BusinessDocumentValidationUniformResourceIdentifierText)
                {
                    return;
                }

                BusinessDocumentSBDH.BusinessDocumentValidationUniformResourceIdentifierText = value;

                OnPropertyChanged("ValidationUri");
            }
        }

        #endregion

        /// <summary>
        /// Constructor used when hydrating from BusinessDocumentType in SBDH.
        /// </summary>
        /// <param name="businessDocument"></param>
        /// <param name="businessDocumentInstance"></param>
        public BusinessDocument(BusinessDocumentType businessDocument, BusinessDocumentInstanceType businessDocumentInstance)
        {
            if (businessDocument == null)
                throw new ArgumentNullException("businessDocument");

            if (businessDocumentInstance == null)
                throw new ArgumentNullException("businessDocumentInstance");

            BusinessDocumentSBDH = businessDocument;
            BusinessDocumentInstance = businessDocumentInstance;
            Attachments = new Collection<Attachment>();
        }

        #region Constructors

        /// <summary>
        /// DateTime.Now is local time; the CreationDateTime setter converts it to UTC.
        /// </summary>
        public BusinessDocument(XmlElement instanceDocument) : 
            this(instanceDocument, DateTime.Now)
        {
        }        
 
        /// <summary>
        /// Each call produces a fresh GUID string as the business generated identifier, so two
        /// documents built this way get different identifiers.
        /// </summary>
        public BusinessDocument(XmlElement instanceDocument, DateTime creationDateTime) : 
            this(instanceDocument, creationDateTime, Guid.NewGuid().ToString())
        {
        }

        public BusinessDocument(XmlElement instanceDocument, DateTime creationDateTime,
                                string businessGeneratedIdentifier) :
            this(new BusinessDocumentType(), new BusinessDocumentInstanceType())
        {
            if (instanceDocument == null) throw new ArgumentNullException("instanceDocument");

            CreationDateTime = creationDateTime;
            setValidationUriFromInstance(instanceDocument);
            BusinessGeneratedIdentifier = businessGeneratedIdentifier;
            // Assigned last: the setter stores the element in the empty body instance and raises
            // the InstanceDocument notification.
            InstanceDocument = instanceDocument;
        }
        
        public BusinessDocument(XmlElement instanceDocument, DateTime creationDateTime,
                                string businessGeneratedIdentifier, string governmentGeneratedIdentifier) : 
            this(instanceDocument, creationDateTime, businessGeneratedIdentifier)
        {
            // Set after the chained constructor has run; DisplayName still prefers the business
            // identifier unless that one is empty.
            GovernmentGeneratedIdentifier = governmentGeneratedIdentifier;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// False when the body entry carries no instance element, as can happen for a document
        /// hydrated from a response.
        /// </summary>
        public bool HasBusinessDocumentInstance()
        {
            return BusinessDocumentInstance.BusinessDocumentInstanceText != null;
        }

        /// <summary>
        /// The Attachment constructor throws ArgumentNullException for null contents before
        /// anything is added; the new attachment is returned so the caller can adjust it.
        /// </summary>
        public Attachment AddAttachment(Byte[] fileContents)
        {
            var attachment = new Attachment(fileContents);
            Attachments.Add(attachment);
            return attachment;
        }

        public Attachment AddAttachment(Byte[] fileContents, string fileName, string description)
        {
            var attachment = new Attachment(fileContents, fileName, description);
            Attachments.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Unlike the overloads that build a new attachment, this one rejects null and anything
        /// Contains already finds in the collection.
        /// </summary>
        public void AddAttachment(Attachment attachment)
        {
            if (attachment == null)
                throw new ArgumentNullException("attachment");

            if (Attachments.Contains(attachment))
                throw new ArgumentException("Attachment already exists on the business document.");

            Attachments.Add(attachment);
        }

        /// <summary>
        /// Used by the response parser to attach a hydrated header/body pair to this document.
        /// </summary>
        internal Attachment AddAttachment(AttachmentType attachment, AttachmentInstanceType attachmentInstance)
        {
            var instance = new Attachment(attachment, attachmentInstance);
            Attachments.Add(instance);
            return instance;
        }

        /// <summary>
        /// Collection.Remove returns false for an attachment not in the list; that result is
        /// dropped, so removing an absent attachment does nothing.
        /// </summary>
        public void RemoveAttachment(Attachment attachment)
        {
            Attachments.Remove(attachment);
        }
        #endregion

        #region Private Methods

        private void setValidationUriFromInstance(XmlNode instanceDocument)
        {
            try
            {
                // Prefixes are bound here to the XBRL instance, XBRL linkbase and XLink
                // namespaces, so the XPath matches by namespace whatever prefixes the document
                // itself uses.
                var manager = new XmlNamespaceManager(new NameTable());
                manager.AddNamespace("link", "http://www.xbrl.org/2003/linkbase");
                manager.AddNamespace("xbrli", "http://www.xbrl.org/2003/instance");

                XPathNavigator nav = instanceDocument.CreateNavigator();
                var schemaRef = nav.SelectSingleNode("//xbrli:xbrl/link:schemaRef", manager);
                schemaRef.MoveToAttribute("href", "http://www.w3.org/1999/xlink");

                ValidationUri = schemaRef.Value;
            }
            catch (Exception ex)
            {
                // Any failure, including no schemaRef (SelectSingleNode returns null and the next
                // call throws), is only logged as a warning; ValidationUri keeps its previous
                // value and construction continues.
                Logger.Write("Error extracting Validation URI from Instance Document - "
                        + ex.Message, Logger.TraceWarning);
            }
        }

        #endregion
    }
}
