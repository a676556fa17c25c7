/*
 * Runs one gateway operation for one SBR header and returns an McsExitCodes value. The constructor
 * picks the database context by DbType, loads the header, and writes the service type, receipt id
 * and pay-event type into the shared parameters. ProcessRequest then builds the payload, gets a
 * token through AagAuthentication, lodges or queries through AagConnect, and saves the result. The
 * pay-event type decides whether the 0004 or 0003 controllers handle payloads, errors and
 * pay-event results, while header responses always go through a 0004 controller. Failures are
 * saved to the header, logged through progLogs and turned into an exit code.
 */
using SbrConnectUtilsLib;
using System;
using System.Net.Http;
using DorriRex.Controllers;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.SbrViewModels;
using EvlaVo;
using WebApiViewModels.Utils;
using EvlaVo.Controllers;
using System.Web.Http;
using static SbrConnectUtilsLib.AagConnection;
using static SbrConnectUtilsLib.AagEnums;
using ClientServicesConfigLib;

namespace SbrConnectLib
{
    /// <summary>
    /// Runs one gateway operation for a single SBR header against either the Payroll SQL database
    /// or a FenteVik database, chosen by DbType. It writes the status, responses and errors back
    /// to that header.
    /// </summary>
    public class AagWorkflow
    {
        /// <summary>
        /// Each catch in ProcessRequest invokes this directly with the full exception text, so it
        /// needs to be assigned before ProcessRequest runs.
        /// </summary>
        public progressLogsHandler? progLogs;

        /// <summary>
        /// Filled by the caller, then updated by the constructor with ServiceType, MessageId and
        /// SbrPayEventType, and with a zero SbrHeaderId for credential checks.
        /// </summary>
        public LanneLiaParameters LanneLiaParams { get; set; }
        /// <summary>
        /// The constructor creates only one of ctx and weCtx. Every method chooses between them
        /// with the same DbType test, so the other one stays null.
        /// </summary>
        readonly DorriRex.ValbedorDbContext? ctx;
        FenteVikDbContext? weCtx;

        /// <summary>
        /// Uses the Payroll controller for the Payroll type and the FenteVik controller for any
        /// other type. It may return null, which the constructor handles.
        /// </summary>
        private SbrHeader GetSbrHeaderById(int headerId)
        {
            SbrHeader rec = null;

            if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
            {
                rec = new SbrController(ctx).GetSbrHeaderById(headerId);
            }
            else
            {
                rec = new WeSbrController(weCtx).GetSbrHeaderById(headerId);
            }

            return rec;
        }

        /// <summary>
        /// Maps header status to the operation to run. For example, a NotSent header with service
        /// type PAYEVNT0004U becomes SubmitUpdate, which later builds its payload with isUpdate
        /// true, while a NotSent header of any other type becomes SubmitReport. Headers awaiting a
        /// response or finalisation are queried for results, and any other status gives Unknown,
        /// which ProcessRequest rejects.
        /// </summary>
        internal static LanneLiaServiceTypes GetLanneLiaServiceType(SbrHeader sbrheaderrec)
        {
            switch ((SbrEnums.SbrHeaderStatus)sbrheaderrec.Status)
            {
                case SbrEnums.SbrHeaderStatus.NotSent:
                    if (sbrheaderrec.ServiceType == "PAYEVNT0003U" || sbrheaderrec.ServiceType == "PAYEVNT0004U")
                    {
                        return LanneLiaServiceTypes.SubmitUpdate;
                    }
                    else
                    {
                        return LanneLiaServiceTypes.SubmitReport;
                    }
                case SbrEnums.SbrHeaderStatus.AwaitingResponse:
                case SbrEnums.SbrHeaderStatus.AwaitingFinalisation: 
                    return LanneLiaServiceTypes.GetResult;
                default:
                    return LanneLiaServiceTypes.Unknown;
            }
        }

        /// <summary>
        /// Trims trailing spaces before parsing the enum name. An unparsable value falls back to
        /// PayEvent, which routes payloads, errors and pay-event results to the 0003 controllers.
        /// </summary>
        private SbrEnums.SbrPayEventTypes GetSbrPayEventTypesFromServiceType(string serviceType)
        {
            if (Enum.TryParse<SbrEnums.SbrPayEventTypes>(serviceType.TrimEnd(), out var sbrPayEventType))
            {
                return sbrPayEventType;
            }

            return SbrEnums.SbrPayEventTypes.PayEvent;
        }

        public AagWorkflow (LanneLiaParameters lanneLiaParams) 
        {
            LanneLiaParams = lanneLiaParams;

            // Any non-empty FileName is rejected before a database context is created, because
            // this path cannot export payloads.
            if (LanneLiaParams.FileName != "")
            {
                throw new Exception("Access ATO Gateway (AAG) doesn't support exporting payloads.");
            }

            // DbType is compared with the Payroll enum name as a string, so any other value
            // selects the FenteVik context.
            if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
            {
                    // sql server
                    ctx = new DorriRex.ValbedorDbContext()
                    {
                        PayrollDatabaseName = lanneLiaParams.DbName,
                        PayrollServerName = lanneLiaParams.DbServerName,
                        PayrollPassword = lanneLiaParams.DbPassword,
                        PayrollUserName = lanneLiaParams.DbUserName
                    };
            }
            else
            {
                // fentevik
                weCtx = new FenteVikDbContext {
                    WePayrollDbFullName = LanneLiaParams.DbName
                };
            }

            // A credential check has no header. Header id 0 makes ProcessRequest skip the payload
            // build, and it makes every save method skip its write.
            if (LanneLiaParams.Option == ProcessingOption.AuthenticateCredential)
            {
                LanneLiaParams.SbrHeaderId = 0;
                LanneLiaParams.MessageId = "0";
                LanneLiaParams.ServiceType = LanneLiaServiceTypes.AuthenticateCredential;
            } 
            else
            {
                var rec = GetSbrHeaderById(LanneLiaParams.SbrHeaderId);

                if (rec != null)
                {
                    LanneLiaParams.ServiceType = GetLanneLiaServiceType(rec);
                    // The receipt id becomes MessageId, which a GetResult run sends as the
                    // requestId query.
                    LanneLiaParams.MessageId = rec.ReceiptId;
                    LanneLiaParams.SbrPayEventType = GetSbrPayEventTypesFromServiceType(rec.ServiceType);
                }
                else
                {
                    // With no header found, ProcessRequest returns InvalidParamsError without
                    // contacting the gateway.
                    LanneLiaParams.ServiceType = LanneLiaServiceTypes.Unknown;
                }
            }
        }

        /// <summary>
        /// Returns Success after a lodge or query even when the gateway reported an error status,
        /// since those outcomes are recorded on the header rather than thrown. Exceptions are split
        /// into authorisation failures, HttpResponseException with its response content, and
        /// everything else.
        /// </summary>
        public McsExitCodes ProcessRequest()
        {
            // can't export xml payloads from mcs
            if (LanneLiaParams.ServiceType == LanneLiaServiceTypes.ExportXMLReport || LanneLiaParams.ServiceType == LanneLiaServiceTypes.Unknown)
            {
                return McsExitCodes.InvalidParamsError;
            }

            var payload = "";

            // Payload building runs outside the try, so its exceptions reach the caller without
            // being saved to the header. GetResult needs no payload, and a zero header id leaves
            // the payload empty.
            if (LanneLiaParams.ServiceType != LanneLiaServiceTypes.GetResult && LanneLiaParams.SbrHeaderId > 0)
            {
                payload = GetPayloadFromSbrHeaderId(LanneLiaParams.SbrHeaderId, LanneLiaParams.ServiceType == LanneLiaServiceTypes.SubmitUpdate);
            }

            string aagToken;
            AagConnect aagc;

            try
            {
                // Every token failure arrives as UnauthorizedAccessException and is handled by the
                // first catch.
                aagToken = AagAuthentication.GetToken(LanneLiaParams);
                aagc = new AagConnect(LanneLiaParams.RequestURI);

                // ExportXMLReport and Unknown were already rejected above. Any service type
                // without a case here falls through to Success.
                switch (LanneLiaParams.ServiceType)
                {
                    // Reached only after GetToken has succeeded, so the token is fetched and stored.
                    case LanneLiaServiceTypes.AuthenticateCredential:
                        return McsExitCodes.Success;
                    case LanneLiaServiceTypes.PreSubmitReport:
                    case LanneLiaServiceTypes.PreSubmitUpdate:
                    case LanneLiaServiceTypes.SubmitReport:
                    case LanneLiaServiceTypes.SubmitUpdate:
                        // The pre-submit types reach here but are never produced by
                        // GetLanneLiaServiceType, so only parameters set elsewhere lead to them.
                        SubmitPayrollReport(payload, aagc, aagToken!);
                        break;
                    case LanneLiaServiceTypes.GetResult:
                        GetPayrollReportResult(LanneLiaParams.MessageId, aagc, aagToken!);
                        break;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // The saved payload is whatever was built before the failure, which can be empty.
                SaveExceptionToSbrHeader(LanneLiaParams.SbrHeaderId, "Unauthorized", "Service Type " + LanneLiaParams.ServiceType.ToString(), payload);
                progLogs.Invoke(ex.ToString());
                return McsExitCodes.UnauthorisedError;
            }
            catch (HttpResponseException ex)
            {
                if (ex.Response != null)
                {
                    // Reads the error body synchronously. Nothing is saved when the exception
                    // carries no response, but the exception is still logged.
                    SaveExceptionToSbrHeader(LanneLiaParams.SbrHeaderId, ex.Response.ReasonPhrase, ex.Response.Content.ReadAsStringAsync().Result, payload);
                }
                progLogs.Invoke(ex.ToString());
                return McsExitCodes.UnknownError;
            }
            catch (Exception ex)
            {
                // HttpRequestException from EnsureSuccessStatusCode and JSON parse errors from
                // DoLodge also end up here.
                SaveExceptionToSbrHeader(LanneLiaParams.SbrHeaderId, ex.Message, "Service Type " + LanneLiaParams.ServiceType.ToString() + "\r\n" + ex.ToString(), payload);
                progLogs.Invoke(ex.ToString());
                return McsExitCodes.UnknownError;
            }

            return McsExitCodes.Success;
        }

        /// <summary>
        /// In both database variants, PayEvent0001 and PayEvent0002 build a 0004 payload and every
        /// other pay-event type builds a 0003 payload.
        /// </summary>
        private string GetPayloadFromSbrHeaderId(int headerId, bool isUpdate)
        {

            if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
            {
                return LanneLiaParams.SbrPayEventType switch
                {
                    SbrEnums.SbrPayEventTypes.PayEvent0001 or 
                    SbrEnums.SbrPayEventTypes.PayEvent0002 => 
                        new AagController0004(ctx).GetPayEvnt0004BySbrHeaderId(headerId, isUpdate, LanneLiaParams.BmsName, LanneLiaParams.BmsVersion, 
                                                                                                    LanneLiaParams.BmsVendor, LanneLiaParams.ProductId, 
                                                                                                    LanneLiaParams.SoftwareSubscriptionId),
                    _ => new AagController0003(ctx).GetPayEvnt0003BySbrHeaderId(headerId, isUpdate, LanneLiaParams.BmsName, LanneLiaParams.BmsVersion, 
                                                                                                    LanneLiaParams.BmsVendor, LanneLiaParams.ProductId, 
                                                                                                    LanneLiaParams.SoftwareSubscriptionId),
                };
            }
            else
            {
                return LanneLiaParams.SbrPayEventType switch
                {
                    SbrEnums.SbrPayEventTypes.PayEvent0001 or 
                    SbrEnums.SbrPayEventTypes.PayEvent0002 => 
                        new WeAagController0004(weCtx).GetPayEvnt0004BySbrHeaderId(headerId, isUpdate, LanneLiaParams.BmsName, LanneLiaParams.BmsVersion, 
                                                                                                    LanneLiaParams.BmsVendor, LanneLiaParams.ProductId, 
                                                                                                    LanneLiaParams.SoftwareSubscriptionId),
                    _ => new WeAagController0003(weCtx).GetPayEvnt0003BySbrHeaderId(headerId, isUpdate, LanneLiaParams.BmsName, LanneLiaParams.BmsVersion, 
                                                                                                    LanneLiaParams.BmsVendor, LanneLiaParams.ProductId, 
                                                                                                    LanneLiaParams.SoftwareSubscriptionId),
                };
            }
        }

        private void SubmitPayrollReport(string payload, AagConnect aagc, string aagToken)
        {
            // Passes ErrorMessage as both the short and the detailed response, together with the
            // receipt id held in the lodge result.
            var batchLodgeResult = aagc.DoLodge(payload, aagToken).GetAwaiter().GetResult();

            SaveResponseToSbrHeader(LanneLiaParams.SbrHeaderId, batchLodgeResult.Status, 
                batchLodgeResult.ErrorMessage, batchLodgeResult.ErrorMessage, payload, 
                batchLodgeResult.ResponsePayload, batchLodgeResult.ReceiptId);
        }

        private void GetPayrollReportResult(string requestId, AagConnect aagc, string aagToken)
        {
            // Blocks on the query, then saves the header status from its result with no payload
            // and no receipt id.
            var batchLodgeQueryResult = aagc.DoQueryResult(requestId, aagToken).GetAwaiter().GetResult();

            SaveResponseToSbrHeader(LanneLiaParams.SbrHeaderId, batchLodgeQueryResult.Status,
                batchLodgeQueryResult.ErrorMessage, batchLodgeQueryResult.ErrorMessage, 
                null, batchLodgeQueryResult.ResponsePayload, null);

            // Pay-event records are updated only when the gateway body deserialized, and
            // SaveResponseToPayEvent repeats the same check.
            if (batchLodgeQueryResult.BatchLodgeQueryResponse != null)
            {
                SaveResponseToPayEvent(LanneLiaParams.SbrHeaderId, batchLodgeQueryResult);
            }
        }

        /// <summary>
        /// Does nothing for a header id of 0 or less, such as a credential check. Otherwise it
        /// picks the controller by pay-event type, as GetPayloadFromSbrHeaderId does.
        /// </summary>
        public void SaveExceptionToSbrHeader(int sbrHeaderId, string shortError, string detailedError, string payload)
        {
            if (sbrHeaderId > 0)
            {
                if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                {
                    if (LanneLiaParams.SbrPayEventType is SbrEnums.SbrPayEventTypes.PayEvent0001 or SbrEnums.SbrPayEventTypes.PayEvent0002)
                    {
                        new AagController0004(ctx).SaveExceptionToSbrHeader(sbrHeaderId, shortError, detailedError, payload);
                    }
                    else
                    {
                        new AagController0003(ctx).SaveExceptionToSbrHeader(sbrHeaderId, shortError, detailedError, payload);
                    }
                }
                else
                {
                    if (LanneLiaParams.SbrPayEventType is SbrEnums.SbrPayEventTypes.PayEvent0001 or SbrEnums.SbrPayEventTypes.PayEvent0002)
                    {
                        new WeAagController0004(weCtx).SaveExceptionToSbrHeader(sbrHeaderId, shortError, detailedError, payload);
                    }
                    else
                    {
                        new WeAagController0003(weCtx).SaveExceptionToSbrHeader(sbrHeaderId, shortError, detailedError, payload);
                    }
                }
            }
        }

        /// <summary>
        /// Skips saving for a non-positive id or a null response, so a duplicate lodgement, whose
        /// ErrorMessage is null, leaves the header untouched. Both database variants use the 0004
        /// controller here whatever the pay-event type.
        /// </summary>
        public void SaveResponseToSbrHeader(int sbrHeaderId, AagPayloadStatus status, string? response, string detailedResponse, string payloadJson, string responseJson, string? receiptId)
        {
            if (sbrHeaderId > 0 && response != null)
            {
                if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                {
                    new AagController0004(ctx).SaveResponseToSbrHeader(sbrHeaderId, status, response, detailedResponse, payloadJson, responseJson, receiptId);
                }
                else
                {
                    new WeAagController0004(weCtx).SaveResponseToSbrHeader(sbrHeaderId, status, response, detailedResponse, payloadJson, responseJson, receiptId);
                }
            }
        }

        /// <summary>
        /// Writes query results to the pay-event records through the 0004 controller for
        /// PayEvent0001 and PayEvent0002 and through the 0003 controller otherwise, as for
        /// payloads.
        /// </summary>
        public void SaveResponseToPayEvent(int sbrHeaderId, BatchLodgeQueryResult batchLodgeQueryResult)
        {
            if (sbrHeaderId > 0 && batchLodgeQueryResult.BatchLodgeQueryResponse != null)
            {
                if (LanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                {
                    if (LanneLiaParams.SbrPayEventType is SbrEnums.SbrPayEventTypes.PayEvent0001 or SbrEnums.SbrPayEventTypes.PayEvent0002)
                    {
                        new AagController0004(ctx).SaveResponseToPayEvent(sbrHeaderId, batchLodgeQueryResult);
                    }
                    else
                    {
                        new AagController0003(ctx).SaveResponseToPayEvent(sbrHeaderId, batchLodgeQueryResult);
                    }
                }
                else
                {
                    if (LanneLiaParams.SbrPayEventType is SbrEnums.SbrPayEventTypes.PayEvent0001 or SbrEnums.SbrPayEventTypes.PayEvent0002)
                    {
                        new WeAagController0004(weCtx).SaveResponseToPayEvent(sbrHeaderId, batchLodgeQueryResult);
                    }
                    else
                    {
                        new WeAagController0003(weCtx).SaveResponseToPayEvent(sbrHeaderId, batchLodgeQueryResult);
                    }
                }
            }
        }
    }
}
