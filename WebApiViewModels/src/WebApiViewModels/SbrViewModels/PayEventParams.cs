namespace WebApiViewModels.SbrViewModels
{
    /// <summary>
    /// Read as JSON from SbrHeader.ServiceParameters; the BMS, retry and working folder values
    /// are then filled in before the send.
    /// </summary>
    public class PayEventParams
    {
        public string workingDirectory { get; set; }
        public string AusKeyXml { get; set; }
        public string AusKeyId { get; set; }
        public string AusKeyPassword { get; set; }
        public string BmsId { get; set; }
        public string BmsVendor { get; set; }
        public string BmsName { get; set; }
        public string BmsVersion { get; set; }
        public string Ebms3ServiceName { get; set; }
        public string Ebms3Action { get; set; }
        public string Ebms3Type { get; set; }
        public int RetrySeconds { get; set; }
        public int RetryCount { get; set; }
    }
}
