/*
 * Central row for a payroll database: identified by PayrollDatabaseId and a separate
 * PayrollDatabaseToken guid, it requires a DatabaseType and gathers alert instances, hub
 * connections, permissions, client server connections, and the users and customers linked through
 * the context's link tables. WebhookTargets lives only in memory, since the context ignores it.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class PayrollDatabase
    {
        /// <summary>
        /// Login fields start non-null and ApiVersion starts at "1", so a new row saved without
        /// setting them stores these values rather than NULL.
        /// </summary>
        public PayrollDatabase()
        {
            LoginId = "";
            LoginPassword = "";
            ApiVersion = "1";
            this.AlertInstance = new HashSet<AlertInstance>();
            this.HubConnection = new HashSet<HubConnection>();
            this.Permission = new HashSet<Permission>();
            this.Customer = new HashSet<Customer>();
            this.User = new HashSet<User>();
            this.ClientServerConnection = new HashSet<ClientServerConnection>();
            WebhookTargets = new HashSet<WebhookTarget>();
        }

        /// <summary>
        /// Please don't markup this table with any of the auto-generated timestamp attributes.
        /// Doing so will cause database commits to fail because the data being commited will be out-of-date.
        /// </summary>
        public int PayrollDatabaseId { get; set; }
        public System.Guid PayrollDatabaseToken { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public int DatabaseTypeId { get; set; }
        public string DatabaseAlias { get; set; }
        public int Status { get; set; }
        public string SchemaName { get; set; }
        public string LoginId { get; set; }
        public string LoginPassword { get; set; }
        public string ApiVersion { get; set; }

        public virtual ICollection<AlertInstance> AlertInstance { get; set; }
        public virtual DatabaseType DatabaseType { get; set; }
        public virtual ICollection<HubConnection> HubConnection { get; set; }
        public virtual ICollection<Permission> Permission { get; set; }
        public virtual ICollection<Customer> Customer { get; set; }
        public virtual ICollection<User> User { get; set; }
        public virtual ICollection<ClientServerConnection> ClientServerConnection { get; set; }
        /// <summary>
        /// Ignored by the context: never loaded or saved, it stays the empty set from the
        /// constructor unless code fills it.
        /// </summary>
        public virtual ICollection<WebhookTarget> WebhookTargets { get; set; }
    }
}
