/*
 * Guards two things the lodgement depends on. Every SbrServiceTypes value must carry a non-empty
 * Description attribute, and the 0002 employee pay event built by PayEvnt0002Controller must
 * serialise under the tns root with only the fields that were set. The pay event is checked as
 * plain text for two employees: one with a super guarantee amount, and one with a cessation date.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DorriRex.Controllers;
using SbrConnectUtilsLib;
using WebApiViewModels.SbrViewModels;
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
                // GetMember finds the enum field by name; attributes[0] throws if a value has no
                // Description, so a missing attribute also fails the test.
                var attributes = typeof(SbrEnums.SbrServiceTypes).GetMember(serviceType.ToString())[0]
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);
                Assert.NotEmpty(((DescriptionAttribute)attributes[0]).Description);
            }
        }

        [Fact]
        public void EmployeePayEventIsWrittenUnderTheTnsRootAndLeavesOutUnspecifiedAmounts()
        {
            // As WePayEvnt0002Controller builds and writes an employee of the Access file.
            var payEvntEmp = PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(new PayEvnt0002EmpView { PayeePayrollID = "E001", SuperGuaranteeAmount = 95.5 },
                new List<PayEvnt0002EmpEtpView>(), new List<PayEvnt0002EmpAllowanceItemView>(), new List<PayEvnt0002EmpDeductionItemView>());
            var xml = SbrUtils.SerializeToString(typeof(PAYEVNTEMP0002), payEvntEmp, PAYEVNTEMP0002NameSpaces.GetNameSpaces());

            // The root carries the tns prefix and declares the payevntemp namespace for it.
            Assert.Contains("<tns:PAYEVNTEMP xmlns:", xml);
            Assert.Contains("xmlns:tns=\"http://www.sbr.gov.au/ato/payevntemp\"", xml);
            Assert.Contains("<tns:EmploymentPayrollNumberId>E001</tns:EmploymentPayrollNumberId>", xml);
            // 95.5 is written exactly; OrdinaryTimeEarningsA was never set and must not appear.
            Assert.Contains("<tns:EmployerContributionsSuperannuationGuaranteeA>95.5</tns:EmployerContributionsSuperannuationGuaranteeA>", xml);
            Assert.DoesNotContain("OrdinaryTimeEarningsA", xml);

            // A ceased employee whose commencement date is not reported.
            payEvntEmp = PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(new PayEvnt0002EmpView { PayeePayrollID = "E002", PayeeCessationDate = new DateTime(2026, 3, 31) },
                new List<PayEvnt0002EmpEtpView>(), new List<PayEvnt0002EmpAllowanceItemView>(), new List<PayEvnt0002EmpDeductionItemView>());
            xml = SbrUtils.SerializeToString(typeof(PAYEVNTEMP0002), payEvntEmp, PAYEVNTEMP0002NameSpaces.GetNameSpaces());
            // The end date is written as a plain date, and the unset start date leaves no element
            // at all.
            Assert.Contains("<tns:EmploymentEndD>2026-03-31</tns:EmploymentEndD>", xml);
            Assert.DoesNotContain("EmploymentStartD", xml);
        }
    }
}
