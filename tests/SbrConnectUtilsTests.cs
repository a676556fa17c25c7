/*
 * Checks the gateway helpers of SbrConnectUtilsLib. It covers AagCrypt's encryption round trip and
 * hashing, and the lodge payload JSON from AagPayloadHelper. It also covers how a batch query
 * reply splits into employer and employee errors, the gateway-to-header status map, and the XML
 * SbrUtils writes for the 0003 pay event views. Each test builds its input inline and asserts on
 * the returned text, parsed JSON or parsed XML, so no test depends on another or on a running
 * gateway.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SbrConnectUtilsLib;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;
using WebApiViewModels.Utils;
using Xunit;

namespace Tests
{
    public class SbrConnectUtilsTests
    {
        [Fact]
        public void TokenRoundTripsAndForeignTextIsRefused()
        {
            // A fixed three-part token; only its round trip matters here, not its content.
            var token = "eyJhbGciOiJub25lIn0.eyJleHAiOjE3MDAwMDAwMDB9.";
            var stored = AagCrypt.EncryptAndBase64(token);

            // The stored form must not contain the token's leading characters, so it is more than
            // Base64 of the plain token.
            Assert.DoesNotContain("eyJ", stored);
            Assert.Equal(token, AagCrypt.Base64AndDecrypt(stored));
            // Empty input comes back empty instead of throwing.
            Assert.Equal("", AagCrypt.Base64AndDecrypt(""));
            // Valid Base64 that was never encrypted must be refused with CryptographicException,
            // not returned as text.
            var foreign = Convert.ToBase64String(Encoding.UTF8.GetBytes("a token stored by someone else, in clear"));
            Assert.Throws<CryptographicException>(() => AagCrypt.Base64AndDecrypt(foreign));
            var tampered = Convert.FromBase64String(stored);
            // Flipping the lowest bit of byte 20 must also make decryption throw, so an altered
            // stored value never decrypts to other text.
            tampered[20] ^= 1;
            Assert.Throws<CryptographicException>(() => AagCrypt.Base64AndDecrypt(Convert.ToBase64String(tampered)));
        }

        [Fact]
        public void Id4IsSentAsItsSha256Hex()
        {
            // HashAndHex returns the SHA-256 digest of "abc" as 64 lowercase hex characters, the
            // form in which id4 is sent.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", AagCrypt.HashAndHex("abc"));
        }

        [Fact]
        public void LodgePayloadCarriesEveryArgument()
        {
            // Arguments in order: pay event XML, employee XMLs, document id 77, their locations 12
            // and 13, year, function, software name, vendor, version, product id, subscription id,
            // then identifier type and value.
            var json = AagPayloadHelper.CreateLodgePayload("<payevnt/>", new List<string> { "<emp1/>", "<emp2/>" }, 77,
                new List<int> { 12, 13 }, 2020, "Update", "Payroll", "Vendor", "5.1", "P9", "SUB-1", "ABN", "51824753556");

            var payload = JObject.Parse(json);
            // The integer document id comes out as a JSON string, while financialYear stays a
            // number.
            Assert.Equal("77", (string)payload["documentId"]);
            Assert.Equal(2020, (int)payload["financialYear"]);
            Assert.Equal("Update", (string)payload["functionId"]);
            Assert.Equal("Payroll", (string)payload["software"]["name"]);
            Assert.Equal("Vendor", (string)payload["software"]["vendor"]);
            Assert.Equal("5.1", (string)payload["software"]["version"]);
            Assert.Equal("P9", (string)payload["software"]["productId"]);
            Assert.Equal("SUB-1", (string)payload["software"]["subscriptionId"]);
            Assert.Equal("ABN", (string)payload["agencyIdentifier"]["type"]);
            Assert.Equal("51824753556", (string)payload["agencyIdentifier"]["value"]);
            Assert.Equal("<payevnt/>", (string)payload["payEvnt"]);
            // Employee entries keep list order: the second XML is paired with the second location,
            // 13, written as a string.
            Assert.Equal("13", (string)payload["payEvntEmps"][1]["location"]);
            Assert.Equal("<emp2/>", (string)payload["payEvntEmps"][1]["payEvntEmp"]);
        }

        [Fact]
        public void QueryReplySplitsEmployeeMessagesByLocation()
        {
            // The first message has no location, so it is an employer error; the second has
            // location 13, so it is an employee error.
            var response = JsonConvert.DeserializeObject<BatchLodgeQueryResponse>(
                "{\"status\":\"rejected\",\"messages\":[{\"message\":\"ABN invalid\"},{\"location\":\"13\",\"message\":\"TFN invalid\"}]}");

            var result = new BatchLodgeQueryResult(response);

            // The lower-case status "rejected" maps to Rejected and is also kept as ErrorMessage.
            Assert.Equal(AagEnums.AagPayloadStatus.Rejected, result.Status);
            Assert.Equal("rejected", result.ErrorMessage);
            Assert.Equal("ABN invalid", Assert.Single(result.EmployerErrorList).Message);
            var employee = Assert.Single(result.EmployeeErrorList);
            // LocationAsId parses "13" into the integer 13.
            Assert.Equal(13, employee.LocationAsId);
            Assert.Equal("TFN invalid", employee.Message);
            // A null response gives Unknown instead of throwing.
            Assert.Equal(AagEnums.AagPayloadStatus.Unknown, new BatchLodgeQueryResult(null).Status);
        }

        [Theory]
        [InlineData(AagEnums.AagPayloadStatus.NotSent, SbrEnums.SbrHeaderStatus.NotSent)]
        [InlineData(AagEnums.AagPayloadStatus.Processing, SbrEnums.SbrHeaderStatus.AwaitingResponse)]
        [InlineData(AagEnums.AagPayloadStatus.Pending, SbrEnums.SbrHeaderStatus.AwaitingFinalisation)]
        [InlineData(AagEnums.AagPayloadStatus.Received, SbrEnums.SbrHeaderStatus.Received)]
        [InlineData(AagEnums.AagPayloadStatus.Accepted_with_error, SbrEnums.SbrHeaderStatus.Lodged)]
        [InlineData(AagEnums.AagPayloadStatus.Rejected, SbrEnums.SbrHeaderStatus.Rejected)]
        [InlineData(AagEnums.AagPayloadStatus.Expired, SbrEnums.SbrHeaderStatus.Failure)]
        [InlineData(AagEnums.AagPayloadStatus.Failed, SbrEnums.SbrHeaderStatus.Error)]
        public void GatewayStatusMapsToTheHeaderStatus(AagEnums.AagPayloadStatus status, SbrEnums.SbrHeaderStatus expected)
        {
            // Each gateway status maps to one header status; Accepted_with_error counts as Lodged
            // and Expired as Failure, not Error.
            Assert.Equal(expected, AagEnums.MapAccessAtoGatewayStatusToGalnoMexSbrHeaderStatus(status));
        }

        [Fact]
        public void PayEvent0003ViewsSerialiseUnderTheirNamespaces()
        {
            var view = new PayEvnt0003View { PayerAbn = "51824753556", PayerOrganisationName = "Acme", PayerTotalPaygwAmount = 300, PayerTotalGrossPayments = 1000 };
            XNamespace payEvnt = "http://www.sbr.gov.au/ato/payevnt";

            // The 0003 namespace set gives the root the tns prefix, so the text starts with
            // <tns:PAYEVNT.
            var xml = SbrUtils.SerializeToString(typeof(PAYEVNT0003), SbrUtils.GeneratePayEvntPayloadDb(view, false), PAYEVNT0003NameSpaces.GetNameSpaces());
            Assert.StartsWith("<tns:PAYEVNT ", xml);
            // Elements are looked up by full namespace name, so a wrong namespace returns null and
            // the chained lookups fail the test.
            var rp = XElement.Parse(xml).Element(payEvnt + "Rp");
            Assert.Equal("51824753556", (string)rp.Element(payEvnt + "AustralianBusinessNumberId"));
            Assert.Equal("Acme", (string)rp.Element(payEvnt + "OrganisationName").Element(payEvnt + "DetailsOrganisationalNameT"));
            // The amount 1000 is written with no decimal places.
            Assert.Equal("1000", (string)rp.Element(payEvnt + "Payroll").Element(payEvnt + "IncomeTaxAndRemuneration").Element(payEvnt + "TotalGrossPaymentsWithholdingA"));
            // With the second argument true, IncomeTaxAndRemuneration is left out entirely.
            var update = SbrUtils.SerializeToString(typeof(PAYEVNT0003), SbrUtils.GeneratePayEvntPayloadDb(view, true), PAYEVNT0003NameSpaces.GetNameSpaces());
            Assert.DoesNotContain("IncomeTaxAndRemuneration", update);

            // No start date is set, so EmploymentStartD must be absent, while the cessation date
            // produces EmploymentEndD.
            var employee = new PayEvnt0003EmpView { PayeeTFN = "123456782", InbPayeeGrossPayments = 2000, InbPayeeTotalInbPaygwAmount = 400, OteAmount = 1800,
                PayeeCessationDate = new DateTime(2026, 3, 31) };
            XNamespace payEvntEmp = "http://www.sbr.gov.au/ato/payevntemp";
            var employeeXml = SbrUtils.SerializeToString(typeof(PAYEVNTEMP0003),
                SbrUtils.GeneratePayEvntEmpPayloadDb(employee, new List<PayEvnt0003EmpEtpView>(), new List<PayEvnt0003EmpAllowanceItemView>(),
                    new List<PayEvnt0003EmpDeductionItemView> { new PayEvnt0003EmpDeductionItemView { DeductionType = "F", PayeeDeductionAmount = 25 } }),
                PAYEVNTEMP0003NameSpaces.GetNameSpaces());
            var payee = XElement.Parse(employeeXml).Element(payEvntEmp + "Payee");
            var remuneration = payee.Element(payEvntEmp + "RemunerationIncomeTaxPayAsYouGoWithholding");
            Assert.Equal("123456782", (string)payee.Element(payEvntEmp + "Identifiers").Element(payEvntEmp + "TaxFileNumberId"));
            // Tax withheld 400, the deduction of 25 and OTE 1800 all land under the remuneration
            // element.
            Assert.Equal("400", (string)remuneration.Element(payEvntEmp + "IndividualNonBusiness").Element(payEvntEmp + "TaxWithheldA"));
            Assert.Equal("25", (string)remuneration.Element(payEvntEmp + "DeductionCollection").Element(payEvntEmp + "Deduction").Element(payEvntEmp + "A"));
            Assert.Equal("1800", (string)remuneration.Element(payEvntEmp + "SuperannuationContribution").Element(payEvntEmp + "OrdinaryTimeEarningsA"));
            // No Onboarding element is written for this view.
            Assert.Null(payee.Element(payEvntEmp + "Onboarding"));
            var conditions = payee.Element(payEvntEmp + "EmployerConditions");
            // The cessation date is written in year-month-day form with no time part.
            Assert.Equal("2026-03-31", (string)conditions.Element(payEvntEmp + "EmploymentEndD"));
            Assert.Null(conditions.Element(payEvntEmp + "EmploymentStartD"));
        }
    }
}
