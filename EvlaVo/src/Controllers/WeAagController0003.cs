/*
 * Builds the lodge payload for one pay event and writes the gateway's answers back to the
 * database. GetPayEvnt0003BySbrHeaderId resolves an SBR header to its SbrDocumentId and reads the
 * pay event XML, child XMLs and employee ids. It passes them with the business software details to
 * AagPayloadHelper.CreateLodgePayload. The two SbrHeader savers set the header status and response
 * text and add a connection entry carrying the request JSON. The two pay event savers resolve the
 * same header id to the pay event id and store messages on the event and its employee rows.
 */
using Newtonsoft.Json;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvlaVo.Entities;
using SbrConnectUtilsLib;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using static SbrConnectUtilsLib.AagEnums;
using static WebApiViewModels.Utils.SbrEnums;

namespace EvlaVo.Controllers
{
    public class WeAagController0003
    {
        /// <summary>
        /// The only state held between calls. Each WeSbrController and pay event controller created
        /// below is built on it, except the pay event reader in GetPayEvnt0003BySbrHeaderId, which
        /// takes the sbr controller's own context.
        /// </summary>
        private FenteVikDbContext _ctx;

        #region Constructors

        public WeAagController0003(FenteVikDbContext dbContext)
        {
            _ctx = dbContext;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Takes the pay event id from the header's SbrDocumentId. isUpdate is passed to the reader
        /// and also sets the payload mode: true gives "Update" and false gives "Submit".
        /// </summary>
        public string GetPayEvnt0003BySbrHeaderId(int sbrHeaderId, bool isUpdate, string bmsName, string bmsVersion, string bmsVendor,string productId, string softwareSubscriptionId)
        {
            string payevntXml = "";
            var childXmls = new List<string>();
            var employeeIds = new List<int>();

            using var sbrController = new WeSbrController(_ctx);
            var sbrHeader = sbrController.GetSbrHeaderById(sbrHeaderId);
            var payevntController = new WePayEvnt0003Controller(sbrController.fenteVikDbContext);
            try
            {
                // The controller is disposed even if reading throws. childXmls and employeeIds are
                // then passed into the payload along with the XML.
                payevntController.ReadPayEvntFromPayEventId(sbrHeader.SbrDocumentId, isUpdate, out payevntXml,out childXmls, out employeeIds);
            }
            finally
            {
                payevntController.Dispose();
            }
            var reportingYear = 2018;
            var updateMode = isUpdate ? "Update" : "Submit";

            string keyIdentifierType = "ABN";
            string keyIdentifierValue = "40071007326";

            return AagPayloadHelper.CreateLodgePayload(payevntXml,childXmls, sbrHeader.SbrDocumentId, employeeIds, reportingYear, updateMode, bmsName, bmsVendor, bmsVersion,productId, softwareSubscriptionId, keyIdentifierType, keyIdentifierValue
);
             }

        /// <summary>
        /// Stores a failure against the header: both texts are title-cased and the status is forced
        /// to Rejected. A connection entry copies the header's new response, status and detail,
        /// with the request JSON and the local time. If no header matches the id, nothing is
        /// written and no exception is raised.
        /// </summary>
        public void SaveExceptionToSbrHeader(int sbrHeaderId, string shortError, string detailedError, string payloadJson)
        {
            using (var sbrCtrl = new WeSbrController(_ctx))
            {
                var sbrHeader = sbrCtrl.GetSbrHeaderById(sbrHeaderId);
                if (sbrHeader != null)
                {
                    // A null error string throws inside ToTitleCase when Replace is called, before
                    // any header field changes.
                    sbrHeader.DetailedResponse = ToTitleCase(detailedError);
                    sbrHeader.Response = ToTitleCase(shortError);
                    sbrHeader.Status = (int)SbrHeaderStatus.Rejected;

                    var connection = new SbrConnection
                    {
                        SbrHeaderId = sbrHeaderId,
                        Response = sbrHeader.Response,
                        ConnectionStatus = sbrHeader.Status,
                        DetailedResponse = sbrHeader.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payloadJson
                    };

                    // The connection entry's fields were copied from the header after it was
                    // updated, so both carry the same status and texts when they go to
                    // PostSbrConnection together.
                    sbrCtrl.PostSbrConnection(sbrHeader, connection);
                }
            }
        }

        /// <summary>
        /// Records a gateway reply: the gateway status is mapped to an SbrHeaderStatus value and
        /// the texts are stored as given rather than title-cased. The connection entry also keeps
        /// the response JSON. A missing header means nothing is written.
        /// </summary>
        public void SaveResponseToSbrHeader(int sbrHeaderId, AagPayloadStatus status, string response, string detailedResponse, string payloadJson, string responseJson,string receiptId)
        {
            using (var sbrCtrl = new WeSbrController(_ctx))
            {
                var sbrHeader = sbrCtrl.GetSbrHeaderById(sbrHeaderId);
                if (sbrHeader != null)
                {
                    var mappedStatus = SbrConnectUtilsLib.AagEnums.MapAccessAtoGatewayStatusToGalnoMexSbrHeaderStatus(status);
                    sbrHeader.Status = (int)mappedStatus;
                    sbrHeader.DetailedResponse = detailedResponse;
                    sbrHeader.Response = response;
                    // A null receipt id keeps whatever receipt the header already has; an empty
                    // string would still overwrite it.
                    if(receiptId != null)
                        sbrHeader.ReceiptId = receiptId;

                    var connection = new SbrConnection
                    {
                        XbrlResponse = responseJson,
                        SbrHeaderId = sbrHeaderId,
                        Response = sbrHeader.Response,
                        ConnectionStatus = sbrHeader.Status,
                        DetailedResponse = sbrHeader.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payloadJson
                    };

                    sbrCtrl.PostSbrConnection(sbrHeader, connection);
                }
            }
        }


        /// <summary>
        /// The header lookup comes first, so an unknown id throws ArgumentException before anything
        /// is saved.
        /// </summary>
        public void SavePayEvntExportMsgToPayEvent(int sbrHeaderId, string msg)
        {
            using var payevntController = new WePayEvnt0003Controller(_ctx);
            using var sbrController = new WeSbrController(_ctx);
            var sbrHeader = sbrController.GetSbrHeaderById(sbrHeaderId);
            if (sbrHeader == null)
            {
                throw new ArgumentException("The pay event was not found.");
            }
            var payevntId = sbrHeader.SbrDocumentId;
            payevntController.SaveWePayEvnt0003Message(payevntId, msg);
        }

        /// <summary>
        /// Writes the lodgement outcome at two levels: one message on the pay event, then one
        /// message per affected employee record. Which levels run depends on the batch status
        /// checked below.
        /// </summary>
        public void SaveResponseToPayEvent(int sbrHeaderId, BatchLodgeQueryResult batchLodgeQueryResult)
        {
            using var payevntController = new WePayEvnt0003Controller(_ctx);
            using var payevntEmpController = new WePayEvnt0003EmpController(_ctx);
            using var sbrController = new WeSbrController(_ctx);
            var sbrHeader = sbrController.GetSbrHeaderById(sbrHeaderId);
            if (sbrHeader == null)
            {
                throw new ArgumentException("The pay event was not found.");
            }
            var payevntId = sbrHeader.SbrDocumentId;

            //Top level message for ATO status
            if (batchLodgeQueryResult.Status == AagPayloadStatus.Accepted)
            {
                payevntController.SaveWePayEvnt0003Message(payevntId, "Message accepted");
                return;
            }
            // Any status other than Accepted and these five returns with nothing saved at either
            // level.
            if (batchLodgeQueryResult.Status != AagPayloadStatus.Accepted_with_error &&
            batchLodgeQueryResult.Status != AagPayloadStatus.Progressing &&
            batchLodgeQueryResult.Status != AagPayloadStatus.Stopped &&
            batchLodgeQueryResult.Status != AagPayloadStatus.Cancelled &&
            batchLodgeQueryResult.Status != AagPayloadStatus.Rejected)
            {
                return;
            }

            var message = "";
            foreach (var employerQueryResult in batchLodgeQueryResult.EmployerErrorList)
            {
                // Employer messages are joined with CRLF, and a null message counts as empty; for
                // example "A" and "B" give "A\r\nB".
                message = message + (message.Length > 0 ? "\r\n" : "") + (employerQueryResult.Message ?? "");
            }
            // When employer text is present, it becomes the pay event message for every status in
            // the set. Without it, only Rejected gets a fixed message, and the other statuses
            // leave the pay event message unchanged.
            if (message.Length > 0)
            {
                payevntController.SaveWePayEvnt0003Message(payevntId, message);
            }
            else if (batchLodgeQueryResult.Status ==
                     AagPayloadStatus.Rejected)
            {
                if (batchLodgeQueryResult.EmployeeErrorList.Count > 0)
                {
                    message = "Error - Please see individual employee status for reason(s)";
                }
                else
                {
                    message = "Error reported from the ATO with no reason";
                }
                payevntController.SaveWePayEvnt0003Message(payevntId, message);

            }

            //Individual employee level status
            //colelct the error messages first as it is possible we will get multiple errors for the same employee.

            var payevntErrors = new List<PayevntempErrorMessage>();
            // Errors are grouped by LocationAsId in first-seen order, so each employee record is
            // saved once. For example (7,"X"), (9,"Y"), (7,"Z") gives 7 with "X\r\nZ" and 9 with
            // "Y".
            foreach (var empQuery in batchLodgeQueryResult.EmployeeErrorList)
            {
                var locationAsId = empQuery.LocationAsId;
                var found = false;
                foreach (var payevntError in payevntErrors)
                {
                    // LocationAsId is used directly as the pay event employee record id passed to
                    // SaveWePayEvntEmp0003Message.
                    if (payevntError.PayevntempId == locationAsId)
                    {
                        payevntError.ErrorMessage = payevntError.ErrorMessage + "\r\n" + empQuery.Message;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    payevntErrors.Add(new PayevntempErrorMessage { PayevntempId = locationAsId, ErrorMessage = empQuery.Message });
                }
            }
            //Now update employee payevnt records
            foreach (var payevntError in payevntErrors)
            {
                payevntEmpController.SaveWePayEvntEmp0003Message(payevntError.PayevntempId, payevntError.ErrorMessage);
            }
        }


        #endregion
        #region Private methods

        /// <summary>
        /// Underscores are replaced and the text lowercased before title-casing, because
        /// TextInfo.ToTitleCase leaves words that are entirely uppercase unchanged.
        /// "PAYLOAD_NOT_FOUND" becomes "Payload Not Found"; without lowercasing it would stay
        /// "PAYLOAD NOT FOUND".
        /// </summary>
        private string ToTitleCase(string value)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.Replace('_', ' ').ToLower());
        }

        /// <summary>
        /// Accumulates the joined error text for one employee record while SaveResponseToPayEvent
        /// groups the batch errors.
        /// </summary>
        private class PayevntempErrorMessage
        {
            public int PayevntempId { get; set; }
            public string ErrorMessage { get; set; }
        }


        #endregion








    }
}
