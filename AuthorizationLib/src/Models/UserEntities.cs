/*
 * Gives the library typed access to each table and view through its DbSet properties, and runs
 * five stored procedures through the underlying ObjectContext. Setup goes in a fixed order: the
 * static constructor turns off database initialisation once per AppDomain, each instance binds to
 * a connection string, and OnModelCreating builds the model on first use, supplying the keys,
 * column names and links that naming conventions alone can't find.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.ModelConfiguration.Conventions;
    
    /// <summary>
    /// Context over the authorisation database: the model is built in code from the entity
    /// classes (the database-first model file is absent), and entities are plain classes without
    /// lazy-loading proxies. The connection string is a plain SqlClient one.
    /// </summary>
    public class UserEntities : DbContext
    {
        /// <summary>
        /// Runs once, before the first instance; with a null initializer EF neither creates the
        /// schema nor checks it against the model, so a mismatch shows up only when queries or
        /// saves run.
        /// </summary>
        static UserEntities()
        {
            // The database exists already: never create or change it.
            Database.SetInitializer<UserEntities>(null);
        }

        /// <summary>
        /// The default resolves the UserEntities entry from the application's configuration; a
        /// caller can pass a full connection string or another name= entry instead.
        /// </summary>
        public UserEntities(string connectionString = "name=UserEntities")
            : base(connectionString)
        {
            // With no proxies, virtual navigation properties are never lazy-loaded: related rows
            // arrive only through Include, explicit loading or entities this context already
            // tracks, and changes are found by snapshot comparison at SaveChanges.
            this.Configuration.ProxyCreationEnabled = false;
        }

        /// <summary>
        /// EF runs this once per context type and caches the model, so edits here take effect only
        /// in a new process.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables are named as the classes; what the names alone don't say is mapped here.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // These types lack a property named Id or the class name plus Id, so their keys are
            // set here; the views use composite keys, e.g. a vPermissionSummary row is identified
            // by UserId and PermissionId together.
            modelBuilder.Entity<SessionLog>().HasKey(s => s.SessionId);
            modelBuilder.Entity<vPermissionSummary>().HasKey(v => new { v.UserId, v.PermissionId });
            modelBuilder.Entity<vCountsDaily>().HasKey(v => new { v.CustomerName, v.LoginName, v.Resource });
            modelBuilder.Entity<vCountsHourly>().HasKey(v => new { v.CustomerName, v.LoginName, v.Resource });

            // A C# member can't share its class's name, so each text key lives in a property
            // ending in 1 and is mapped back to the column named like the class.
            modelBuilder.Entity<AlertCategory>().HasKey(c => c.AlertCategory1).Property(c => c.AlertCategory1).HasColumnName("AlertCategory");
            modelBuilder.Entity<AlertScope>().HasKey(c => c.AlertScope1).Property(c => c.AlertScope1).HasColumnName("AlertScope");
            modelBuilder.Entity<AlertSeverity>().HasKey(c => c.AlertSeverity1).Property(c => c.AlertSeverity1).HasColumnName("AlertSeverity");
            // HasOptional lets a null text key mean the definition has no category, scope or
            // severity.
            modelBuilder.Entity<AlertDefinition>().HasOptional(d => d.AlertCategory1).WithMany(c => c.AlertDefinition).HasForeignKey(d => d.AlertCategory);
            modelBuilder.Entity<AlertDefinition>().HasOptional(d => d.AlertScope1).WithMany(c => c.AlertDefinition).HasForeignKey(d => d.AlertScope);
            modelBuilder.Entity<AlertDefinition>().HasOptional(d => d.AlertSeverity1).WithMany(c => c.AlertDefinition).HasForeignKey(d => d.AlertSeverity);

            // Group and Resource trees: Group2 / Resource2 is the parent.
            modelBuilder.Entity<Group>().HasOptional(g => g.Group2).WithMany(g => g.Group1).HasForeignKey(g => g.ParentGroupId);
            modelBuilder.Entity<Resource>().HasOptional(r => r.Resource2).WithMany(r => r.Resource1).HasForeignKey(r => r.ParentResourceId);
            // SenderUserId doesn't follow the UserId naming, so the link is declared here;
            // HasRequired matches the non-nullable column.
            modelBuilder.Entity<Notification>().HasRequired(n => n.User).WithMany(u => u.Notification).HasForeignKey(n => n.SenderUserId);

            // Many-to-many links, each through a table of the two ids.
            modelBuilder.Entity<User>().HasMany(u => u.PayrollDatabase).WithMany(p => p.User)
                .Map(m => m.ToTable("UserPayrollDatabase").MapLeftKey("UserId").MapRightKey("PayrollDatabaseId"));
            // MapLeftKey names the column for the entity HasMany is called on, so here CustomerId
            // is left and PayrollDatabaseId right; swapping them would point each id at the wrong
            // table.
            modelBuilder.Entity<Customer>().HasMany(c => c.PayrollDatabase).WithMany(p => p.Customer)
                .Map(m => m.ToTable("CustomerPayrollDatabase").MapLeftKey("CustomerId").MapRightKey("PayrollDatabaseId"));
            modelBuilder.Entity<Customer>().HasMany(c => c.User).WithMany(u => u.Customer)
                .Map(m => m.ToTable("CustomerUser").MapLeftKey("CustomerId").MapRightKey("UserId"));
            modelBuilder.Entity<User>().HasMany(u => u.Group).WithMany(g => g.User)
                .Map(m => m.ToTable("UserGroup").MapLeftKey("UserId").MapRightKey("GroupId"));

            // Webhook targets belong to a database by its token (ApiKey), which is not its key.
            modelBuilder.Entity<PayrollDatabase>().Ignore(p => p.WebhookTargets);
        }
    
        /// <summary>
        /// With pluralising off, each entity type maps to a table or view named exactly as its
        /// class.
        /// </summary>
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
        public virtual DbSet<WebhookDeliveryLog> WebhookDeliveryLog { get; set; }
    
        /// <summary>
        /// Runs the procedure with one guid argument and returns the rows-affected count from
        /// ExecuteFunction.
        /// </summary>
        public virtual int uspSetDefaultDatabasePermissions(Nullable<System.Guid> payrollToken)
        {
            // With no value the parameter is built from its type instead, so the procedure gets a
            // guid-typed NULL.
            var payrollTokenParameter = payrollToken.HasValue ?
                new ObjectParameter("payrollToken", payrollToken) :
                new ObjectParameter("payrollToken", typeof(System.Guid));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDefaultDatabasePermissions", payrollTokenParameter);
        }
    
        /// <summary>
        /// Same pattern with an int; uspSetDefaultUserPermissions(null) sends userId as an
        /// int-typed NULL.
        /// </summary>
        public virtual int uspSetDefaultUserPermissions(Nullable<int> userId)
        {
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDefaultUserPermissions", userIdParameter);
        }
    
        /// <summary>
        /// Returns rows instead of a count, each a single nullable int; the ObjectResult can be
        /// enumerated only once, so copy it to a list if it is needed twice.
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
        /// Maps the procedure's rows by column name onto spLargeDataAlert_Result; a null
        /// lastRunDate goes out as a DateTime-typed NULL.
        /// </summary>
        public virtual ObjectResult<spLargeDataAlert_Result> spLargeDataAlert(Nullable<System.DateTime> lastRunDate)
        {
            var lastRunDateParameter = lastRunDate.HasValue ?
                new ObjectParameter("LastRunDate", lastRunDate) :
                new ObjectParameter("LastRunDate", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<spLargeDataAlert_Result>("spLargeDataAlert", lastRunDateParameter);
        }
    
        /// <summary>
        /// Same as spLargeDataAlert but with rows shaped as spUnAuthUserAlert_Result.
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
