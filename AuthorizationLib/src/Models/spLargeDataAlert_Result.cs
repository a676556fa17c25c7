/*
 * Row shape from spLargeDataAlert: session log columns plus UserID and PayrollDatabaseID, both
 * non-nullable, so each returned row needs a value in both or materialisation fails.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class spLargeDataAlert_Result
    {
        public long SessionID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public Nullable<System.DateTime> Timestamp { get; set; }
        public string Action { get; set; }
        public string SourceAddress { get; set; }
        public string Resource { get; set; }
        public string Headers { get; set; }
        public string Params { get; set; }
        public string StatusCode { get; set; }
        public string PayrollDatabaseToken { get; set; }
        public int PayrollDatabaseID { get; set; }
        public Nullable<System.Guid> CorrelationId { get; set; }
        public string Response { get; set; }
        public string HttpErrorMessage { get; set; }
    }
}
