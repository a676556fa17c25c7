/*
 * Classes XmlSerializer writes as the employer part of a pay event, with a helper that gives the
 * tns and xsi prefixes to pass to Serialize. PAYEVNT0002 and PAYEVNT0003 hold the same members,
 * root and namespace, so equal content gives identical XML, and the later version helpers all
 * return the PAYEVNT0002 namespaces. A null string or child object writes no element.
 */
using System;
using System.Xml.Serialization;

namespace WebApiViewModels.SbrViewModels.Ato.PayEvnt
{
    /// <summary>
    /// The employer part of a pay event. The root is the PAYEVNT element the sender names, in the
    /// pay event namespace under the tns prefix; child elements take the same namespace and follow
    /// the member names in order.
    /// </summary>
    [XmlRoot("PAYEVNT", Namespace = PAYEVNT0002NameSpaces.PayEvntNamespace)]
    public class PAYEVNT0002
    {
        public Rp Rp { get; set; }
        public Int Int { get; set; }
    }

    public static class PAYEVNT0002NameSpaces
    {
        /// <summary>
        /// A const because XmlRoot attribute arguments must be compile-time constants, which is how
        /// each PAYEVNT root refers to it.
        /// </summary>
        public const string PayEvntNamespace = "http://www.sbr.gov.au/ato/payevnt";

        /// <summary>
        /// Builds a new set on each call, so a caller may add prefixes to the result without
        /// touching other callers.
        /// </summary>
        public static XmlSerializerNamespaces GetNameSpaces()
        {
            return TnsNameSpaces(PayEvntNamespace);
        }

        /// <summary>
        /// The given namespace under the tns prefix, with the xsi prefix the schema location uses.
        /// </summary>
        internal static XmlSerializerNamespaces TnsNameSpaces(string tnsNamespace)
        {
            var namespaces = new XmlSerializerNamespaces();
            // Passing this set to Serialize makes the root declare xmlns:tns, and elements in that
            // namespace carry the tns: prefix instead of relying on a default xmlns.
            namespaces.Add("tns", tnsNamespace);
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            return namespaces;
        }
    }

    [XmlRoot("PAYEVNT", Namespace = PAYEVNT0002NameSpaces.PayEvntNamespace)]
    public class PAYEVNT0003
    {
        public Rp Rp { get; set; }
        public Int Int { get; set; }
    }

    public static class PAYEVNT0003NameSpaces
    {
        public static XmlSerializerNamespaces GetNameSpaces()
        {
            return PAYEVNT0002NameSpaces.GetNameSpaces();
        }
    }

    /// <summary>
    /// The reporting party, the employer.
    /// </summary>
    public class Rp
    {
        public string SoftwareInformationBusinessManagementSystemId { get; set; }
        public string AustralianBusinessNumberId { get; set; }
        public string WithholdingPayerNumberId { get; set; }
        public string OrganisationDetailsOrganisationBranchC { get; set; }
        public OrganisationName OrganisationName { get; set; }
        public ElectronicContact ElectronicContact { get; set; }
        public AddressDetailsPostal AddressDetailsPostal { get; set; }
        public Payroll Payroll { get; set; }
        public Declaration Declaration { get; set; }
    }

    /// <summary>
    /// The intermediary, the registered agent who lodges for the employer.
    /// </summary>
    public class Int
    {
        public string AustralianBusinessNumberId { get; set; }
        public string TaxAgentNumberId { get; set; }
        public string PersonUnstructuredNameFullNameT { get; set; }
        public ElectronicContact ElectronicContact { get; set; }
        public Declaration Declaration { get; set; }
    }

    public class OrganisationName
    {
        public string DetailsOrganisationalNameT { get; set; }
        public string PersonUnstructuredNameFullNameT { get; set; }
    }

    public class ElectronicContact
    {
        public string ElectronicMailAddressT { get; set; }
        public string TelephoneMinimalN { get; set; }
    }

    public class AddressDetailsPostal
    {
        public string Line1T { get; set; }
        public string Line2T { get; set; }
        public string LocalityNameT { get; set; }
        public string StateOrTerritoryC { get; set; }
        public string PostcodeT { get; set; }
        public string CountryC { get; set; }
    }

    public class Payroll
    {
        /// <summary>
        /// DataType date writes only the calendar day in yyyy-MM-dd form and drops the time part.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime? PaymentRecordTransactionD { get; set; }
        /// <summary>
        /// A plain int, so it is always written, as 0 when not set.
        /// </summary>
        public int InteractionRecordCt { get; set; }
        /// <summary>
        /// No DataType, so it is written as a full dateTime; a Utc value ends in Z, a Local one
        /// carries its offset, and an Unspecified one has no zone.
        /// </summary>
        public DateTime? MessageTimestampGenerationDt { get; set; }
        public string InteractionTransactionId { get; set; }
        /// <summary>
        /// A null bool? is written as an element marked xsi:nil, using the xsi prefix declared by
        /// TnsNameSpaces, rather than left out.
        /// </summary>
        public bool? AmendmentI { get; set; }
        public IncomeTaxAndRemuneration IncomeTaxAndRemuneration { get; set; }
    }

    public class IncomeTaxAndRemuneration
    {
        /// <summary>
        /// Decimals are written in invariant form keeping their scale, so 1234.50m is written as
        /// 1234.50.
        /// </summary>
        public decimal PayAsYouGoWithholdingTaxWithheldA { get; set; }
        public decimal TotalGrossPaymentsWithholdingA { get; set; }
    }

    public class Declaration
    {
        public string SignatoryIdentifierT { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime? SignatureD { get; set; }
        public bool? StatementAcceptedI { get; set; }
    }
}
