/*
 * Log row for one request: user, time, action, source, resource, headers, params, status, response
 * and error text, with the database token kept as plain text and no link to PayrollDatabase.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class SessionLog
    {
        /// <summary>
        /// The key is set in the context, since the name doesn't match SessionLogId; it is a long.
        /// </summary>
        public long SessionId { get; set; }
        public string UserName { get; set; }
        public Nullable<System.DateTime> Timestamp { get; set; }
        public string Action { get; set; }
        public string SourceAddress { get; set; }
        public string Resource { get; set; }
        public string Headers { get; set; }
        public string Params { get; set; }
        public string StatusCode { get; set; }
        public string PayrollDatabaseToken { get; set; }
        public Nullable<System.Guid> CorrelationId { get; set; }
        public string Response { get; set; }
        public string HttpErrorMessage { get; set; }
    }
}
