/*
 * Holds server, database and login details for two databases, the payroll one and the common one,
 * with an ApiKey guid and a bypass flag plus its last update time.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class ClientServerConnection
    {
        public int ClientServerConnectionId { get; set; }
        /// <summary>
        /// Nullable, so by convention the link to PayrollDatabase is optional and the row can exist
        /// without one.
        /// </summary>
        public Nullable<int> PayrollDatabaseId { get; set; }
        public string PayrollDbServerName { get; set; }
        public string PayrollDbName { get; set; }
        public string PayrollDbUserName { get; set; }
        public string PayrollDbPassword { get; set; }
        public string CommonDbServerName { get; set; }
        public string CommonDbName { get; set; }
        public string CommonDbUserName { get; set; }
        public string CommonDbPassword { get; set; }
        public System.Guid ApiKey { get; set; }
        public Nullable<System.DateTime> CreatedDatetime { get; set; }
        public Nullable<System.DateTime> ModifiedDatetime { get; set; }
        public Nullable<bool> BypassSignalR { get; set; }
        public Nullable<System.DateTime> BypassSignalRLastUpdate { get; set; }
    
        public virtual PayrollDatabase PayrollDatabase { get; set; }
    }
}
