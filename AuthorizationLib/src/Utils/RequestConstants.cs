/*
 * Shared string constants for headers, authentication schemes, and action, resource and database
 * type names. Also holds the Credentials record that AuthenticationHelper fills from request
 * headers.
 */
namespace AuthorizationLib.Utils
{
    /// <summary>
    /// "Basic" is both the WWW-Authenticate challenge value and the scheme matched when parsing.
    /// AuthenticationHelper.HttpAuthenticationSchemeBasic aliases it.
    /// </summary>
    public sealed class RequestHeaderString
    {
        /// <summary>
        /// AuthenticationHelper Base64-decodes this header's value into Credentials.PayrollToken.
        /// </summary>
        public const string ApiKeyHeaderName = "Api-Key";
        public const string AuthorizationHeaderName = "Authorization";
        public const string BasicAuthResponseHeader = "WWW-Authenticate";
        public const string BasicAuthResponseHeaderValue = "Basic";
        public const string BearerAuthResponseHeaderValue = "Bearer";
    }

    public sealed class ActionType
    {
        public const string Get = "Get";
        public const string Insert = "Insert";
        public const string Delete = "Delete";
        public const string Update = "Update";
    }

    public sealed class ResourceType
    {
        public const string User = "User";
        public const string Employee = "Employee";
        public const string ChangeEmployee = "ChangeEmployee";
        public const string ChangeEmployeeStatusUpdate = "ChangeEmployeeStatusUpdate";
        public const string LeavePlanning = "LeavePlanning";
        public const string LeavePlanningStatusUpdate = "LeavePlanningStatusUpdate";
        public const string Leave = "Leave";
        public const string Database = "Database";
        public const string Dashboard = "Dashboard";
        public const string MifData = "MifData";
        public const string MifDataStatusUpdate = "MifDataStatusUpdate";
        public const string ServiceInfo = "ServiceInfo";
        public const string Version = "Version";
        public const string VersionDetail = "VersionDetail";
        public const string PayAdvice = "PayAdvice";
        public const string PaymentSummary = "PaymentSummary";
        public const string LeaveApplication = "LeaveApplication";
        public const string LeaveApplicationStatusUpdate = "LeaveApplicationStatusUpdate";
        public const string LeaveReason = "LeaveReason";
        public const string PayrollMaintenance = "PayrollMaintenance";
        public const string Transaction = "Transaction";
        public const string CustomData = "CustomData";
        public const string CustomDataAdmin = "CustomDataAdmin";
        public const string Webhooks = "Webhooks";
        public const string WebhookLog = "WebhookLog";
        public const string AuditLogs = "AuditLogs";
    }

    public sealed class DatabaseType
    {
        public const string Valbedor = "Valbedor";
        public const string FenteVik = "FenteVik";
        public const string Admin = "Admin";
    }

    /// <summary>
    /// Result of header parsing, filled by AuthenticationHelper.GetCredentials and
    /// ParseAuthorizationHeader.
    /// </summary>
    public class Credentials
    {
        public string Username { get; set; }
        /// <summary>
        /// Plain text decoded from a Basic header; empty for Bearer or failed parses.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Decoded Api-Key text; empty when the header is absent or not valid Base64.
        /// </summary>
        public string PayrollToken { get; set; }
        public string AuthType { get; set; }
        public string DisplayError { get; set; }
        /// <summary>
        /// Combines DisplayError with the exception message, and LoggingHandler stores it in
        /// request-stage log rows.
        /// </summary>
        public string InternalError { get; set; }
    }
}
