/*
 * Classes XmlSerializer writes as the part of a pay event for one employee, reached from Payee
 * down through identifiers, name, demographics, address, contact, employment dates, onboarding and
 * the withholding block of payment types. The namespace helper reuses TnsNameSpaces from the
 * employer classes with the employee namespace, and the 0003 root and helper match 0002, so both
 * give the same XML. Most amounts are plain decimals and are always written; optional ones pair
 * with a Specified flag whose default of false leaves them out. Null strings, child objects and
 * arrays write no element.
 */
using System;
using System.Xml.Serialization;

namespace WebApiViewModels.SbrViewModels.Ato.PayEvntEmp
{
    /// <summary>
    /// The part of a pay event for one employee. The root is the PAYEVNTEMP element the sender
    /// names, in the employee namespace under the tns prefix. An amount with a Specified flag is
    /// written only when its flag is true.
    /// </summary>
    [XmlRoot("PAYEVNTEMP", Namespace = PAYEVNTEMP0002NameSpaces.PayEvntEmpNamespace)]
    public class PAYEVNTEMP0002
    {
        public Payee Payee { get; set; }
    }

    public static class PAYEVNTEMP0002NameSpaces
    {
        public const string PayEvntEmpNamespace = "http://www.sbr.gov.au/ato/payevntemp";

        public static XmlSerializerNamespaces GetNameSpaces()
        {
            // Gives the tns prefix to the employee namespace, so these elements carry tns: like
            // the employer part.
            return PayEvnt.PAYEVNT0002NameSpaces.TnsNameSpaces(PayEvntEmpNamespace);
        }
    }

    [XmlRoot("PAYEVNTEMP", Namespace = PAYEVNTEMP0002NameSpaces.PayEvntEmpNamespace)]
    public class PAYEVNTEMP0003
    {
        public Payee Payee { get; set; }
    }

    public static class PAYEVNTEMP0003NameSpaces
    {
        public static XmlSerializerNamespaces GetNameSpaces()
        {
            return PAYEVNTEMP0002NameSpaces.GetNameSpaces();
        }
    }

    public class Payee
    {
        public Identifiers Identifiers { get; set; }
        public PersonNameDetails PersonNameDetails { get; set; }
        public PersonDemographicDetails PersonDemographicDetails { get; set; }
        public AddressDetails AddressDetails { get; set; }
        public ElectronicContact ElectronicContact { get; set; }
        public EmployerConditions EmployerConditions { get; set; }
        public Onboarding Onboarding { get; set; }
        public RemunerationIncomeTaxPayAsYouGoWithholding RemunerationIncomeTaxPayAsYouGoWithholding { get; set; }
    }

    public class Identifiers
    {
        /// <summary>
        /// Null strings are left out, so any of these three identifiers can be omitted by leaving
        /// it null.
        /// </summary>
        public string TaxFileNumberId { get; set; }
        public string AustralianBusinessNumberId { get; set; }
        public string EmploymentPayrollNumberId { get; set; }
    }

    public class PersonNameDetails
    {
        public string FamilyNameT { get; set; }
        public string GivenNameT { get; set; }
        public string OtherGivenNameT { get; set; }
    }

    public class PersonDemographicDetails
    {
        /// <summary>
        /// While BirthDmSpecified is false, its default, no element is written; when it is true and
        /// the value is null, the element is written marked xsi:nil.
        /// </summary>
        public int? BirthDm { get; set; }
        /// <summary>
        /// The flag is found by name, its member plus Specified; renaming either one unpairs them
        /// and the element is always written.
        /// </summary>
        [XmlIgnore]
        public bool BirthDmSpecified { get; set; }
        public int? BirthM { get; set; }
        [XmlIgnore]
        public bool BirthMSpecified { get; set; }
        /// <summary>
        /// No flag, so a null BirthY is always written as an element marked xsi:nil, not left out.
        /// </summary>
        public int? BirthY { get; set; }
    }

    public class AddressDetails
    {
        public string Line1T { get; set; }
        public string Line2T { get; set; }
        public string LocalityNameT { get; set; }
        public string StateOrTerritoryC { get; set; }
        public string PostcodeT { get; set; }
        public string CountryC { get; set; }
    }

    public class ElectronicContact
    {
        public string ElectronicMailAddressT { get; set; }
        public string TelephoneMinimalN { get; set; }
    }

    public class EmployerConditions
    {
        /// <summary>
        /// A plain DateTime: without its flag it would always be written, as DateTime.MinValue when
        /// unset, so EmploymentStartDSpecified keeps an unset date out.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime EmploymentStartD { get; set; }
        /// <summary>
        /// On reading, XmlSerializer sets this flag true when the element is present.
        /// </summary>
        [XmlIgnore]
        public bool EmploymentStartDSpecified { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime EmploymentEndD { get; set; }
        [XmlIgnore]
        public bool EmploymentEndDSpecified { get; set; }
    }

    public class Onboarding
    {
        public TFND TFND { get; set; }
        public TaxOffsetClaim TaxOffsetClaim { get; set; }
        public StudentLoan StudentLoan { get; set; }
        public Declaration Declaration { get; set; }
    }

    public class TFND
    {
        public string PaymentArrangementPaymentBasisC { get; set; }
        public string ResidencyTaxPurposesPersonStatusC { get; set; }
        /// <summary>
        /// A plain bool, always written, as false when not set.
        /// </summary>
        public bool TaxOffsetClaimTaxFreeThresholdI { get; set; }
    }

    public class TaxOffsetClaim
    {
        public bool SeniorAustraliansTaxOffsetI { get; set; }
        /// <summary>
        /// Written only when DownwardVariationASpecified is true; the bool before it is always
        /// written.
        /// </summary>
        public decimal DownwardVariationA { get; set; }
        [XmlIgnore]
        public bool DownwardVariationASpecified { get; set; }
    }

    public class StudentLoan
    {
        /// <summary>
        /// All three bools are always written, false when not set.
        /// </summary>
        public bool HigherEducationLoanProgrammeI { get; set; }
        public bool TradeSupportI { get; set; }
        public bool StudentFinancialSupplementSchemeI { get; set; }
    }

    public class Declaration
    {
        public string SignatoryIdentifierT { get; set; }
        /// <summary>
        /// Unlike the employer Declaration, SignatureD and StatementAcceptedI here are not
        /// nullable, so both are always written and an unset date is DateTime.MinValue.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime SignatureD { get; set; }
        public bool StatementAcceptedI { get; set; }
    }

    public class RemunerationIncomeTaxPayAsYouGoWithholding
    {
        /// <summary>
        /// Each payment type child is written only when not null, in the order listed.
        /// </summary>
        public PayrollPeriod PayrollPeriod { get; set; }
        public IndividualNonBusiness IndividualNonBusiness { get; set; }
        public VoluntaryAgreement VoluntaryAgreement { get; set; }
        public LabourHireArrangementPayment LabourHireArrangementPayment { get; set; }
        public SpecifiedByRegulationPayment SpecifiedByRegulationPayment { get; set; }
        public JointPetroleumDevelopmentAreaPayment JointPetroleumDevelopmentAreaPayment { get; set; }
        public WorkingHolidayMaker WorkingHolidayMaker { get; set; }
        public PaymentToForeignResident PaymentToForeignResident { get; set; }
        /// <summary>
        /// An array without attributes is written as a wrapper element named
        /// EmploymentTerminationPaymentCollection holding one EmploymentTerminationPayment element
        /// per item; an empty array writes an empty wrapper, and null writes none.
        /// </summary>
        public EmploymentTerminationPayment[] EmploymentTerminationPaymentCollection { get; set; }
        public UnusedAnnualOrLongServiceLeavePayment UnusedAnnualOrLongServiceLeavePayment { get; set; }
        /// <summary>
        /// Same wrapping: AllowanceCollection holds one Allowance element per item.
        /// </summary>
        public Allowance[] AllowanceCollection { get; set; }
        public Deduction[] DeductionCollection { get; set; }
        public SuperannuationContribution SuperannuationContribution { get; set; }
        public IncomeFringeBenefitsReportable IncomeFringeBenefitsReportable { get; set; }
    }

    public class PayrollPeriod
    {
        /// <summary>
        /// A null StartD or EndD is written as an element marked xsi:nil; a set one writes only the
        /// calendar day.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime? StartD { get; set; }
        [XmlElement(DataType = "date")]
        public DateTime? EndD { get; set; }
        public bool? PayrollEventFinalI { get; set; }
    }

    public class IndividualNonBusiness
    {
        /// <summary>
        /// GrossA and TaxWithheldA are always written, as 0 when not set; the other two only when
        /// their flags are true.
        /// </summary>
        public decimal GrossA { get; set; }
        public decimal CommunityDevelopmentEmploymentProjectA { get; set; }
        [XmlIgnore]
        public bool CommunityDevelopmentEmploymentProjectASpecified { get; set; }
        public decimal TaxWithheldA { get; set; }
        public decimal ExemptForeignEmploymentIncomeA { get; set; }
        [XmlIgnore]
        public bool ExemptForeignEmploymentIncomeASpecified { get; set; }
    }

    /// <summary>
    /// A gross payment and the tax withheld from it, the pair several payment types carry.
    /// </summary>
    public abstract class GrossPaymentWithholding
    {
        /// <summary>
        /// The derived classes add no members, so each writes just GrossA then TaxWithheldA, base
        /// members coming first.
        /// </summary>
        public decimal GrossA { get; set; }
        public decimal TaxWithheldA { get; set; }
    }

    public class VoluntaryAgreement : GrossPaymentWithholding
    {
    }

    public class LabourHireArrangementPayment : GrossPaymentWithholding
    {
    }

    public class SpecifiedByRegulationPayment : GrossPaymentWithholding
    {
    }

    /// <summary>
    /// Has its own A, ForeignWithholdingA and TaxWithheldA instead of deriving from
    /// GrossPaymentWithholding, all always written.
    /// </summary>
    public class JointPetroleumDevelopmentAreaPayment
    {
        public decimal A { get; set; }
        public decimal ForeignWithholdingA { get; set; }
        public decimal TaxWithheldA { get; set; }
    }

    public class WorkingHolidayMaker : GrossPaymentWithholding
    {
    }

    public class PaymentToForeignResident
    {
        public decimal GrossA { get; set; }
        public decimal ForeignWithholdingA { get; set; }
        public decimal TaxWithheldA { get; set; }
    }

    public class EmploymentTerminationPayment
    {
        public string TypeC { get; set; }
        /// <summary>
        /// Written as yyyy-MM-dd; being a plain DateTime it is always written, DateTime.MinValue
        /// when not set.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime PaymentRecordPaymentEffectiveD { get; set; }
        public decimal SuperannuationTaxFreeComponentA { get; set; }
        public decimal SuperannuationEmploymentTerminationTaxableComponentTotalA { get; set; }
        public decimal TaxWithheldA { get; set; }
    }

    public class UnusedAnnualOrLongServiceLeavePayment
    {
        /// <summary>
        /// LumpSumPaymentA is written whenever not null; the three decimal lump sums after it only
        /// when their flags are true.
        /// </summary>
        public LumpSumPaymentA LumpSumPaymentA { get; set; }
        public decimal LumpSumBA { get; set; }
        [XmlIgnore]
        public bool LumpSumBASpecified { get; set; }
        public decimal LumpSumDA { get; set; }
        [XmlIgnore]
        public bool LumpSumDASpecified { get; set; }
        public decimal LumpSumEA { get; set; }
        [XmlIgnore]
        public bool LumpSumEASpecified { get; set; }
    }

    public class LumpSumPaymentA
    {
        public string LumpSumAC { get; set; }
        public decimal LumpSumAA { get; set; }
    }

    public class Allowance
    {
        public string TypeC { get; set; }
        public string OtherAllowanceTypeDe { get; set; }
        public decimal IndividualNonBusinessEmploymentAllowancesA { get; set; }
    }

    public class Deduction
    {
        /// <summary>
        /// A null TypeC is left out, while A is always written.
        /// </summary>
        public string TypeC { get; set; }
        public decimal A { get; set; }
    }

    public class SuperannuationContribution
    {
        /// <summary>
        /// Each of the three amounts is written only when its flag is true; an amount of 0 with a
        /// true flag is still written as 0.
        /// </summary>
        public decimal OrdinaryTimeEarningsA { get; set; }
        [XmlIgnore]
        public bool OrdinaryTimeEarningsASpecified { get; set; }
        public decimal EmployerReportableA { get; set; }
        [XmlIgnore]
        public bool EmployerReportableASpecified { get; set; }
        public decimal EmployerContributionsSuperannuationGuaranteeA { get; set; }
        [XmlIgnore]
        public bool EmployerContributionsSuperannuationGuaranteeASpecified { get; set; }
    }

    public class IncomeFringeBenefitsReportable
    {
        /// <summary>
        /// decimal? plus a flag: false leaves the element out whatever the value; true writes the
        /// value, or an element marked xsi:nil if it is null.
        /// </summary>
        public decimal? TaxableIncomeFringeBenefitsReportableA { get; set; }
        [XmlIgnore]
        public bool TaxableIncomeFringeBenefitsReportableASpecified { get; set; }
        public decimal? ExemptIncomeFringeBenefitsReportableA { get; set; }
        [XmlIgnore]
        public bool ExemptIncomeFringeBenefitsReportableASpecified { get; set; }
    }
}
