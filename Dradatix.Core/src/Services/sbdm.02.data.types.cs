// The message parts that sbdm.02.data.xsd.cs names and does not hold, written from their callers in
// its form: element names follow the dotted form of the property names there.
namespace Dradatix.Core.Services {
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class StandardBusinessDocumentBodyType {
        
        /// <summary>
        /// XmlSerializer writes a BusinessDocumentInstances wrapper with one
        /// BusinessDocumentInstance element per entry. A null array leaves the wrapper out, and
        /// IsNullable false keeps null entries from being written as nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("BusinessDocumentInstance", IsNullable=false)]
        public BusinessDocumentInstanceType[] BusinessDocumentInstances { get; set; }
        
        /// <summary>
        /// Order 1 places the attachment instances after the business document instances. Every
        /// serialized member of these types carries an Order, as XmlSerializer requires once any
        /// member of a type does.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("AttachmentInstance", IsNullable=false)]
        public AttachmentInstanceType[] AttachmentInstances { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class PartyType {
        
        /// <summary>
        /// The element names use the dotted data element names, which C# identifiers cannot hold,
        /// so each property names its element explicitly.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("IdentificationDetails.IdentifierName.Text", Order=0)]
        public IdentificationDetailsIdentifierNameTextType IdentificationDetailsIdentifierNameText { get; set; }
        
        /// <summary>
        /// This is a plain string, so a null value leaves the element out.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("IdentificationDetails.IdentifierDesignation.Text", Order=1)]
        public string IdentificationDetailsIdentifierDesignationText { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class SoftwareInformationType {
        
        /// <summary>
        /// These three elements describe the software that produced the message and are written in
        /// the order set by Order 0 to 2.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OrganisationNameDetails.OrganisationalName.Text", Order=0)]
        public string OrganisationNameDetailsOrganisationalNameText { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("SoftwareInformation.ProductName.Text", Order=1)]
        public string SoftwareInformationProductNameText { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("SoftwareInformation.ProductVersion.Text", Order=2)]
        public string SoftwareInformationProductVersionText { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class BusinessDocumentType {
        
        /// <summary>
        /// The sequence number is held as a string, so it is written exactly as set, with no
        /// numeric formatting.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.Sequence.Number", Order=0)]
        public string BusinessDocumentSequenceNumber { get; set; }
        
        /// <summary>
        /// A non-nullable DateTime is always written, and an unset value goes out as
        /// DateTime.MinValue.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.Creation.Datetime", Order=1)]
        public System.DateTime BusinessDocumentCreationDatetime { get; set; }
        
        /// <summary>
        /// This is held as plain text, so the serializer does not check that it is a valid URI.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.ValidationUniformResourceIdentifier.Text", Order=2)]
        public string BusinessDocumentValidationUniformResourceIdentifierText { get; set; }
        
        /// <summary>
        /// The business and government identifiers are separate elements, and either one is omitted
        /// when null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.BusinessGeneratedIdentifier.Text", Order=3)]
        public string BusinessDocumentBusinessGeneratedIdentifierText { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.GovernmentGeneratedIdentifier.Text", Order=4)]
        public string BusinessDocumentGovernmentGeneratedIdentifierText { get; set; }
        
        /// <summary>
        /// Each AttachmentType gives a file's number, name and description. The bytes are carried
        /// in AttachmentInstanceType, which has the same sequence number element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Attachment", IsNullable=false)]
        public AttachmentType[] Attachments { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class BusinessDocumentInstanceType {
        
        /// <summary>
        /// This uses the same BusinessDocument.Sequence.Number element as BusinessDocumentType.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.Sequence.Number", Order=0)]
        public string BusinessDocumentSequenceNumber { get; set; }
        
        /// <summary>
        /// The type is XmlElement so the business document is carried as an XML node rather than as
        /// a string.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BusinessDocument.Instance.Text", Order=1)]
        public System.Xml.XmlElement BusinessDocumentInstanceText { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class AttachmentType {
        
        /// <summary>
        /// The sequence number, file name and description are plain strings written in Order 0 to
        /// 2, and any left null are omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Message.Attachment.Sequence.Number", Order=0)]
        public string MessageAttachmentSequenceNumber { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Message.Attachment.FileName.Text", Order=1)]
        public string MessageAttachmentFileNameText { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Message.Attachment.Description.Text", Order=2)]
        public string MessageAttachmentDescriptionText { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class AttachmentInstanceType {
        
        /// <summary>
        /// Order 0 puts the sequence number before the binary content.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Message.Attachment.Sequence.Number", Order=0)]
        public string MessageAttachmentSequenceNumber { get; set; }
        
        /// <summary>
        /// Holds the attachment's bytes together with their content type, through the base64Binary
        /// base class.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Message.Attachment.Instance.BinaryObject", Order=1)]
        public MessageAttachmentInstanceBinaryObjectType MessageAttachmentInstanceBinaryObject { get; set; }
    }
    
    /// <summary>
    /// Binary content with its MIME type; the attachment instance's BinaryObject is one (the
    /// contracts name this type as a known type for it).
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MessageAttachmentInstanceBinaryObjectType))]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class base64Binary {
        
        /// <summary>
        /// This is written as an attribute on the element, not as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string contentType { get; set; }
        
        /// <summary>
        /// XmlText with DataType base64Binary writes the byte array as base64 text in the element's
        /// content and decodes it when reading.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute(DataType="base64Binary")]
        public byte[] Value { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class MessageAttachmentInstanceBinaryObjectType : base64Binary {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class MessageEventType {
        
        /// <summary>
        /// Only the maximum severity code is mapped; XmlSerializer ignores any other child elements
        /// of a message event when reading.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Message.Event.MaximumSeverity.Code", Order=0)]
        public MessageEventItemSeverityCodeType MessageEventMaximumSeverityCode { get; set; }
    }
    
    /// <summary>
    /// The receipt the agency gives a lodgement; nothing reads its parts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class LodgementReceiptType {
    }
    
    /// <summary>
    /// The reply's non-repudiation SOAP header; nothing reads its parts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/core.02.data")]
    public partial class NonRepudiationType {
    }
}
