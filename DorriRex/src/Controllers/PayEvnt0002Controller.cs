/*
 * Reads a stored pay event and its employee rows through NHibernate sessions and turns them into
 * XML payloads: one parent PAYEVNT0002 document, plus one PAYEVNTEMP0002 document per employee. It
 * can also write an error message back onto a pay-event row or an employee row. The constructor
 * builds a session factory from the database context and opens a single session. The manager and
 * both save methods share that session, and Dispose rolls it back if needed and closes it. Each
 * read creates four sibling controllers over the same database context to fetch employee, ETP,
 * allowance and deduction rows, then passes the results to the two static payload builders. It
 * serializes the payloads in one of two styles, depending on the overload used.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;
using System;
using NHibernate;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using ElectronicContact = WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.ElectronicContact;
using Declaration = WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.Declaration;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Holds one open NHibernate session for its lifetime, so instances are meant to be wrapped in
    /// using or disposed explicitly.
    /// </summary>
    public class PayEvnt0002Controller : IDisposable

    {
        /// <summary>
        /// Kept so that the read methods can hand the same context to the sibling controllers they
        /// create.
        /// </summary>
        public readonly ValbedorDbContext ValbedorDbContext;
        /// <summary>
        /// Session factory created from the database context; the single Session below is opened
        /// from it.
        /// </summary>
        public ISessionFactory ValbedorContext;
        /// <summary>
        /// Query helper bound to the shared Session. Dispose sets it to null, so it cannot be used
        /// after disposal.
        /// </summary>
        public PayEvnt0002Manager PayEvnt0002Manager;
        /// <summary>
        /// Shared by the manager and by both save methods, so their work runs on the same
        /// connection and transaction scope.
        /// </summary>
        public readonly ISession Session;

        /// <summary>
        /// Leaves every field null. Dispose copes with this because it checks Session before
        /// touching it, but any read or save call would fail on the null session or manager.
        /// </summary>
        public PayEvnt0002Controller()
        {

        }

        /// <summary>
        /// Order matters here: the factory needs the context, the session needs the factory, and
        /// the manager needs the open session.
        /// </summary>
        public PayEvnt0002Controller(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0002Manager = new PayEvnt0002Manager(Session);

        }
        /// <summary>
        /// Rolls back any transaction still active before closing, so uncommitted work on the
        /// shared session is discarded rather than left pending. Safe to call on an instance built
        /// with the parameterless constructor.
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                // A transaction can still be active here if a caller began one on Session and
                // never committed it.
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            PayEvnt0002Manager = null;

        }
        /// <summary>
        /// Sets the error message on one pay-event row inside its own transaction on the shared
        /// session. If the id matches no row, the update affects zero rows and still commits.
        /// </summary>
        public void SavePayEvnt0002Message(int payEvntId, string message)
        {
            ITransaction tx = this.Session.BeginTransaction();
            try
            {
                // Named parameters bind the message and id as values, so the message text is never
                // spliced into the SQL.
                string sql = "UPDATE [dbo].[_iptblEmployeePayEvnt] SET cErrorMessage = :message WHERE idPayEvnt = :id";
                this.Session.CreateSQLQuery(sql)
                 .SetParameter("message", message)
                 .SetParameter("id", payEvntId)
                 .ExecuteUpdate();
                // The IsActive check skips Commit when the transaction is no longer active.
                if (tx.IsActive)
                {
                    tx.Commit();
                }
            }
            catch (Exception)
            {
                // Rolls back only if the transaction is still open, then rethrows with the
                // original stack trace so the caller sees the real failure.
                if (tx.IsActive)
                {
                    tx.Rollback();
                }
                throw;
            }
        }

        /// <summary>
        /// Same pattern as SavePayEvnt0002Message, but it targets one employee row of a pay event
        /// by its own id.
        /// </summary>
        public void SavePayEvntEmp0002Message(int payEvntEmpId, string message)
        {
            ITransaction tx = this.Session.BeginTransaction();
            try
            {
                string sql = "UPDATE [dbo].[_iptblEmployeePayEvntEmp] SET cErrorMessage = :message WHERE idPayEvntEmp = :id";
                this.Session.CreateSQLQuery(sql)
                 .SetParameter("message", message)
                 .SetParameter("id", payEvntEmpId)
                 .ExecuteUpdate();
                if (tx.IsActive)
                {
                    tx.Commit();
                }

            }
            catch (Exception)
            {
                if (tx.IsActive)
                {
                    tx.Rollback();
                }
                throw;
            }
        }
        /// <summary>
        /// Thin pass-through to the manager. The returned view is the input to
        /// GeneratePayEvntPayloadDb.
        /// </summary>
        public PayEvnt0002View GetPayEvnt0002Details(int idPayEvnt)
        {
            return PayEvnt0002Manager.GetPayEvnt0002Details(idPayEvnt);
        }

        /// <summary>
        /// Builds the parent XML once, then one child XML per employee, in the order the employee
        /// list is returned. This overload serializes with the namespace sets supplied by the
        /// payload namespace classes, and the output keeps the XML declaration.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, out string parentXml, out List<string> childXmls)
        {
            // Created before the try so that the list exists even when the employee list is empty;
            // in that case childXmls comes back empty and only parentXml is filled.
            childXmls = new List<string>();

            // Each sibling controller is built from the same database context, so each opens its
            // own session separately from this instance's Session.
            var payEvntEmpController = new PayEvnt0002EmpController(ValbedorDbContext);
            var payEvntEmpEtpController = new PayEvnt0002EmpEtpController(ValbedorDbContext);
            var payEvntEmpAllowanceItemController = new PayEvnt0002EmpAllowanceItemController(ValbedorDbContext);
            var payEvntEmpDeductionItemController = new PayEvnt0002EmpDeductionItemController(ValbedorDbContext);
            try
            {
                // The parent payload is serialized before any employee data is fetched. An error
                // in the parent view therefore stops the whole read before any child work starts.
                var payEvnt = GeneratePayEvntPayloadDb(GetPayEvnt0002Details(PayEventID));
                parentXml = SerialiseXmlToString(typeof(PAYEVNT0002), payEvnt, PAYEVNT0002NameSpaces.GetNameSpaces());
                var empList = payEvntEmpController.GetPayEvnt0002EmpList(PayEventID);
                // For each employee, its ETP, deduction and allowance lists are fetched by the
                // employee's id and passed together to the static builder.
                foreach (var emp in empList)
                {
                    var etps = payEvntEmpEtpController.GetPayEvnt0002EmpEtpList(emp.idPayEvntEmp);
                    var dedItems = payEvntEmpDeductionItemController.GetPayEvnt0002EmpDeductionItemList(emp.idPayEvntEmp);
                    var alowanceItems = payEvntEmpAllowanceItemController.GetPayEvnt0002EmpAllowanceItemList(emp.idPayEvntEmp);
                    var payEvntEmp = GeneratePayEvntEmpPayloadDb(emp, etps, alowanceItems, dedItems);
                    childXmls.Add(SerialiseXmlToString(typeof(PAYEVNTEMP0002), payEvntEmp, PAYEVNTEMP0002NameSpaces.GetNameSpaces()));
                }
            }
            finally
            {
                payEvntEmpController.Dispose();
                payEvntEmpEtpController.Dispose();
                payEvntEmpAllowanceItemController.Dispose();
                payEvntEmpDeductionItemController.Dispose();
            }
        }


        /// <summary>
        /// Same flow as the other overload, but it uses SerializeToString, which gives indented
        /// output with no declaration and no namespace attributes. It also returns the employee
        /// ids. PayEvntEmpIDs[i] is the id of the employee whose XML is childXmls[i], for example
        /// to pass to SavePayEvntEmp0002Message.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, out string parentXml, out List<string> childXmls, out List<int> PayEvntEmpIDs)
        {
            childXmls = new List<string>();
            PayEvntEmpIDs = new List<int>();
            var payEvntEmpController = new PayEvnt0002EmpController(ValbedorDbContext);
            var payEvntEmpEtpController = new PayEvnt0002EmpEtpController(ValbedorDbContext);
            var payEvntEmpAllowanceItemController = new PayEvnt0002EmpAllowanceItemController(ValbedorDbContext);
            var payEvntEmpDeductionItemController = new PayEvnt0002EmpDeductionItemController(ValbedorDbContext);
            try
            {
                var payEvnt = GeneratePayEvntPayloadDb(GetPayEvnt0002Details(PayEventID));
                parentXml = SerializeToString(payEvnt);
                var empList = payEvntEmpController.GetPayEvnt0002EmpList(PayEventID);
                foreach (var emp in empList)
                {
                    // The id is added before the employee's payload is built, so the two lists
                    // stay aligned index by index.
                    PayEvntEmpIDs.Add(emp.idPayEvntEmp);
                    var etps = payEvntEmpEtpController.GetPayEvnt0002EmpEtpList(emp.idPayEvntEmp);
                    var dedItems = payEvntEmpDeductionItemController.GetPayEvnt0002EmpDeductionItemList(emp.idPayEvntEmp);
                    var alowanceItems = payEvntEmpAllowanceItemController.GetPayEvnt0002EmpAllowanceItemList(emp.idPayEvntEmp);
                    var payEvntEmp = GeneratePayEvntEmpPayloadDb(emp, etps, alowanceItems, dedItems);
                    childXmls.Add(SerializeToString(payEvntEmp));
                }
            }
            finally
            {
                payEvntEmpController.Dispose();
                payEvntEmpEtpController.Dispose();
                payEvntEmpAllowanceItemController.Dispose();
                payEvntEmpDeductionItemController.Dispose();
            }
            }
        /// <summary>
        /// Writes through a StringWriter, which reports UTF-16. The XML declaration the serializer
        /// emits therefore names that encoding, whatever encoding the string is later sent in.
        /// </summary>
        private string SerialiseXmlToString(Type type, object o, XmlSerializerNamespaces ns)
        {
            var stringWriter = new StringWriter();
            // The serializer is built from the declared type passed in, not from the object's
            // runtime type.
            var serialize = new XmlSerializer(type);
            serialize.Serialize(stringWriter, o, ns);
            return stringWriter.ToString();

        }

        /// <summary>
        /// Uses the runtime type of value to pick the serializer, so value must not be null.
        /// </summary>
        public string SerializeToString(object value)
        {
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            
            XmlSerializer xmlSerializer = new XmlSerializer(value.GetType());
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            // With the declaration omitted and indentation on, the result is a bare,
            // pretty-printed element tree.
            settings.OmitXmlDeclaration = true;
            
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter,settings))
                {
                    xmlSerializer.Serialize(writer, value,ns);
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Maps a pay-event view onto the parent payload object. The reporting-party block, payroll
        /// block and declaration are always built. The intermediary block is added only when an
        /// agent ABN is present.
        /// </summary>
        public static PAYEVNT0002 GeneratePayEvntPayloadDb(PayEvnt0002View payEvntView)
        {
             // The reporting party's income tax totals block is left out only when both totals are
             // null. If either one is set, both are cast to decimal, so both must then be present.
             // The reporting-party declaration always carries the same fixed signatory identifier,
             // is marked accepted, and is dated with the local time at which this method runs.
             var payEvnt0002 = new PAYEVNT0002 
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
                        IncomeTaxAndRemuneration = payEvntView.PayerTotalPaygwAmount == null && payEvntView.PayerTotalGrossPayments == null ? null :new IncomeTaxAndRemuneration
                        {
                            PayAsYouGoWithholdingTaxWithheldA = (decimal)payEvntView.PayerTotalPaygwAmount,
                            TotalGrossPaymentsWithholdingA = (decimal)payEvntView.PayerTotalGrossPayments
                        }
                    },
                    Declaration = new WebApiViewModels.SbrViewModels.Ato.PayEvnt.Declaration
                    {
                        SignatoryIdentifierT = "Pat Q",
                        SignatureD = DateTime.Now,
                        StatementAcceptedI = true
                    }
            },
            Int = (inoe(payEvntView.IntRegisteredAgentAbn))? null: new Int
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
            // The intermediary block is chosen by the agent ABN alone. An empty ABN drops the
            // block even if other agent fields are filled, while a present ABN builds it from
            // whatever the other agent fields hold, including nulls.
            return payEvnt0002;
        }

        /// <summary>
        /// True for null or the empty string only. A value made only of spaces counts as present,
        /// so it would keep a block that depends on it.
        /// </summary>
        private static bool inoe(string str)
        {
           return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Builds one employee payload from the employee view plus that employee's ETP, allowance
        /// and deduction lists. None of the lists may be null, because each one's Count is read.
        /// Optional blocks follow one pattern: a block is null when all of its source values are
        /// null, and inside a block an optional amount is written as 0 with its Specified flag set
        /// to false, so the serializer leaves its element out.
        /// </summary>
        public static PAYEVNTEMP0002 GeneratePayEvntEmpPayloadDb(PayEvnt0002EmpView payEvntEmpView, List<PayEvnt0002EmpEtpView> etps, List<PayEvnt0002EmpAllowanceItemView> allowanceItems, List<PayEvnt0002EmpDeductionItemView> deductionItems)
        {
            var PayEvnt = new PAYEVNTEMP0002();
            PayEvnt.Payee = new Payee();
             PayEvnt.Payee.Identifiers = new Identifiers
            {
                TaxFileNumberId = payEvntEmpView.PayeeTFN,
                AustralianBusinessNumberId = payEvntEmpView.ContractorABN,
                EmploymentPayrollNumberId = payEvntEmpView.PayeePayrollID
            };
            PayEvnt.Payee.PersonNameDetails = new PersonNameDetails
            {
                FamilyNameT = payEvntEmpView.PayeeFamilyName,
                GivenNameT = payEvntEmpView.PayeeFirstName,
                OtherGivenNameT = payEvntEmpView.PayeeOtherName
            };
            // Day and month are always flagged as specified, so they are always written; the year
            // has no such flag here.
            PayEvnt.Payee.PersonDemographicDetails = new PersonDemographicDetails
            {
                BirthDm = payEvntEmpView.PayeeDayofBirth,
                BirthDmSpecified = true,
                BirthM = payEvntEmpView.PayeeMonthofBirth,
                BirthMSpecified = true,
                BirthY = payEvntEmpView.PayeeYearofBirth
            };
            PayEvnt.Payee.AddressDetails = new AddressDetails
            {
                Line1T = payEvntEmpView.PayeeAddressLine1,
                Line2T = payEvntEmpView.PayeeAddressLine2,
                LocalityNameT = payEvntEmpView.PayeeSuburbOrTown,
                StateOrTerritoryC = payEvntEmpView.PayeeStateOrTerritory,
                PostcodeT = payEvntEmpView.PayeePostcode,
                CountryC = payEvntEmpView.PayeeCountryCode
            };
            // Contact details are dropped only when both email and phone are null or empty. With
            // only one present, the other is carried as it is.
            PayEvnt.Payee.ElectronicContact = (inoe(payEvntEmpView.PayeeEmailAddress) && inoe(payEvntEmpView.PayeePhoneNumber)) ? null : new ElectronicContact
            {
                ElectronicMailAddressT = payEvntEmpView.PayeeEmailAddress,
                TelephoneMinimalN = payEvntEmpView.PayeePhoneNumber
            };
            // The employer conditions block is omitted only when both dates are null. A null
            // commencement date is left out by its Specified flag.
            PayEvnt.Payee.EmployerConditions = (payEvntEmpView.PayeeCommencementDate == null && payEvntEmpView.PayeeCessationDate == null) ? null : new EmployerConditions
            {
                EmploymentStartD = payEvntEmpView.PayeeCommencementDate.GetValueOrDefault(),
                EmploymentStartDSpecified = (payEvntEmpView.PayeeCommencementDate == null) ? false : true
            };
            // Runs after the block above is created. Whenever a cessation date exists, that block
            // is non-null, so setting the end date here cannot hit a null block.
            if (payEvntEmpView.PayeeCessationDate != null)
            {
                PayEvnt.Payee.EmployerConditions.EmploymentEndD = (DateTime)payEvntEmpView.PayeeCessationDate;
                PayEvnt.Payee.EmployerConditions.EmploymentEndDSpecified = true;
            }

            // The withholding container and its payroll period are always created, because every
            // other amount block hangs off them.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding = new RemunerationIncomeTaxPayAsYouGoWithholding();
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.PayrollPeriod = new PayrollPeriod
            {
                StartD = payEvntEmpView.PeriodStartDate,
                EndD = payEvntEmpView.PeriodEndDate,
                PayrollEventFinalI = payEvntEmpView.FinalEventIndicator
            };
            // Built when any one of the four amounts is set. CDEP and exempt foreign income are
            // optional, with Specified flags. Gross and tax withheld are cast directly, so they
            // must be present whenever any of the four is set.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.IndividualNonBusiness = (payEvntEmpView.InbPayeeGrossPayments == null && payEvntEmpView.InbPayeeCdepPaymentAmount == null && payEvntEmpView.InbPayeeTotalInbPaygwAmount == null && payEvntEmpView.InbPayeeExemptForeignIncomeAmount == null) ? null : new IndividualNonBusiness
            {
                GrossA = (decimal)payEvntEmpView.InbPayeeGrossPayments,
                CommunityDevelopmentEmploymentProjectA = (payEvntEmpView.InbPayeeCdepPaymentAmount == null) ? 0 : (decimal)payEvntEmpView.InbPayeeCdepPaymentAmount,
                CommunityDevelopmentEmploymentProjectASpecified = (payEvntEmpView.InbPayeeCdepPaymentAmount == null) ? false : true,
                TaxWithheldA = (decimal)payEvntEmpView.InbPayeeTotalInbPaygwAmount,
                ExemptForeignEmploymentIncomeA = (payEvntEmpView.InbPayeeExemptForeignIncomeAmount == null) ? 0 : (decimal)payEvntEmpView.InbPayeeExemptForeignIncomeAmount,
                ExemptForeignEmploymentIncomeASpecified = (payEvntEmpView.InbPayeeExemptForeignIncomeAmount == null) ? false : true
            };
            // The voluntary agreement, labour hire, regulation-specified and working holiday maker
            // blocks below follow the same pairing. Each block exists if either its gross or its
            // withheld amount is set, and both amounts are then cast, so they must arrive
            // together.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.VoluntaryAgreement = (payEvntEmpView.PayeeVoluntaryAgreementGrossPayment == null && payEvntEmpView.PayeeTotalVoluntaryAgreementPaygwAmount == null) ? null : new VoluntaryAgreement
            {
                GrossA = (decimal)payEvntEmpView.PayeeVoluntaryAgreementGrossPayment,
                TaxWithheldA = (decimal)payEvntEmpView.PayeeTotalVoluntaryAgreementPaygwAmount
            };
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.LabourHireArrangementPayment = (payEvntEmpView.PsiPayeeLabourHireGrossPayment == null && payEvntEmpView.PsiPayeeTotalLabourHirePaygwAmount == null) ? null : new LabourHireArrangementPayment
            {
                GrossA = (decimal)payEvntEmpView.PsiPayeeLabourHireGrossPayment,
                TaxWithheldA = (decimal)payEvntEmpView.PsiPayeeTotalLabourHirePaygwAmount
            };
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.SpecifiedByRegulationPayment = (payEvntEmpView.PayeeOtherSpecifiedGrossPayments == null && payEvntEmpView.PayeeTotalOtherSpecifiedPaymentsPaygwAmount == null) ? null : new SpecifiedByRegulationPayment
            {
                GrossA = (decimal)payEvntEmpView.PayeeOtherSpecifiedGrossPayments,
                TaxWithheldA = (decimal)payEvntEmpView.PayeeTotalOtherSpecifiedPaymentsPaygwAmount
            };
            // Built when any of its three amounts is set; all three are then cast, so all three
            // are needed together.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.JointPetroleumDevelopmentAreaPayment = (payEvntEmpView.PayeeJpdaForeignEmploymentIncomeGrossAmount == null && payEvntEmpView.PayeeTotalFeiJpdaPaygwAmount == null && payEvntEmpView.PayeeJpdaForeignEmploymentIncomeForeignTaxPaid == null) ? null : new JointPetroleumDevelopmentAreaPayment
            {
                A = (decimal)payEvntEmpView.PayeeJpdaForeignEmploymentIncomeGrossAmount,
                ForeignWithholdingA = (decimal)payEvntEmpView.PayeeJpdaForeignEmploymentIncomeForeignTaxPaid,
                TaxWithheldA = (decimal)payEvntEmpView.PayeeTotalFeiJpdaPaygwAmount
            };
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.WorkingHolidayMaker = (payEvntEmpView.PayeeWorkingHolidayMakerGrossPayment == null && payEvntEmpView.PayeeWorkingHolidayMakerPaygwAmount == null) ? null : new WorkingHolidayMaker
            {
                GrossA = (decimal)payEvntEmpView.PayeeWorkingHolidayMakerGrossPayment,
                TaxWithheldA = (decimal)payEvntEmpView.PayeeWorkingHolidayMakerPaygwAmount
            };
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.PaymentToForeignResident = (payEvntEmpView.PayeeTotalFeiPaygwAmount == null && payEvntEmpView.PayeeForeignEmploymentIncomeForeignTaxPaid == null && payEvntEmpView.PayeeTotalFeiJpdaPaygwAmount == null) ? null : new PaymentToForeignResident
            {
                GrossA = (decimal)payEvntEmpView.PayeeTotalFeiPaygwAmount,
                ForeignWithholdingA = (decimal)payEvntEmpView.PayeeForeignEmploymentIncomeForeignTaxPaid,
                TaxWithheldA = (decimal)payEvntEmpView.PayeeTotalFeiJpdaPaygwAmount
            };
            // The array is sized to the list; an empty list gives null, so no empty collection
            // element is written. For two ETP rows, the array has length 2 and the loop fills
            // indexes 0 and 1 in list order.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.EmploymentTerminationPaymentCollection = etps.Count < 1 ? null : new EmploymentTerminationPayment[etps.Count];

            // A single counter is reused by the ETP, allowance and deduction loops, so it must be
            // reset to zero before each one.
            var i = 0;

            foreach (var etp in etps)
            {
                // The payment date and all three amounts are cast, so each ETP row must carry all
                // of them.
                PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.EmploymentTerminationPaymentCollection[i] = new EmploymentTerminationPayment
                {
                    TypeC = etp.EtpCode,
                    PaymentRecordPaymentEffectiveD = (DateTime)etp.PayeeEtpPaymentDate,
                    SuperannuationTaxFreeComponentA = (decimal)etp.PayeeTerminationPaymentTaxFreeComponent,
                    SuperannuationEmploymentTerminationTaxableComponentTotalA = (decimal)etp.PayeeTerminationPaymentTaxableComponent,
                    TaxWithheldA = (decimal)etp.PayeeTotalEtpPaygwAmount
                };
                ++i;
            }

            // Built when any of lump sums A, B, D or E is set. A is its own nested element with a
            // type code and exists only when its amount does; B, D and E are flat optional amounts
            // controlled by their Specified flags.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.UnusedAnnualOrLongServiceLeavePayment = (payEvntEmpView.PayeeLumpSumPaymentA == null && payEvntEmpView.PayeeLumpSumPaymentB == null && payEvntEmpView.PayeeLumpSumPaymentD == null && payEvntEmpView.PayeeLumpSumPaymentE == null) ? null : new UnusedAnnualOrLongServiceLeavePayment
            {
                LumpSumPaymentA = (payEvntEmpView.PayeeLumpSumPaymentA == null) ? null : new LumpSumPaymentA
                {
                    LumpSumAC = payEvntEmpView.PayeeLumpSumPaymentAType,
                    LumpSumAA = (decimal)payEvntEmpView.PayeeLumpSumPaymentA
                },
                LumpSumBA = ((payEvntEmpView.PayeeLumpSumPaymentB == null)) ? 0 : (decimal)payEvntEmpView.PayeeLumpSumPaymentB,
                LumpSumBASpecified = ((payEvntEmpView.PayeeLumpSumPaymentB == null)) ? false : true,
                LumpSumDA = ((payEvntEmpView.PayeeLumpSumPaymentD == null)) ? 0 : (decimal)payEvntEmpView.PayeeLumpSumPaymentD,
                LumpSumDASpecified = ((payEvntEmpView.PayeeLumpSumPaymentD == null)) ? false : true,
                LumpSumEA = ((payEvntEmpView.PayeeLumpSumPaymentE == null)) ? 0 : (decimal)payEvntEmpView.PayeeLumpSumPaymentE,
                LumpSumEASpecified = ((payEvntEmpView.PayeeLumpSumPaymentE == null)) ? false : true
            };

            // Same sizing rule as the ETP array: null for no items, otherwise one slot per
            // allowance row, in list order.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.AllowanceCollection = allowanceItems.Count < 1 ? null : new Allowance[allowanceItems.Count];
            
            // Reset so the allowance loop writes from index 0 rather than continuing after the
            // last ETP index.
            i = 0;
            foreach (var allowanceItem in allowanceItems)
            {
                // Each allowance amount is cast, so every row must have one. The other-type
                // description is copied as it is.
                PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.AllowanceCollection[i] = new Allowance
                {
                    TypeC = allowanceItem.AllowanceType,
                    OtherAllowanceTypeDe = allowanceItem.OtherAllowanceType,
                    IndividualNonBusinessEmploymentAllowancesA = (decimal)allowanceItem.PayeeAllowanceAmount
                };
                ++i;
            }
            // One slot per deduction row, or null when there are none.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.DeductionCollection = deductionItems.Count < 1 ? null : new Deduction[deductionItems.Count];
            
            // Reset again before the deduction loop, for the same reason as the allowance loop.
            i = 0;
            foreach (var deductionItem in deductionItems)
            {
                PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.DeductionCollection[i] = new Deduction
                {                
                    TypeC = deductionItem.DeductionType,
                    A = (decimal)deductionItem.PayeeDeductionAmount
                };
                ++i;
            }
            // This block is always emitted. OTE and RESC are written as 0 with Specified false
            // when null, so their elements are left out; a null SG amount is written as 0.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.SuperannuationContribution = new SuperannuationContribution
            {
                OrdinaryTimeEarningsA = (payEvntEmpView.OteAmount == null) ? 0 : (decimal)payEvntEmpView.OteAmount,
                OrdinaryTimeEarningsASpecified = (payEvntEmpView.OteAmount == null) ? false : true,
                EmployerReportableA = (payEvntEmpView.ReportableEmployerSuperContribution == null) ? 0 : (decimal)payEvntEmpView.ReportableEmployerSuperContribution,
                EmployerReportableASpecified = (payEvntEmpView.ReportableEmployerSuperContribution == null) ? false : true,
                EmployerContributionsSuperannuationGuaranteeA = (payEvntEmpView.SuperGuaranteeAmount == null) ? 0 : (decimal)payEvntEmpView.SuperGuaranteeAmount,
                EmployerContributionsSuperannuationGuaranteeASpecified = true
            };
            // Built when either fringe-benefit amount is set; each amount is then optional through
            // its own Specified flag.
            PayEvnt.Payee.RemunerationIncomeTaxPayAsYouGoWithholding.IncomeFringeBenefitsReportable = (payEvntEmpView.PayeeRfbTaxableAmount == null && payEvntEmpView.PayeeRfbExemptAmount == null) ? null : new IncomeFringeBenefitsReportable
            {
                TaxableIncomeFringeBenefitsReportableA = ((payEvntEmpView.PayeeRfbTaxableAmount == null)) ? 0 : (decimal?)payEvntEmpView.PayeeRfbTaxableAmount,
                TaxableIncomeFringeBenefitsReportableASpecified = ((payEvntEmpView.PayeeRfbTaxableAmount == null)) ? false : true,
                ExemptIncomeFringeBenefitsReportableA = ((payEvntEmpView.PayeeRfbExemptAmount == null)) ? 0 : (decimal?)payEvntEmpView.PayeeRfbExemptAmount,
                ExemptIncomeFringeBenefitsReportableASpecified = ((payEvntEmpView.PayeeRfbExemptAmount == null)) ? false : true
            };
            // Built when any of employment type, residency status or the tax-free-threshold claim
            // is present; a missing threshold claim is written as false.
            var tfnd = (inoe(payEvntEmpView.TfndPayeeEmploymentTypeCode) && inoe(payEvntEmpView.TfndPayeeResidencyStatus) && payEvntEmpView.TfndPayeeTaxFreeThresholdClaimed == null) ? null : new TFND
            {
                PaymentArrangementPaymentBasisC = (payEvntEmpView.TfndPayeeEmploymentTypeCode),
                ResidencyTaxPurposesPersonStatusC = (payEvntEmpView.TfndPayeeResidencyStatus),
                TaxOffsetClaimTaxFreeThresholdI = ((payEvntEmpView.TfndPayeeTaxFreeThresholdClaimed == null)) ? false : (bool)payEvntEmpView.TfndPayeeTaxFreeThresholdClaimed
            };
            // Built when any of the three loan indicators is set. Each indicator is cast to bool,
            // so all three must be present whenever one of them is.
            var studentLoan = payEvntEmpView.PayeeHelpIndicator == null && payEvntEmpView.PayeeTradeSupportLoanIndicator == null && payEvntEmpView.PayeeStudentLoanIndicator == null ? null : new StudentLoan
            {
                HigherEducationLoanProgrammeI = (bool)payEvntEmpView.PayeeHelpIndicator,
                TradeSupportI = (bool)payEvntEmpView.PayeeTradeSupportLoanIndicator,
                StudentFinancialSupplementSchemeI = (bool)payEvntEmpView.PayeeStudentLoanIndicator
            };
            // Depends only on the senior offset flag. If that flag is null, no tax offset block is
            // built even when a variation amount exists; otherwise the variation amount is
            // optional.
            var taxOffsetClaim = (payEvntEmpView.PayeeSeniorAustralianTaxOffsetClaimed == null) ? null : new TaxOffsetClaim
            {
                SeniorAustraliansTaxOffsetI = (bool)payEvntEmpView.PayeeSeniorAustralianTaxOffsetClaimed,
                DownwardVariationA = (payEvntEmpView.PayeeTaxOffsetVariationAmount == null) ? 0 : (decimal)payEvntEmpView.PayeeTaxOffsetVariationAmount,
                DownwardVariationASpecified = (payEvntEmpView.PayeeTaxOffsetVariationAmount == null) ? false : true
            };
            // The onboarding block and its declaration exist together, and only when at least one
            // of the TFN declaration, student loan or tax offset blocks was built.
            var hasOnboarding = tfnd != null || studentLoan != null || taxOffsetClaim != null;
            // When onboarding exists, the declaration date is cast, so it must be present. A
            // missing acceptance indicator is written as false.
            var declaration = !hasOnboarding ? null : new Declaration
            {
                SignatoryIdentifierT = payEvntEmpView.PayeeDeclarerIdentifier,
                SignatureD = (DateTime)payEvntEmpView.PayeeDeclarationDate,
                StatementAcceptedI = (payEvntEmpView.PayeeDeclarationAcceptanceIndicator == null) ? false : (bool)payEvntEmpView.PayeeDeclarationAcceptanceIndicator
            };
            // Assembled from the three sub-blocks. Any of them can be null here as long as at
            // least one is not.
            PayEvnt.Payee.Onboarding = !hasOnboarding ? null : new Onboarding
            {
                TFND = tfnd,
                TaxOffsetClaim = taxOffsetClaim,
                StudentLoan = studentLoan,
                Declaration = declaration
            };
            // The returned object is ready for either serialization path used by the read methods.
            return PayEvnt;
        }

    }
}
