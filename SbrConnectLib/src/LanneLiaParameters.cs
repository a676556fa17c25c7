using System.Configuration;
using WebApiViewModels.Utils;

namespace SbrConnectLib
{
    /// <summary>
    /// The /sbr command line, as the parser fills it, plus what the workflows work out from the
    /// header (message id, service type and pay event type).
    /// </summary>
    public class LanneLiaParameters
    {
        public ProcessingOption Option { get; set; }
        public string ClientId { get; set; }
        public int SbrHeaderId { get; set; }
        public string ProductId { get; set; }
        public string Environment { get; set; }
        public string DbType { get; set; }
        public string DbServerName { get; set; }
        public string DbName { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string BmsName { get; set; }
        public string BmsVendor { get; set; }
        public string BmsVersion { get; set; }
        public string FileName { get; set; }
        public SbrGateway Gateway { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public string SoftwareSubscriptionId { get; set; }
        public string id1 { get; set; }
        public string id2 { get; set; }
        public string id3 { get; set; }
        public string id4 { get; set; }
        public string CmnDbServerName { get; set; }
        public string CmnDbName { get; set; }
        public string CmnDbUserName { get; set; }
        public string CmnDbPassword { get; set; }

        /// <summary>
        /// The gateway's base URL, ending in '/': the program's config setting
        /// "RequestURI.{Gateway}.{Environment}", such as RequestURI.AccessATO.Production.
        /// </summary>
        public string RequestURI
        {
            get { return ConfigurationManager.AppSettings["RequestURI." + Gateway + "." + Environment]; }
        }

        public string MessageId { get; set; }
        public LanneLiaServiceTypes ServiceType { get; set; }
        public SbrEnums.SbrPayEventTypes SbrPayEventType { get; set; }
    }

    /// <summary>
    /// The exit codes of /sbr. OK and Success are one value; the others are the codes the program
    /// itself exits with for bad parameters (1), refused credentials (4) and other errors (10).
    /// </summary>
    public enum McsExitCodes
    {
        OK = 0,
        Success = OK,
        InvalidParamsError = 1,
        UnauthorisedError = 4,
        UnknownError = 10
    }

    public enum SbrGateway
    {
        LanneLia,
        AccessATO
    }

    /// <summary>
    /// -o: check the gateway credentials only, or work on the header named by -s.
    /// </summary>
    public enum ProcessingOption
    {
        AuthenticateCredential,
        ProcessSbrHeader
    }

    public enum LanneLiaServiceTypes
    {
        AuthenticateCredential,
        SubmitReport,
        SubmitUpdate,
        PreSubmitReport,
        PreSubmitUpdate,
        GetResult,
        ExportXMLReport,
        Unknown
    }
}
