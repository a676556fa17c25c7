using System.Collections.Generic;
using Newtonsoft.Json;

namespace SbrConnectUtilsLib
{
    public static class AagPayloadHelper
    {
        /// <summary>
        /// Builds the JSON body of a batch lodgement: the document id (the gateway refuses one it
        /// has had, code 3), the financial year, Submit or Update, the software's name, vendor,
        /// version, product id and subscription id, the agency identifier (kind and value), the
        /// pay event XML, and each employee's XML under its location, the employee row id at the
        /// same index. The result query names that location in the employees' messages.
        /// </summary>
        public static string CreateLodgePayload(string payEvntXml, List<string> payEvntEmpXmls, int documentId, List<int> payEvntEmpIds,
            int financialYear, string functionId, string bmsName, string bmsVendor, string bmsVersion,
            string productId, string softwareSubscriptionId, string agencyIdentifierType, string agencyIdentifierValue)
        {
            var payEvntEmps = new List<object>();
            for (var i = 0; i < payEvntEmpXmls.Count; i++)
            {
                payEvntEmps.Add(new { location = payEvntEmpIds[i].ToString(), payEvntEmp = payEvntEmpXmls[i] });
            }

            var payload = new
            {
                documentId = documentId.ToString(),
                financialYear,
                functionId,
                software = new
                {
                    name = bmsName,
                    vendor = bmsVendor,
                    version = bmsVersion,
                    productId,
                    subscriptionId = softwareSubscriptionId
                },
                agencyIdentifier = new { type = agencyIdentifierType, value = agencyIdentifierValue },
                payEvnt = payEvntXml,
                payEvntEmps
            };
            return JsonConvert.SerializeObject(payload);
        }
    }
}
