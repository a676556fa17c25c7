/*
 * Maps stored pay event views into the two serialisable payroll event models and turns either
 * model into XML text. GeneratePayEvntPayloadDb fills the payer model from one payer view.
 * GeneratePayEvntEmpPayloadDb fills one payee model from a payee view plus its termination
 * payment, allowance and deduction rows. SerializeToString writes either result, given its type
 * and namespace prefixes, and the builders keep no state. Optional parts are dropped by setting
 * them to null, and optional value amounts by clearing the paired Specified flag, so the zero that
 * Amount gives for a null is never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;
using ElectronicContact = WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.ElectronicContact;
using Declaration = WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.Declaration;

namespace SbrConnectUtilsLib
{
    /// <summary>
    /// Builds the PAYEVNT0003 and PAYEVNTEMP0003 XML models from the stored pay event views, the
    /// same way PayEvnt0002Controller builds 0002, and serialises them for the lodgement payload.
    /// Where the 0002 build writes a fixed value (the employer's declaration, the super guarantee
    /// amount) or the foreign resident gross from the withholding, this one takes the view's own
    /// field of that name.
    /// </summary>
    public static class SbrUtils
    {
        /// <summary>
        /// An update event carries no payer totals, so IncomeTaxAndRemuneration is left out when
        /// isUpdate is true.
        /// </summary>
        public static PAYEVNT0003 GeneratePayEvntPayloadDb(PayEvnt0003View payEvntView, bool isUpdate)
        {
            // Rp and its name, contact, postal address, payroll and declaration objects are always
            // created, whatever the view holds; only IncomeTaxAndRemuneration and Int can come out
            // null. The payer contact and declaration types carry their full PayEvnt namespace
            // because the using aliases at the top bind the short names ElectronicContact and
            // Declaration to the PayEvntEmp types. Example: isUpdate false, PayerTotalPaygwAmount
            // 250 and PayerTotalGrossPayments null builds the totals block, and the gross cast
            // then throws InvalidOperationException.
            return new PAYEVNT0003
            {
                Rp = new Rp
                {
                    SoftwareInformationBusinessManagementSystemId = payEvntView.BmsId,
                    AustralianBusinessNumberId = payEvntView.PayerAbn,
                    WithholdingPayerNumberId = payEvntView.PayerWpn,
                    OrganisationDetailsOrganisationBranchC = payEvntView.PayerBranchCode,
                    OrganisationName = new OrganisationName
                    {
                        DetailsOrganisationalNameT = payEvntView.PayerOrganisationName,
                        PersonUnstructuredNameFullNameT = payEvntView.PayerContactName
                    },
                    ElectronicContact = new WebApiViewModels.SbrViewModels.Ato.PayEvnt.ElectronicContact
                    {
                        ElectronicMailAddressT = payEvntView.PayerEmailAddress,
                        TelephoneMinimalN = payEvntView.PayerBusinessHoursPhoneNumber
                    },
                    AddressDetailsPostal = new AddressDetailsPostal
                    {
                        Line1T = payEvntView.PayerAddressLine1,
                        Line2T = payEvntView.PayerAddressLine2,
                        LocalityNameT = payEvntView.PayerSuburbOrTown,
                        StateOrTerritoryC = payEvntView.PayerStateOrTerritory,
                        PostcodeT = payEvntView.PayerPostcode,
                        CountryC = payEvntView.PayerCountryCode
                    },
                    Payroll = new Payroll
                    {
                        PaymentRecordTransactionD = payEvntView.PayUpdateDate,
                        InteractionRecordCt = payEvntView.PayeeRecordCount,
                        MessageTimestampGenerationDt = payEvntView.RunDateTimeStamp,
                        InteractionTransactionId = payEvntView.SubmissionId,
                        AmendmentI = payEvntView.FullFileReplacementIndicator,
                        // Once the block is present both totals are cast, so neither may be null.
                        IncomeTaxAndRemuneration = isUpdate || (payEvntView.PayerTotalPaygwAmount == null && payEvntView.PayerTotalGrossPayments == null) ? null : new IncomeTaxAndRemuneration
                        {
                            PayAsYouGoWithholdingTaxWithheldA = (decimal)payEvntView.PayerTotalPaygwAmount,
                            TotalGrossPaymentsWithholdingA = (decimal)payEvntView.PayerTotalGrossPayments
                        }
                    },
                    Declaration = new WebApiViewModels.SbrViewModels.Ato.PayEvnt.Declaration
                    {
                        SignatoryIdentifierT = payEvntView.RpPayerDeclarerIdentifier,
                        SignatureD = payEvntView.RpPayerDeclarationDate,
                        StatementAcceptedI = payEvntView.RpPayerDeclarationAcceptanceIndicator
                    }
                },
                // The intermediary is left out when there is no registered agent ABN.
                Int = string.IsNullOrEmpty(payEvntView.IntRegisteredAgentAbn) ? null : new Int
                {
                    AustralianBusinessNumberId = payEvntView.IntRegisteredAgentAbn,
                    TaxAgentNumberId = payEvntView.IntRegisteredAgentNumber,
                    PersonUnstructuredNameFullNameT = payEvntView.IntRegisteredAgentContactName,
                    ElectronicContact = new WebApiViewModels.SbrViewModels.Ato.PayEvnt.ElectronicContact
                    {
                        ElectronicMailAddressT = payEvntView.IntRegisteredAgentEmailAddress,
                        TelephoneMinimalN = payEvntView.IntRegisteredAgentBusinessHoursPhoneNumber
                    },
                    Declaration = new WebApiViewModels.SbrViewModels.Ato.PayEvnt.Declaration
                    {
                        SignatoryIdentifierT = payEvntView.IntRegisteredAgentDeclarerIdentifier,
                        SignatureD = payEvntView.IntRegisteredAgentDeclarationDate,
                        StatementAcceptedI = payEvntView.IntRegisteredAgentDeclarationAcceptanceIndicator
                    }
                }
            };
        }

        /// <summary>
        /// A block is left out when all of its amounts are null; once it is present, the amounts it
        /// casts must have values (a null cast throws InvalidOperationException), and the optional
        /// ones are written only when their Specified flag is set. Empty item lists leave their
        /// collections out.
        /// </summary>
        public static PAYEVNTEMP0003 GeneratePayEvntEmpPayloadDb(PayEvnt0003EmpView payEvntEmpView, List<PayEvnt0003EmpEtpView> etps,
            List<PayEvnt0003EmpAllowanceItemView> allowanceItems, List<PayEvnt0003EmpDeductionItemView> deductionItems)
        {
            // payEvntEmpView and all three lists must be non-null, since the lists are read
            // through Count. An empty list leaves its collection null rather than an empty array,
            // and each list row becomes one array element in list order.
            var view = payEvntEmpView;
            // The payee is built in stages: this initialiser, then the cessation date, the
            // withholding block and, only when some onboarding data exists, the Onboarding block.
            // Day and month of birth are always flagged as specified, so they are always written.
            // ElectronicContact here is the PayEvntEmp type through the alias, and it is null when
            // both email and phone are empty. EmployerConditions exists when either employment
            // date is set.
            var payee = new Payee
            {
                Identifiers = new Identifiers
                {
                    TaxFileNumberId = view.PayeeTFN,
                    AustralianBusinessNumberId = view.ContractorABN,
                    EmploymentPayrollNumberId = view.PayeePayrollID
                },
                PersonNameDetails = new PersonNameDetails
                {
                    FamilyNameT = view.PayeeFamilyName,
                    GivenNameT = view.PayeeFirstName,
                    OtherGivenNameT = view.PayeeOtherName
                },
                PersonDemographicDetails = new PersonDemographicDetails
                {
                    BirthDm = view.PayeeDayofBirth,
                    BirthDmSpecified = true,
                    BirthM = view.PayeeMonthofBirth,
                    BirthMSpecified = true,
                    BirthY = view.PayeeYearofBirth
                },
                AddressDetails = new AddressDetails
                {
                    Line1T = view.PayeeAddressLine1,
                    Line2T = view.PayeeAddressLine2,
                    LocalityNameT = view.PayeeSuburbOrTown,
                    StateOrTerritoryC = view.PayeeStateOrTerritory,
                    PostcodeT = view.PayeePostcode,
                    CountryC = view.PayeeCountryCode
                },
                ElectronicContact = string.IsNullOrEmpty(view.PayeeEmailAddress) && string.IsNullOrEmpty(view.PayeePhoneNumber) ? null : new ElectronicContact
                {
                    ElectronicMailAddressT = view.PayeeEmailAddress,
                    TelephoneMinimalN = view.PayeePhoneNumber
                },
                // A null commencement date is left out by its Specified flag.
                EmployerConditions = view.PayeeCommencementDate == null && view.PayeeCessationDate == null ? null : new EmployerConditions
                {
                    EmploymentStartD = view.PayeeCommencementDate.GetValueOrDefault(),
                    EmploymentStartDSpecified = view.PayeeCommencementDate != null
                }
            };
            // The initialiser has already created EmployerConditions whenever the cessation date
            // is set, so this dereference has an object to work on. Example: commencement null and
            // cessation set give a block with EmploymentStartDSpecified false, and the end date is
            // added here.
            if (view.PayeeCessationDate != null)
            {
                // The cast succeeds because the null check above has passed.
                payee.EmployerConditions.EmploymentEndD = (DateTime)view.PayeeCessationDate;
                // Without this flag XmlSerializer leaves EmploymentEndD out even though it was
                // assigned.
                payee.EmployerConditions.EmploymentEndDSpecified = true;
            }

            // PayrollPeriod is always written. Every other amount block is created only when at
            // least one of its view amounts is non-null; its flagless amounts are then cast, and
            // its optional ones go through Amount with a Specified flag. Example: gross 1000, tax
            // 150 and null CDEP and exempt foreign amounts give GrossA 1000 and TaxWithheldA 150,
            // while the two optional amounts become 0 with their flags false. LumpSumPaymentA
            // carries its type code only when its amount is set. SuperannuationContribution is
            // always created; with all three amounts null it writes no amount.
            payee.RemunerationIncomeTaxPayAsYouGoWithholding = new RemunerationIncomeTaxPayAsYouGoWithholding
            {
                PayrollPeriod = new PayrollPeriod
                {
                    StartD = view.PeriodStartDate,
                    EndD = view.PeriodEndDate,
                    PayrollEventFinalI = view.FinalEventIndicator
                },
                IndividualNonBusiness = view.InbPayeeGrossPayments == null && view.InbPayeeCdepPaymentAmount == null && view.InbPayeeTotalInbPaygwAmount == null && view.InbPayeeExemptForeignIncomeAmount == null ? null : new IndividualNonBusiness
                {
                    GrossA = (decimal)view.InbPayeeGrossPayments,
                    CommunityDevelopmentEmploymentProjectA = Amount(view.InbPayeeCdepPaymentAmount),
                    CommunityDevelopmentEmploymentProjectASpecified = view.InbPayeeCdepPaymentAmount != null,
                    TaxWithheldA = (decimal)view.InbPayeeTotalInbPaygwAmount,
                    ExemptForeignEmploymentIncomeA = Amount(view.InbPayeeExemptForeignIncomeAmount),
                    ExemptForeignEmploymentIncomeASpecified = view.InbPayeeExemptForeignIncomeAmount != null
                },
                VoluntaryAgreement = view.PayeeVoluntaryAgreementGrossPayment == null && view.PayeeTotalVoluntaryAgreementPaygwAmount == null ? null : new VoluntaryAgreement
                {
                    GrossA = (decimal)view.PayeeVoluntaryAgreementGrossPayment,
                    TaxWithheldA = (decimal)view.PayeeTotalVoluntaryAgreementPaygwAmount
                },
                LabourHireArrangementPayment = view.PsiPayeeLabourHireGrossPayment == null && view.PsiPayeeTotalLabourHirePaygwAmount == null ? null : new LabourHireArrangementPayment
                {
                    GrossA = (decimal)view.PsiPayeeLabourHireGrossPayment,
                    TaxWithheldA = (decimal)view.PsiPayeeTotalLabourHirePaygwAmount
                },
                SpecifiedByRegulationPayment = view.PayeeOtherSpecifiedGrossPayments == null && view.PayeeTotalOtherSpecifiedPaymentsPaygwAmount == null ? null : new SpecifiedByRegulationPayment
                {
                    GrossA = (decimal)view.PayeeOtherSpecifiedGrossPayments,
                    TaxWithheldA = (decimal)view.PayeeTotalOtherSpecifiedPaymentsPaygwAmount
                },
                JointPetroleumDevelopmentAreaPayment = view.PayeeJpdaForeignEmploymentIncomeGrossAmount == null && view.PayeeTotalFeiJpdaPaygwAmount == null && view.PayeeJpdaForeignEmploymentIncomeForeignTaxPaid == null ? null : new JointPetroleumDevelopmentAreaPayment
                {
                    A = (decimal)view.PayeeJpdaForeignEmploymentIncomeGrossAmount,
                    ForeignWithholdingA = (decimal)view.PayeeJpdaForeignEmploymentIncomeForeignTaxPaid,
                    TaxWithheldA = (decimal)view.PayeeTotalFeiJpdaPaygwAmount
                },
                WorkingHolidayMaker = view.PayeeWorkingHolidayMakerGrossPayment == null && view.PayeeWorkingHolidayMakerPaygwAmount == null ? null : new WorkingHolidayMaker
                {
                    GrossA = (decimal)view.PayeeWorkingHolidayMakerGrossPayment,
                    TaxWithheldA = (decimal)view.PayeeWorkingHolidayMakerPaygwAmount
                },
                PaymentToForeignResident = view.PayeeGrossPaymentsForeignEmployment == null && view.PayeeForeignEmploymentIncomeForeignTaxPaid == null && view.PayeeTotalFeiPaygwAmount == null ? null : new PaymentToForeignResident
                {
                    GrossA = (decimal)view.PayeeGrossPaymentsForeignEmployment,
                    ForeignWithholdingA = (decimal)view.PayeeForeignEmploymentIncomeForeignTaxPaid,
                    TaxWithheldA = (decimal)view.PayeeTotalFeiPaygwAmount
                },
                // Every ETP row needs its payment date and its three amounts.
                EmploymentTerminationPaymentCollection = etps.Count < 1 ? null : etps.Select(etp => new EmploymentTerminationPayment
                {
                    TypeC = etp.EtpCode,
                    PaymentRecordPaymentEffectiveD = (DateTime)etp.PayeeEtpPaymentDate,
                    SuperannuationTaxFreeComponentA = (decimal)etp.PayeeTerminationPaymentTaxFreeComponent,
                    SuperannuationEmploymentTerminationTaxableComponentTotalA = (decimal)etp.PayeeTerminationPaymentTaxableComponent,
                    TaxWithheldA = (decimal)etp.PayeeTotalEtpPaygwAmount
                }).ToArray(),
                UnusedAnnualOrLongServiceLeavePayment = view.PayeeLumpSumPaymentA == null && view.PayeeLumpSumPaymentB == null && view.PayeeLumpSumPaymentD == null && view.PayeeLumpSumPaymentE == null ? null : new UnusedAnnualOrLongServiceLeavePayment
                {
                    LumpSumPaymentA = view.PayeeLumpSumPaymentA == null ? null : new LumpSumPaymentA
                    {
                        LumpSumAC = view.PayeeLumpSumPaymentAType,
                        LumpSumAA = (decimal)view.PayeeLumpSumPaymentA
                    },
                    LumpSumBA = Amount(view.PayeeLumpSumPaymentB),
                    LumpSumBASpecified = view.PayeeLumpSumPaymentB != null,
                    LumpSumDA = Amount(view.PayeeLumpSumPaymentD),
                    LumpSumDASpecified = view.PayeeLumpSumPaymentD != null,
                    LumpSumEA = Amount(view.PayeeLumpSumPaymentE),
                    LumpSumEASpecified = view.PayeeLumpSumPaymentE != null
                },
                AllowanceCollection = allowanceItems.Count < 1 ? null : allowanceItems.Select(allowanceItem => new Allowance
                {
                    TypeC = allowanceItem.AllowanceType,
                    OtherAllowanceTypeDe = allowanceItem.OtherAllowanceType,
                    IndividualNonBusinessEmploymentAllowancesA = (decimal)allowanceItem.PayeeAllowanceAmount
                }).ToArray(),
                DeductionCollection = deductionItems.Count < 1 ? null : deductionItems.Select(deductionItem => new Deduction
                {
                    TypeC = deductionItem.DeductionType,
                    A = (decimal)deductionItem.PayeeDeductionAmount
                }).ToArray(),
                SuperannuationContribution = new SuperannuationContribution
                {
                    OrdinaryTimeEarningsA = Amount(view.OteAmount),
                    OrdinaryTimeEarningsASpecified = view.OteAmount != null,
                    EmployerReportableA = Amount(view.ReportableEmployerSuperContribution),
                    EmployerReportableASpecified = view.ReportableEmployerSuperContribution != null,
                    EmployerContributionsSuperannuationGuaranteeA = Amount(view.SuperGuaranteeAmount),
                    EmployerContributionsSuperannuationGuaranteeASpecified = view.SuperGuaranteeAmount != null
                },
                IncomeFringeBenefitsReportable = view.PayeeRfbTaxableAmount == null && view.PayeeRfbExemptAmount == null ? null : new IncomeFringeBenefitsReportable
                {
                    TaxableIncomeFringeBenefitsReportableA = Amount(view.PayeeRfbTaxableAmount),
                    TaxableIncomeFringeBenefitsReportableASpecified = view.PayeeRfbTaxableAmount != null,
                    ExemptIncomeFringeBenefitsReportableA = Amount(view.PayeeRfbExemptAmount),
                    ExemptIncomeFringeBenefitsReportableASpecified = view.PayeeRfbExemptAmount != null
                }
            };

            // TFND is present when the employment type code or residency status is non-empty, or
            // when the tax-free threshold answer is non-null; an unanswered threshold is then
            // written as false. Example: residency status set and the other two empty or null give
            // a TFND whose threshold indicator is false.
            var tfnd = string.IsNullOrEmpty(view.TfndPayeeEmploymentTypeCode) && string.IsNullOrEmpty(view.TfndPayeeResidencyStatus) && view.TfndPayeeTaxFreeThresholdClaimed == null ? null : new TFND
            {
                PaymentArrangementPaymentBasisC = view.TfndPayeeEmploymentTypeCode,
                ResidencyTaxPurposesPersonStatusC = view.TfndPayeeResidencyStatus,
                TaxOffsetClaimTaxFreeThresholdI = view.TfndPayeeTaxFreeThresholdClaimed ?? false
            };
            // Once one loan indicator is set, all three must be.
            var studentLoan = view.PayeeHelpIndicator == null && view.PayeeTradeSupportLoanIndicator == null && view.PayeeStudentLoanIndicator == null ? null : new StudentLoan
            {
                HigherEducationLoanProgrammeI = (bool)view.PayeeHelpIndicator,
                TradeSupportI = (bool)view.PayeeTradeSupportLoanIndicator,
                StudentFinancialSupplementSchemeI = (bool)view.PayeeStudentLoanIndicator
            };
            // The tax offset block depends only on the senior Australians flag. A variation amount
            // whose flag is null is dropped along with the block, while a flag with no variation
            // amount gives a block whose downward variation is 0 and unflagged.
            var taxOffsetClaim = view.PayeeSeniorAustralianTaxOffsetClaimed == null ? null : new TaxOffsetClaim
            {
                SeniorAustraliansTaxOffsetI = (bool)view.PayeeSeniorAustralianTaxOffsetClaimed,
                DownwardVariationA = Amount(view.PayeeTaxOffsetVariationAmount),
                DownwardVariationASpecified = view.PayeeTaxOffsetVariationAmount != null
            };
            // With onboarding present the declaration date must have a value.
            if (tfnd != null || studentLoan != null || taxOffsetClaim != null)
            {
                // Onboarding is attached only when one of its three parts exists, and the parts
                // that are null stay null inside it. Its declaration always goes with it, and the
                // acceptance indicator falls back to false when the view holds none.
                payee.Onboarding = new Onboarding
                {
                    TFND = tfnd,
                    TaxOffsetClaim = taxOffsetClaim,
                    StudentLoan = studentLoan,
                    Declaration = new Declaration
                    {
                        SignatoryIdentifierT = view.PayeeDeclarerIdentifier,
                        SignatureD = (DateTime)view.PayeeDeclarationDate,
                        StatementAcceptedI = view.PayeeDeclarationAcceptanceIndicator ?? false
                    }
                };
            }

            // Only Payee is set on the returned model; its XML comes from SerializeToString called
            // with typeof(PAYEVNTEMP0003).
            return new PAYEVNTEMP0003 { Payee = payee };
        }

        /// <summary>
        /// Serialises under the given namespace prefixes, indented and without an XML declaration,
        /// so the text can be carried inside the JSON lodgement payload.
        /// </summary>
        public static string SerializeToString(Type type, object value, XmlSerializerNamespaces namespaces)
        {
            // Indent adds line breaks and indentation between elements, which changes the text but
            // not the elements or their values.
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            // The writer is disposed inside the StringWriter's block before ToString is read,
            // because disposing the XmlWriter flushes its buffered output; reading the text
            // earlier could return it incomplete.
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter, settings))
                {
                    // A new XmlSerializer is built for the given type on each call, so value must
                    // be of that type. The namespaces argument sets the prefixes written for the
                    // model's namespaces.
                    new XmlSerializer(type).Serialize(writer, value, namespaces);
                }
                // With the declaration omitted, the returned text starts directly at the root
                // element.
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Turns an optional amount into the decimal written to XML. Null gives 0, which callers
        /// pair with a false Specified flag so it is not written; any other value is converted, so
        /// 12.5 gives 12.5m. The explicit double to decimal conversion throws OverflowException for
        /// NaN, infinities or magnitudes beyond decimal's range.
        /// </summary>
        private static decimal Amount(double? value)
        {
            return value == null ? 0 : (decimal)value;
        }
    }
}
