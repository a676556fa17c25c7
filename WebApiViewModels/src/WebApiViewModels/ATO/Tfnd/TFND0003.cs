/*
 * Declares the XmlSerializer object model of the TFN declaration instance in three layers: the
 * root with its mixed Items array, the XBRL scaffolding (schemaRef, context with entity,
 * identifier, segment and period), and the report data, where group classes such as Payee and
 * AddressDetails hold typed facts. Every fact type derives from TfndFact, so each carries a
 * context id and a text value and differs from the others only in the element name its class gives
 * it. A caller fills the objects, points each fact's contextRef at a context id, and serializes
 * the root; nothing here checks or formats the values.
 */
using System.Xml.Serialization;

namespace WebApiViewModels.ATO.Tfnd
{
    /// <summary>
    /// The TFN declaration report as an XBRL instance: the xbrl root holds the schema reference,
    /// the reporting context and the facts in the order they are added. Element names follow
    /// the type and member names; the fact elements stay in the instance namespace, since the
    /// lodgement names the module prefixes but not which fact belongs to which module.
    /// </summary>
    [XmlRoot("xbrl", Namespace = XbrlInstanceNamespace)]
    public class TFND0003
    {
        /// <summary>
        /// Public so that callers can build XmlSerializerNamespaces with the same namespace the
        /// root element is written in.
        /// </summary>
        public const string XbrlInstanceNamespace = "http://www.xbrl.org/2003/instance";

        /// <summary>
        /// The serializer picks each item's element by the item's runtime type: schemaRef and
        /// context get the names given here, and the other types are written under their class
        /// names. An item of a type not listed here makes serialization throw
        /// InvalidOperationException. Among the fact classes, only the branch code is listed, so it
        /// is the only fact that can stand at the top level. Every other fact has to sit inside one
        /// of the listed group classes.
        /// </summary>
        [XmlElement("schemaRef", typeof(schemaRef), Namespace = "http://www.xbrl.org/2003/linkbase")]
        [XmlElement("context", typeof(xbrlContext))]
        [XmlElement(typeof(OrganisationDetailsOrganisationBranchCode))]
        [XmlElement(typeof(OrganisationNameDetails))]
        [XmlElement(typeof(AddressDetails))]
        [XmlElement(typeof(PersonUnstructuredName))]
        [XmlElement(typeof(ElectronicContactTelephone))]
        [XmlElement(typeof(ElectronicContactFacsimile))]
        [XmlElement(typeof(ElectronicContactElectronicMail))]
        [XmlElement(typeof(Payee))]
        [XmlElement(typeof(Declaration))]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// Both attributes are qualified with the xlink namespace, so the serializer declares that
    /// namespace on the output unless the caller supplies a prefix for it.
    /// </summary>
    public class schemaRef
    {
        [XmlAttribute(Namespace = "http://www.w3.org/1999/xlink")]
        public string type { get; set; }
        [XmlAttribute(Namespace = "http://www.w3.org/1999/xlink")]
        public string href { get; set; }
    }

    /// <summary>
    /// The id written here is the value that each fact's contextRef has to repeat for the fact to
    /// belong to this context.
    /// </summary>
    public class xbrlContext
    {
        [XmlAttribute]
        public string id { get; set; }
        /// <summary>
        /// With XmlElement on an array, each entry becomes its own entity or period element with no
        /// wrapping element, and a null array writes nothing.
        /// </summary>
        [XmlElement]
        public xbrlContextEntity[] entity { get; set; }
        [XmlElement]
        public xbrlContextPeriod[] period { get; set; }
    }

    /// <summary>
    /// Identifier and segment entries are written in that order: every identifier first, then every
    /// segment.
    /// </summary>
    public class xbrlContextEntity
    {
        [XmlElement]
        public xbrlContextEntityIdentifier[] identifier { get; set; }
        [XmlElement]
        public xbrlContextEntitySegment[] segment { get; set; }
    }

    /// <summary>
    /// Written as an identifier element with a scheme attribute, with Value as its text; a null
    /// scheme leaves the attribute out.
    /// </summary>
    public class xbrlContextEntityIdentifier
    {
        [XmlAttribute]
        public string scheme { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    public class xbrlContextEntitySegment
    {
        /// <summary>
        /// Only explicitMember is put in the xbrldi namespace; its dimension attribute has no
        /// namespace of its own.
        /// </summary>
        [XmlElement(Namespace = "http://xbrl.org/2006/xbrldi")]
        public explicitMember explicitMember { get; set; }
    }

    public class explicitMember
    {
        [XmlAttribute]
        public string dimension { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Dates are plain strings, so the caller decides their format; a null date writes no element,
    /// and startDate always comes before endDate.
    /// </summary>
    public class xbrlContextPeriod
    {
        public string startDate { get; set; }
        public string endDate { get; set; }
    }

    /// <summary>
    /// Like the other group classes below, its untagged properties become child elements named
    /// after the properties, in declaration order. A property left null is left out of the output.
    /// </summary>
    public class OrganisationNameDetails
    {
        public OrganisationNameDetailsOrganisationalNameTypeCode OrganisationNameDetailsOrganisationalNameTypeCode { get; set; }
        public OrganisationNameDetailsOrganisationalNameText OrganisationNameDetailsOrganisationalNameText { get; set; }
    }

    /// <summary>
    /// The same class serves both as a top-level item and as Payee's nested AddressDetails element,
    /// so its facts can appear in either place.
    /// </summary>
    public class AddressDetails
    {
        public AddressDetailsOverseasAddressIndicator AddressDetailsOverseasAddressIndicator { get; set; }
        public AddressDetailsUsageCode AddressDetailsUsageCode { get; set; }
        public AddressDetailsAttentionToText AddressDetailsAttentionToText { get; set; }
        public AddressDetailsLine1Text AddressDetailsLine1Text { get; set; }
        public AddressDetailsLine2Text AddressDetailsLine2Text { get; set; }
        public AddressDetailsLine3Text AddressDetailsLine3Text { get; set; }
        public AddressDetailsLine4Text AddressDetailsLine4Text { get; set; }
        public AddressDetailsLocalityNameText AddressDetailsLocalityNameText { get; set; }
        public AddressDetailsPostcodeText AddressDetailsPostcodeText { get; set; }
        public AddressDetailsStateOrTerritoryCode AddressDetailsStateOrTerritoryCode { get; set; }
        public AddressDetailsCountryNameText AddressDetailsCountryNameText { get; set; }
        public AddressDetailsCountryCode AddressDetailsCountryCode { get; set; }
    }

    public class PersonUnstructuredName
    {
        public PersonUnstructuredNameUsageCode PersonUnstructuredNameUsageCode { get; set; }
        public PersonUnstructuredNameFullNameText PersonUnstructuredNameFullNameText { get; set; }
    }

    /// <summary>
    /// Its four facts are written in declaration order: usage, service line, area code, then
    /// number.
    /// </summary>
    public class ElectronicContactTelephone
    {
        public ElectronicContactTelephoneUsageCode ElectronicContactTelephoneUsageCode { get; set; }
        public ElectronicContactTelephoneServiceLineCode ElectronicContactTelephoneServiceLineCode { get; set; }
        public ElectronicContactTelephoneAreaCode ElectronicContactTelephoneAreaCode { get; set; }
        public ElectronicContactTelephoneMinimalNumber ElectronicContactTelephoneMinimalNumber { get; set; }
    }

    /// <summary>
    /// Unlike the telephone group, it has no service line fact.
    /// </summary>
    public class ElectronicContactFacsimile
    {
        public ElectronicContactFacsimileUsageCode ElectronicContactFacsimileUsageCode { get; set; }
        public ElectronicContactFacsimileAreaCode ElectronicContactFacsimileAreaCode { get; set; }
        public ElectronicContactFacsimileMinimalNumber ElectronicContactFacsimileMinimalNumber { get; set; }
    }

    public class ElectronicContactElectronicMail
    {
        public ElectronicContactElectronicMailUsageCode ElectronicContactElectronicMailUsageCode { get; set; }
        public ElectronicContactElectronicMailAddressText ElectronicContactElectronicMailAddressText { get; set; }
    }

    /// <summary>
    /// Used both at the top level and inside Payee, where the Declaration property gives the same
    /// element name.
    /// </summary>
    public class Declaration
    {
        public DeclarationStatementTypeCode DeclarationStatementTypeCode { get; set; }
        public DeclarationStatementAcceptedIndicator DeclarationStatementAcceptedIndicator { get; set; }
        public DeclarationSignatoryIdentifierText DeclarationSignatoryIdentifierText { get; set; }
        public DeclarationSignatureDate DeclarationSignatureDate { get; set; }
    }

    /// <summary>
    /// The payee's facts come first, then its name details, address and declaration, because the
    /// serializer follows declaration order.
    /// </summary>
    public class Payee
    {
        public IdentifiersTaxFileNumberIdentifier IdentifiersTaxFileNumberIdentifier { get; set; }
        public IdentificationExemptionDetailsTFNExemptionTypeCode IdentificationExemptionDetailsTFNExemptionTypeCode { get; set; }
        public PersonDemographicDetailsBirthDate PersonDemographicDetailsBirthDate { get; set; }
        public IdentifiersEmploymentPayrollNumberIdentifier IdentifiersEmploymentPayrollNumberIdentifier { get; set; }
        public PaymentArrangementTerminationCode PaymentArrangementTerminationCode { get; set; }
        public ResidencyTaxPurposesPersonStatusIndicator ResidencyTaxPurposesPersonStatusIndicator { get; set; }
        public PaymentArrangementPaymentBasisCode PaymentArrangementPaymentBasisCode { get; set; }
        public TaxOffsetClaimTaxFreeThresholdIndicator TaxOffsetClaimTaxFreeThresholdIndicator { get; set; }
        public TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator { get; set; }
        public TaxOffsetClaimZoneIndicator TaxOffsetClaimZoneIndicator { get; set; }
        public TaxOffsetClaimOverseasForcesIndicator TaxOffsetClaimOverseasForcesIndicator { get; set; }
        public TaxOffsetClaimDependantSpouseIndicator TaxOffsetClaimDependantSpouseIndicator { get; set; }
        public TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator { get; set; }
        public StudentLoanHigherEducationLoanProgrammeIndicator StudentLoanHigherEducationLoanProgrammeIndicator { get; set; }
        public StudentLoanTradeSupportIndicator StudentLoanTradeSupportIndicator { get; set; }
        public StudentLoanStudentStartupLoanIndicator StudentLoanStudentStartupLoanIndicator { get; set; }
        public StudentLoanStudentStartupLoanAbstudyIndicator StudentLoanStudentStartupLoanAbstudyIndicator { get; set; }
        public StudentLoanStudentFinancialSupplementSchemeIndicator StudentLoanStudentFinancialSupplementSchemeIndicator { get; set; }
        /// <summary>
        /// Each entry is written as a repeated PersonNameDetails element directly under Payee, with
        /// no wrapping array element.
        /// </summary>
        [XmlElement("PersonNameDetails")]
        public PersonNameDetail[] PersonNameDetails { get; set; }
        public AddressDetails AddressDetails { get; set; }
        public Declaration Declaration { get; set; }
    }

    /// <summary>
    /// One name of the payee; a payee with several names carries one of these for each.
    /// </summary>
    public class PersonNameDetail
    {
        public PersonNameDetailsPersonNameTypeCode PersonNameDetailsPersonNameTypeCode { get; set; }
        public PersonNameDetailsCurrencyCode PersonNameDetailsCurrencyCode { get; set; }
        public PersonNameDetailsFamilyNameText PersonNameDetailsFamilyNameText { get; set; }
        public PersonNameDetailsGivenNameText PersonNameDetailsGivenNameText { get; set; }
        public PersonNameDetailsOtherGivenNameText PersonNameDetailsOtherGivenNameText { get; set; }
    }

    /// <summary>
    /// One XBRL fact: its text and the id of the context it belongs to.
    /// </summary>
    public abstract class TfndFact
    {
        /// <summary>
        /// Written as an attribute with no namespace; it has to match the id of some xbrlContext in
        /// the same instance.
        /// </summary>
        [XmlAttribute]
        public string contextRef { get; set; }
        /// <summary>
        /// The fact's whole content; a null Value gives an empty element that keeps its contextRef
        /// attribute.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// The empty subclasses exist only to give each fact its own element name. A new fact needs a
    /// subclass here and either a property on a group class or an XmlElement entry on Items.
    /// </summary>
    public class AddressDetailsAttentionToText : TfndFact { }
    public class AddressDetailsCountryCode : TfndFact { }
    public class AddressDetailsCountryNameText : TfndFact { }
    public class AddressDetailsLine1Text : TfndFact { }
    public class AddressDetailsLine2Text : TfndFact { }
    public class AddressDetailsLine3Text : TfndFact { }
    public class AddressDetailsLine4Text : TfndFact { }
    public class AddressDetailsLocalityNameText : TfndFact { }
    public class AddressDetailsOverseasAddressIndicator : TfndFact { }
    public class AddressDetailsPostcodeText : TfndFact { }
    public class AddressDetailsStateOrTerritoryCode : TfndFact { }
    public class AddressDetailsUsageCode : TfndFact { }
    public class DeclarationSignatoryIdentifierText : TfndFact { }
    public class DeclarationSignatureDate : TfndFact { }
    public class DeclarationStatementAcceptedIndicator : TfndFact { }
    public class DeclarationStatementTypeCode : TfndFact { }
    public class ElectronicContactElectronicMailAddressText : TfndFact { }
    public class ElectronicContactElectronicMailUsageCode : TfndFact { }
    public class ElectronicContactFacsimileAreaCode : TfndFact { }
    public class ElectronicContactFacsimileMinimalNumber : TfndFact { }
    public class ElectronicContactFacsimileUsageCode : TfndFact { }
    public class ElectronicContactTelephoneAreaCode : TfndFact { }
    public class ElectronicContactTelephoneMinimalNumber : TfndFact { }
    public class ElectronicContactTelephoneServiceLineCode : TfndFact { }
    public class ElectronicContactTelephoneUsageCode : TfndFact { }
    public class IdentificationExemptionDetailsTFNExemptionTypeCode : TfndFact { }
    public class IdentifiersEmploymentPayrollNumberIdentifier : TfndFact { }
    public class IdentifiersTaxFileNumberIdentifier : TfndFact { }
    /// <summary>
    /// The one fact type that Items lists directly, so it is written at the top level rather than
    /// inside a group.
    /// </summary>
    public class OrganisationDetailsOrganisationBranchCode : TfndFact { }
    public class OrganisationNameDetailsOrganisationalNameText : TfndFact { }
    public class OrganisationNameDetailsOrganisationalNameTypeCode : TfndFact { }
    public class PaymentArrangementPaymentBasisCode : TfndFact { }
    public class PaymentArrangementTerminationCode : TfndFact { }
    public class PersonDemographicDetailsBirthDate : TfndFact { }
    public class PersonNameDetailsCurrencyCode : TfndFact { }
    public class PersonNameDetailsFamilyNameText : TfndFact { }
    public class PersonNameDetailsGivenNameText : TfndFact { }
    public class PersonNameDetailsOtherGivenNameText : TfndFact { }
    public class PersonNameDetailsPersonNameTypeCode : TfndFact { }
    public class PersonUnstructuredNameFullNameText : TfndFact { }
    public class PersonUnstructuredNameUsageCode : TfndFact { }
    public class ResidencyTaxPurposesPersonStatusIndicator : TfndFact { }
    public class StudentLoanHigherEducationLoanProgrammeIndicator : TfndFact { }
    public class StudentLoanStudentFinancialSupplementSchemeIndicator : TfndFact { }
    public class StudentLoanStudentStartupLoanAbstudyIndicator : TfndFact { }
    public class StudentLoanStudentStartupLoanIndicator : TfndFact { }
    public class StudentLoanTradeSupportIndicator : TfndFact { }
    public class TaxOffsetClaimDependantSpouseIndicator : TfndFact { }
    public class TaxOffsetClaimOverseasForcesIndicator : TfndFact { }
    public class TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator : TfndFact { }
    public class TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator : TfndFact { }
    public class TaxOffsetClaimTaxFreeThresholdIndicator : TfndFact { }
    public class TaxOffsetClaimZoneIndicator : TfndFact { }
}
