using WebApiViewModels.Utils;

namespace SbrConnectUtilsLib
{
    public static class AagEnums
    {
        /// <summary>
        /// Where a lodgement stands: set locally (NotSent, AwaitingResponse, InvalidXml, Unknown)
        /// or read from the gateway's result query, whose status text is matched to these names
        /// ignoring case.
        /// </summary>
        public enum AagPayloadStatus
        {
            Unknown,
            NotSent,
            AwaitingResponse,
            InvalidXml,
            Pending,
            Queued,
            Processing,
            Working,
            Progressing,
            Received,
            Accepted,
            Accepted_with_error,
            Success,
            Passed,
            Expired,
            Stopped,
            Cancelled,
            Rejected,
            Failed,
            Error
        }

        /// <summary>
        /// Maps a gateway status to the SBR header's status. Statuses still in progress at the
        /// gateway map to AwaitingResponse (Pending to AwaitingFinalisation), so the workflow
        /// queries the result again; accepted ones map to Lodged; failed, erroneous, invalid and
        /// unknown ones to Error; Rejected to Rejected; expired, stopped and cancelled ones to
        /// Failure.
        /// </summary>
        public static SbrEnums.SbrHeaderStatus MapAccessAtoGatewayStatusToGalnoMexSbrHeaderStatus(AagPayloadStatus status)
        {
            switch (status)
            {
                case AagPayloadStatus.NotSent: return SbrEnums.SbrHeaderStatus.NotSent;
                case AagPayloadStatus.AwaitingResponse:
                case AagPayloadStatus.Queued:
                case AagPayloadStatus.Processing:
                case AagPayloadStatus.Working:
                case AagPayloadStatus.Progressing: return SbrEnums.SbrHeaderStatus.AwaitingResponse;
                case AagPayloadStatus.Pending: return SbrEnums.SbrHeaderStatus.AwaitingFinalisation;
                case AagPayloadStatus.Received: return SbrEnums.SbrHeaderStatus.Received;
                case AagPayloadStatus.Accepted:
                case AagPayloadStatus.Accepted_with_error:
                case AagPayloadStatus.Success:
                case AagPayloadStatus.Passed: return SbrEnums.SbrHeaderStatus.Lodged;
                case AagPayloadStatus.Rejected: return SbrEnums.SbrHeaderStatus.Rejected;
                case AagPayloadStatus.Expired:
                case AagPayloadStatus.Stopped:
                case AagPayloadStatus.Cancelled: return SbrEnums.SbrHeaderStatus.Failure;
                default: return SbrEnums.SbrHeaderStatus.Error;
            }
        }
    }
}
