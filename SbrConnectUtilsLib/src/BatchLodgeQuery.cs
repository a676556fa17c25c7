using System;
using System.Collections.Generic;

namespace SbrConnectUtilsLib
{
    /// <summary>
    /// The gateway's reply to a result query: {"status":...,"messages":[{"location":...,
    /// "message":...}]}. A message's location is the employee row id its employee document was
    /// lodged under (see AagPayloadHelper); a message without one is about the employer.
    /// </summary>
    public class BatchLodgeQueryResponse
    {
        public string Status { get; set; }
        public List<BatchLodgeQueryMessage> Messages { get; set; }
    }

    public class BatchLodgeQueryMessage
    {
        public string Location { get; set; }
        public string Message { get; set; }
    }

    public class EmployerError
    {
        public string Message { get; set; }
    }

    public class EmployeeError
    {
        public int LocationAsId { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A result query's reply, read into a status and the employer's and employees' messages.
    /// A null reply (the body "null") leaves the status Unknown, no message and no lists' items.
    /// ErrorMessage is the gateway's status text, which the workflow stores as the header's
    /// response.
    /// </summary>
    public class BatchLodgeQueryResult
    {
        public BatchLodgeQueryResponse BatchLodgeQueryResponse { get; }
        public string ErrorMessage { get; set; }
        public string ResponsePayload { get; set; }
        public bool SuccessfulInteraction { get; set; }
        public AagEnums.AagPayloadStatus Status { get; set; }
        public List<EmployerError> EmployerErrorList { get; } = new List<EmployerError>();
        public List<EmployeeError> EmployeeErrorList { get; } = new List<EmployeeError>();

        public BatchLodgeQueryResult(BatchLodgeQueryResponse batchLodgeQueryResponse)
        {
            BatchLodgeQueryResponse = batchLodgeQueryResponse;
            if (batchLodgeQueryResponse == null)
            {
                Status = AagEnums.AagPayloadStatus.Unknown;
                return;
            }

            Status = Enum.TryParse(batchLodgeQueryResponse.Status, true, out AagEnums.AagPayloadStatus status)
                ? status
                : AagEnums.AagPayloadStatus.Unknown;
            ErrorMessage = batchLodgeQueryResponse.Status;

            foreach (var message in batchLodgeQueryResponse.Messages ?? new List<BatchLodgeQueryMessage>())
            {
                if (int.TryParse(message.Location, out var locationAsId))
                {
                    EmployeeErrorList.Add(new EmployeeError { LocationAsId = locationAsId, Message = message.Message });
                }
                else
                {
                    EmployerErrorList.Add(new EmployerError { Message = message.Message });
                }
            }
        }
    }
}
