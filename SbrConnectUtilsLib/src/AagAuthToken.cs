namespace SbrConnectUtilsLib
{
    /// <summary>
    /// The onboarding request: packet type 6 asks for a first token, 7 refreshes one; the ids go
    /// comma-joined in tertiaryData.
    /// </summary>
    public class AagAuthTokenRequest
    {
        public int packetType { get; set; }
        public string tertiaryData { get; set; }
    }

    /// <summary>
    /// The onboarding reply: State 0 is success, with the token in UserIdentifier; any other
    /// state carries the reason in Message.
    /// </summary>
    public class AagAuthTokenResponse
    {
        public int State { get; set; }
        public string UserIdentifier { get; set; }
        public string Message { get; set; }
    }
}
