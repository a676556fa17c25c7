/*
 * Flat row that puts an alert instance beside its definition's category, severity, scope and name,
 * a login name, and a database's name, alias and token; the user and database fields are nullable,
 * since an instance may lack either link.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class uspGetUsersAlerts_Result
    {
        public int AlertInstanceId { get; set; }
        public int AlertDefinitionId { get; set; }
        public string AlertCategory { get; set; }
        public string AlertSeverity { get; set; }
        public string AlertScope { get; set; }
        public string AlertName { get; set; }
        public string AlertDetails { get; set; }
        public string LoginName { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<int> PayrollDatabaseId { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseAlias { get; set; }
        public Nullable<System.Guid> PayrollDatabaseToken { get; set; }
        public Nullable<System.DateTime> AlertDate { get; set; }
    }
}
