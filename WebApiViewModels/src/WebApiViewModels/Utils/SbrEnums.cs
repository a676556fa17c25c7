using System.ComponentModel;

namespace WebApiViewModels.Utils
{
    /// <summary>
    /// The SBR status and type enums. The values are stored as ints in the header and connection
    /// rows, and the service type names are stored as text in SbrHeader.ServiceType.
    /// </summary>
    public static class SbrEnums
    {
        /// <summary>
        /// Header status used by the gateway workflows. NotSent is a new header, and ERROR is the
        /// 10 the gateway controllers also write as a plain number.
        /// </summary>
        public enum SbrHeaderStatus
        {
            NotSent = 0,
            AwaitingResponse = 1,
            AwaitingFinalisation = 2,
            Pending = 3,
            Received = 4,
            Processed = 5,
            Transacted = 6,
            Lodged = 7,
            Questioned = 8,
            Rejected = 9,
            ERROR = 10,
            Error = 11,
            Failure = 12
        }

        /// <summary>
        /// Matched by name against the trimmed service type text of a header.
        /// </summary>
        public enum SbrPayEventTypes
        {
            PayEvent,
            PayEvent0001,
            PayEvent0002
        }

        /// <summary>
        /// The outstanding headers are looked up by these names, and every member must carry a
        /// Description, which the lodgement reads before it sends.
        /// </summary>
        public enum SbrServiceTypes
        {
            [Description("Pay event submit (PAYEVNT.0002)")]
            Pe002Submit,
            [Description("Pay event update (PAYEVNT.0002)")]
            Pe002Update
        }

        /// <summary>
        /// Header status written by the lodgement. Headers with status 0, 5, or 7 once its retry
        /// time has passed, are picked up again, so ConnectionIssue is 7 and the end states avoid 0
        /// and 5.
        /// </summary>
        public enum SbrStatusEnum
        {
            InProgress = 1,
            Complete = 2,
            InError = 3,
            PostPossible = 4,
            ConnectionIssue = 7
        }

        public enum SbrConnectionStatusEnum
        {
            InProgress = 1,
            Complete = 2,
            InError = 3,
            ConnectionIssue = 7
        }
    }
}
