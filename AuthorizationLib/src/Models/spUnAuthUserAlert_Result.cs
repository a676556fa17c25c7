/*
 * Row shape from spUnAuthUserAlert: unlike the large-data row it has a nullable UserID and no
 * Headers or Params; PayrollDatabaseID stays non-nullable, so each row must carry one.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class spUnAuthUserAlert_Result
    {
        public long SessionID { get; set; }
        public Nullable<int> UserID { get; set; }
        public string UserName { get; set; }
        public Nullable<System.DateTime> Timestamp { get; set; }
        public string Action { get; set; }
        public string SourceAddress { get; set; }
        public string Resource { get; set; }
        public string StatusCode { get; set; }
        public string PayrollDatabaseToken { get; set; }
        public int PayrollDatabaseID { get; set; }
        public Nullable<System.Guid> CorrelationId { get; set; }
        public string Response { get; set; }
        public string HttpErrorMessage { get; set; }
    }
}
