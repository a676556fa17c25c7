/*
 * Drives one /sbr run through the LanneLia gateway. ProcessRequest checks the options, then either
 * sends a credential check or reads the header to choose a service type, and from that exports to
 * a file, posts the records, or queries an earlier result; the outcome is written to the header
 * and pay event through LanneLiaController. LanneLiaParams is shared, changing state:
 * ProcessRequest and SetServiceTypeFromSbrHeader set ServiceType, MessageId and SbrHeaderId, and
 * Send reads them afterwards. Exceptions are logged, written to the header where there is one, and
 * turned into exit codes 4 or 10.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Serialization;
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using WebApiViewModels.LanneLia;
using WebApiViewModels.SbrViewModels;

namespace SbrConnectLib
{
    /// <summary>
    /// Runs one LanneLia gateway operation for a single SBR header of the Payroll SQL database
    /// (the gateway has no FenteVik side): lodges the header's PAYEVNT0003 records, fetches the
    /// result of an earlier lodgement, or exports the records to FileName, and writes the outcome
    /// back to the header and its pay event.
    /// </summary>
    public class LanneLiaWorkFlow
    {
        /// <summary>
        /// Called only from the two catch blocks, with the full exception text; it may be left
        /// null.
        /// </summary>
        public progressLogsHandler progLogs;

        public LanneLiaParameters LanneLiaParams { get; set; }
        readonly ValbedorDbContext ctx;

        private const string UriSuffixPayrollReporting = "payrollReporting";
        private const string UriSuffixAuth = "authenticate";

        /// <summary>
        /// One client serves every instance, so the credentials and client id go on each request
        /// and never on the client's default headers.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public LanneLiaWorkFlow(LanneLiaParameters lanneLiaParams)
        {
            LanneLiaParams = lanneLiaParams;

            // Only the Payroll connection is set; the Cmn* parameters play no part in this
            // workflow.
            ctx = new ValbedorDbContext()
            {
                PayrollDatabaseName = lanneLiaParams.DbName,
                PayrollServerName = lanneLiaParams.DbServerName,
                PayrollPassword = lanneLiaParams.DbPassword,
                PayrollUserName = lanneLiaParams.DbUserName
            };
        }

        public McsExitCodes ProcessRequest()
        {
            var isCredentialCheck = LanneLiaParams.Option == ProcessingOption.AuthenticateCredential;

            // Only the Payroll database has LanneLia records, and every option but the credential
            // check works on a header.
            if (!isCredentialCheck && (LanneLiaParams.DbType != DbTypeEnum.Payroll.ToString() || LanneLiaParams.SbrHeaderId <= 0))
            {
                return McsExitCodes.InvalidParamsError;
            }

            // Declared outside the try so that either catch can store what was about to be sent;
            // it stays empty for the credential check and GetResult.
            var payload = "";

            try
            {
                if (isCredentialCheck)
                {
                    // A header id of 0 makes SaveExceptionToSbrHeader skip the database if the
                    // login fails. ServiceType must be set before Send, which reads it to skip
                    // parsing a body.
                    LanneLiaParams.SbrHeaderId = 0;
                    LanneLiaParams.ServiceType = LanneLiaServiceTypes.AuthenticateCredential;
                    Send(HttpMethod.Get, UriSuffixAuth, null);
                    return McsExitCodes.Success;
                }

                // Must come before the export check and the switch, which read ServiceType; it
                // also fills MessageId, which GetResult sends.
                SetServiceTypeFromSbrHeader();

                var lanneLiaController = new LanneLiaController(ctx);
                // Taken before the export overwrites ServiceType with ExportXMLReport, so
                // exporting an update still gets the update records.
                var isUpdate = LanneLiaParams.ServiceType == LanneLiaServiceTypes.SubmitUpdate || LanneLiaParams.ServiceType == LanneLiaServiceTypes.PreSubmitUpdate;

                // A file name turns any known service type into an export; nothing then goes to
                // the gateway.
                if (LanneLiaParams.ServiceType != LanneLiaServiceTypes.Unknown && LanneLiaParams.FileName != "")
                {
                    // The export writes the records that a lodgement would send.
                    LanneLiaParams.ServiceType = LanneLiaServiceTypes.ExportXMLReport;
                    payload = lanneLiaController.GetPayEvnt003BySbrHeaderId(LanneLiaParams.SbrHeaderId, isUpdate);
                    File.WriteAllText(LanneLiaParams.FileName, payload);
                    lanneLiaController.SaveResponseToSbrHeader(LanneLiaParams.SbrHeaderId, new payrollReportingResponse { messageStatus = messageStatus.PAYEVNT_EXPORTED }, payload);
                    lanneLiaController.SavePayEvntExportMsgToPayEvent(LanneLiaParams.SbrHeaderId, "Pay event exported to " + LanneLiaParams.FileName);
                    return McsExitCodes.Success;
                }

                payrollReportingResponse response;

                switch (LanneLiaParams.ServiceType)
                {
                    case LanneLiaServiceTypes.PreSubmitReport:
                    case LanneLiaServiceTypes.PreSubmitUpdate:
                    case LanneLiaServiceTypes.SubmitReport:
                    case LanneLiaServiceTypes.SubmitUpdate:
                        payload = lanneLiaController.GetPayEvnt003BySbrHeaderId(LanneLiaParams.SbrHeaderId, isUpdate);
                        // The enum name becomes the query value, for example
                        // "payrollReporting?serviceType=PreSubmitUpdate".
                        response = Send(HttpMethod.Post, UriSuffixPayrollReporting + "?serviceType=" + LanneLiaParams.ServiceType, payload);
                        break;
                    case LanneLiaServiceTypes.GetResult:
                        // The message id is the header's ReceiptId; a null one is sent as an empty
                        // value.
                        response = Send(HttpMethod.Get, UriSuffixPayrollReporting + "?messageId=" + Uri.EscapeDataString(LanneLiaParams.MessageId ?? ""), null);
                        break;
                    default:
                        // Reached for Unknown, i.e. a missing header, so nothing is written back.
                        return McsExitCodes.InvalidParamsError;
                }

                lanneLiaController.SaveResponseToSbrHeader(LanneLiaParams.SbrHeaderId, response, payload);
                lanneLiaController.SaveResponseToPayEvent(LanneLiaParams.SbrHeaderId, response);
            }
            catch (UnauthorizedAccessException ex)
            {
                // The detail names the service type at the point of failure, which reads
                // ExportXMLReport once an export has begun.
                SaveExceptionToSbrHeader("Unauthorized", "Service Type " + LanneLiaParams.ServiceType.ToString(), payload);
                progLogs?.Invoke(ex.ToString());
                return McsExitCodes.UnauthorisedError;
            }
            catch (Exception ex)
            {
                SaveExceptionToSbrHeader(ex.Message, "Service Type " + LanneLiaParams.ServiceType.ToString() + "\r\n" + ex.ToString(), payload);
                progLogs?.Invoke(ex.ToString());
                return McsExitCodes.UnknownError;
            }

            return McsExitCodes.Success;
        }

        /// <summary>
        /// Works out what to do from the header, as the Access ATO Gateway workflow does; a missing
        /// header yields Unknown.
        /// </summary>
        private void SetServiceTypeFromSbrHeader()
        {
            using (var sbrController = new SbrController(ctx))
            {
                var rec = sbrController.GetSbrHeaderById(LanneLiaParams.SbrHeaderId);

                if (rec != null)
                {
                    LanneLiaParams.ServiceType = AagWorkflow.GetLanneLiaServiceType(rec);
                    LanneLiaParams.MessageId = rec.ReceiptId;
                }
                else
                {
                    LanneLiaParams.ServiceType = LanneLiaServiceTypes.Unknown;
                }
            }
        }

        /// <summary>
        /// Calls the gateway with the login (-u/-p) and the client id (-c). A refused login throws
        /// UnauthorizedAccessException; a body, when one is expected, is the gateway's
        /// payrollReportingResponse XML.
        /// </summary>
        private payrollReportingResponse Send(HttpMethod method, string uriSuffix, string payload)
        {
            // RequestURI ends in '/', so the suffix is appended as it is.
            var request = new HttpRequestMessage(method, LanneLiaParams.RequestURI + uriSuffix);
            // Basic authentication: "UserId:Password" as UTF-8 bytes, then base64.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(LanneLiaParams.UserId + ":" + LanneLiaParams.Password)));
            request.Headers.Add("clientId", LanneLiaParams.ClientId);
            if (payload != null)
            {
                request.Content = new StringContent(payload, Encoding.UTF8, "text/plain");
            }

            // Blocks on the async call, since the whole workflow runs synchronously.
            var response = client.SendAsync(request).GetAwaiter().GetResult();
            // Checked before EnsureSuccessStatusCode so a 401 becomes exit code 4; other failure
            // codes throw HttpRequestException and end as 10.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException("The LanneLia gateway refused the login of user " + LanneLiaParams.UserId);
            }
            response.EnsureSuccessStatusCode();

            // The credential check only needs a success status, not a body.
            if (LanneLiaParams.ServiceType == LanneLiaServiceTypes.AuthenticateCredential)
            {
                return null;
            }

            using (var reader = new StringReader(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()))
            {
                // A body that is not payrollReportingResponse XML makes Deserialize throw
                // InvalidOperationException, which ProcessRequest reports as UnknownError.
                return (payrollReportingResponse)new XmlSerializer(typeof(payrollReportingResponse)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Header id 0 means there is no header to update, and the exception is then only logged.
        /// </summary>
        private void SaveExceptionToSbrHeader(string shortError, string detailedError, string payload)
        {
            // The DbType test matters because a credential check against any database type can
            // fail and land here.
            if (LanneLiaParams.SbrHeaderId > 0 && LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
            {
                new LanneLiaController(ctx).SaveExceptionToSbrHeader(LanneLiaParams.SbrHeaderId, shortError, detailedError, payload);
            }
        }
    }
}
