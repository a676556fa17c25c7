namespace AuthorizationLib.Models
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    /// <summary>
    /// Database-first context: the model comes from the mapping, not code, and entities are plain
    /// classes without lazy-loading proxies.
    /// </summary>
    public class UserEntities : DbContext
    {
        /// <summary>
        /// Defaults to the named connection "UserEntities" in config; another connection string may
        /// be passed.
        /// </summary>
        public UserEntities(string connectionString = "name=UserEntities")
            : base(connectionString)
        {
            // With proxies off, navigation properties load only when included or loaded
            // explicitly.
            this.Configuration.ProxyCreationEnabled = false;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Building the model from code is refused; it must come from the existing mapping.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Action> Action { get; set; }
        public DbSet<AlertCategory> AlertCategory { get; set; }
        public DbSet<AlertDefinition> AlertDefinition { get; set; }
        public DbSet<AlertDismissed> AlertDismissed { get; set; }
        public DbSet<AlertInstance> AlertInstance { get; set; }
        public DbSet<AlertScope> AlertScope { get; set; }
        public DbSet<AlertSeverity> AlertSeverity { get; set; }
        public DbSet<Customer> Customer { get; set; }
        public DbSet<DatabaseType> DatabaseType { get; set; }
        public DbSet<GlobalConfig> GlobalConfig { get; set; }
        public DbSet<Group> Group { get; set; }
        public DbSet<HubConnection> HubConnection { get; set; }
        public DbSet<Notification> Notification { get; set; }
        public DbSet<PayrollDatabase> PayrollDatabase { get; set; }
        public DbSet<Permission> Permission { get; set; }
        public DbSet<Resource> Resource { get; set; }
        public DbSet<ResourceType> ResourceType { get; set; }
        public DbSet<SessionLog> SessionLog { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<UserType> UserType { get; set; }
        public DbSet<vCountsDaily> vCountsDaily { get; set; }
        public DbSet<vCountsHourly> vCountsHourly { get; set; }
        public DbSet<vPermissionSummary> vPermissionSummary { get; set; }
        public DbSet<Version> Version { get; set; }
        public DbSet<VersionDetail> VersionDetail { get; set; }
        public DbSet<ClientServerConnection> ClientServerConnection { get; set; }
        public DbSet<BypassSignalRConfig> BypassSignalRConfig { get; set; }
        public DbSet<WebhookTarget> WebhookTarget { get; set; }
        /// <summary>
        /// Only this set is virtual, so only it can be overridden in a subclass.
        /// </summary>
        public virtual DbSet<WebhookDeliveryLog> WebhookDeliveryLog { get; set; }
    
        /// <summary>
        /// Runs the stored procedure that applies default permissions for a payroll database token.
        /// </summary>
        public virtual int uspSetDefaultDatabasePermissions(Nullable<System.Guid> payrollToken)
        {
            // A null token is sent as a typed null parameter, so the procedure still gets a Guid
            // argument.
            var payrollTokenParameter = payrollToken.HasValue ?
                new ObjectParameter("payrollToken", payrollToken) :
                new ObjectParameter("payrollToken", typeof(System.Guid));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDefaultDatabasePermissions", payrollTokenParameter);
        }
    
        /// <summary>
        /// Runs the stored procedure that applies default permissions for a user; null sends a
        /// typed null.
        /// </summary>
        public virtual int uspSetDefaultUserPermissions(Nullable<int> userId)
        {
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDefaultUserPermissions", userIdParameter);
        }
    
        /// <summary>
        /// Dismisses alerts for the logged-in user; both ids may be null and are sent as typed
        /// nulls.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> uspDismissUsersAlerts(Nullable<int> loggedInUserId, Nullable<int> alertInstanceId)
        {
            var loggedInUserIdParameter = loggedInUserId.HasValue ?
                new ObjectParameter("LoggedInUserId", loggedInUserId) :
                new ObjectParameter("LoggedInUserId", typeof(int));
    
            var alertInstanceIdParameter = alertInstanceId.HasValue ?
                new ObjectParameter("AlertInstanceId", alertInstanceId) :
                new ObjectParameter("AlertInstanceId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("uspDismissUsersAlerts", loggedInUserIdParameter, alertInstanceIdParameter);
        }
    
        /// <summary>
        /// Returns large-data alert rows after lastRunDate; null sends a typed null date.
        /// </summary>
        public virtual ObjectResult<spLargeDataAlert_Result> spLargeDataAlert(Nullable<System.DateTime> lastRunDate)
        {
            var lastRunDateParameter = lastRunDate.HasValue ?
                new ObjectParameter("LastRunDate", lastRunDate) :
                new ObjectParameter("LastRunDate", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<spLargeDataAlert_Result>("spLargeDataAlert", lastRunDateParameter);
        }
    
        /// <summary>
        /// Returns unauthorised-user alert rows after lastRunDate; null sends a typed null date.
        /// </summary>
        public virtual ObjectResult<spUnAuthUserAlert_Result> spUnAuthUserAlert(Nullable<System.DateTime> lastRunDate)
        {
            var lastRunDateParameter = lastRunDate.HasValue ?
                new ObjectParameter("LastRunDate", lastRunDate) :
                new ObjectParameter("LastRunDate", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<spUnAuthUserAlert_Result>("spUnAuthUserAlert", lastRunDateParameter);
        }
    }
}
