using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;
using WebApiViewModels.Utils;
using Xunit;

namespace Tests
{
    public class SbrViewModelsTests
    {
        [Fact]
        public void EverySbrServiceTypeCarriesTheDescriptionTheLodgementReads()
        {
            // The lodgement reads the Description of every service type it sends before it sends.
            foreach (SbrEnums.SbrServiceTypes serviceType in Enum.GetValues(typeof(SbrEnums.SbrServiceTypes)))
            {
                var attributes = typeof(SbrEnums.SbrServiceTypes).GetMember(serviceType.ToString())[0]
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);
                Assert.NotEmpty(((DescriptionAttribute)attributes[0]).Description);
            }
        }

        [Fact]
        public void EmployeePayEventIsWrittenUnderTheTnsRootAndLeavesOutUnspecifiedAmounts()
        {
            var payEvntEmp = new PAYEVNTEMP0002
            {
                Payee = new Payee
                {
                    Identifiers = new Identifiers { EmploymentPayrollNumberId = "E001" },
                    RemunerationIncomeTaxPayAsYouGoWithholding = new RemunerationIncomeTaxPayAsYouGoWithholding
                    {
                        SuperannuationContribution = new SuperannuationContribution
                        {
                            OrdinaryTimeEarningsA = 0,
                            OrdinaryTimeEarningsASpecified = false,
                            EmployerContributionsSuperannuationGuaranteeA = 100m,
                            EmployerContributionsSuperannuationGuaranteeASpecified = true
                        }
                    }
                }
            };

            var writer = new StringWriter();
            new XmlSerializer(typeof(PAYEVNTEMP0002)).Serialize(writer, payEvntEmp, PAYEVNTEMP0002NameSpaces.GetNameSpaces());
            var xml = writer.ToString();

            Assert.Contains("<tns:PAYEVNTEMP xmlns:", xml);
            Assert.Contains("xmlns:tns=\"http://www.sbr.gov.au/ato/payevntemp\"", xml);
            Assert.Contains("<tns:EmploymentPayrollNumberId>E001</tns:EmploymentPayrollNumberId>", xml);
            Assert.Contains("<tns:EmployerContributionsSuperannuationGuaranteeA>100</tns:EmployerContributionsSuperannuationGuaranteeA>", xml);
            Assert.DoesNotContain("OrdinaryTimeEarningsA", xml);
        }
    }
}
