namespace SbrConnectUtilsLib
{
    /// <summary>
    /// The gateway's reply to a batch lodgement that it took: {"result":"Success","requestId":...}.
    /// The request id is the receipt the result is later queried with.
    /// </summary>
    public class BatchLodgeResponseSuccess
    {
        public string Result { get; set; }
        public string RequestId { get; set; }
    }

    /// <summary>
    /// The gateway's refusal of a batch lodgement: {"code":...,"message":...}; code 3 is a
    /// document id it has already had.
    /// </summary>
    public class BatchLodgeResponseError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The gateway's reply when the token is refused: {"message":"Unauthorized"}.
    /// </summary>
    public class BatchLodgeResponseUnauthorised
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// What AagConnect.DoLodge made of the gateway's reply. The receipt id comes from a
    /// successful reply; any other reply has none.
    /// </summary>
    public class BatchLodgeResult
    {
        public object BatchLodgeResponse { get; set; }
        public string ErrorMessage { get; set; }
        public string ResponsePayload { get; set; }
        public bool SuccessfulInteraction { get; set; }
        public AagEnums.AagPayloadStatus Status { get; set; }
        public string ReceiptId => (BatchLodgeResponse as BatchLodgeResponseSuccess)?.RequestId;
    }
}
