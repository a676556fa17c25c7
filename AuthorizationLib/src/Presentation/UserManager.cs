/*
 * Manages the accounts, payroll databases, customers, notifications, hub connections, request
 * logs, versions and client-server connection settings held in the authorization store, all
 * through one Entity Framework context. Most writes load the stored entity through a lookup
 * method, copy fields onto it and call SaveChanges, so they rely on the context's change tracker
 * for the whole call. Creating users, payroll databases and customers is followed by a stored
 * procedure that sets default permissions, and it runs only after the row has been saved. A
 * separate connection factory is used only to create SQL logins in a payroll database when
 * row-level security is on. Several methods switch off proxy creation and lazy loading, and these
 * settings stay off for later calls on the same instance.
 */
namespace AuthorizationLib.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security.Cryptography;
    using AuthorizationLib.Utils;
    using AuthorizationLib.Models;
    using WebApiViewModels.ViewModels;
    using AuthorizationLib.ViewModel;
    using Version = AuthorizationLib.Models.Version;
    using DatabaseType = AuthorizationLib.Models.DatabaseType;
    using Resource = AuthorizationLib.Resource;

    /// <summary>
    /// Disposing the manager disposes the context it was given, so the caller hands ownership of
    /// that context to this object.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserManager: IUserManager, IDisposable
    {
        /// <summary>
        /// The one tracked context that every data method reads and writes. Entities loaded by one
        /// method stay tracked and can be saved by a later SaveChanges call.
        /// </summary>
        private UserEntities _context;
        /// <summary>
        /// Records that Dispose has already run, so a second call does not dispose the context
        /// again.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Opens raw SQL connections for ApplyDbLogin, which is the only member that uses it.
        /// </summary>
        private readonly ISqlConnectionFactory _sqlConnectionFactory;

        public UserManager(UserEntities context)
        {
            _context = context;
            // The factory uses the context's own connection string, so logins are created on the
            // same server. ApplyDbLogin may change the database name in that string.
            _sqlConnectionFactory = new SqlConnectionFactory(context.Database.Connection.ConnectionString);
        }

        /// <summary>
        /// Sets only the factory and leaves _context null. Any method that queries through _context
        /// throws a NullReferenceException on an instance built this way.
        /// </summary>
        public UserManager(ISqlConnectionFactory connectionFactory)
        {
            _sqlConnectionFactory = connectionFactory;
        }

        /// <summary>
        /// Standard dispose pattern: the context is disposed only on the explicit Dispose path. The
        /// null-conditional call covers instances built with the factory-only constructor.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        { 
            if (!this.disposed) 
            { 
                if (disposing) 
                { 
                    _context?.Dispose(); 
                } 
            } 
            this.disposed = true; 
        } 
  
        public void Dispose() 
        { 
            this.Dispose(true); 
            GC.SuppressFinalize(this); 
        }

        #region User management
        /// <summary>
        /// Get a user by username.
        /// </summary>
        /// <param name="userName">The username of the user to get.</param>
        /// 
        /// <returns>The requested user.</returns>
        public User GetUser(string userName)
        {
            // The eager includes load payroll databases, their types and the user type, so callers
            // can read them even after lazy loading is switched off. The query is still deferred
            // at this point.
            var u = _context.User.Include("PayrollDatabase").Include("UserType").Include("PayrollDatabase.DatabaseType").Where(u => u.LoginName == userName);

            // Count() and FirstOrDefault() each send their own query. More than one row is treated
            // as a data error, and zero rows returns null.
            if (u.Count() > 1)
            {
                throw new AuthenticationException("Duplicate User accounts in getUser");
            }
            return u.FirstOrDefault();
        }

        /// <summary>
        /// Get a user by user Id.
        /// </summary>
        /// <param name="userId">The user Id of the user to get.</param>
        /// 
        /// <returns>The requested user.</returns>
        public User GetUser(int userId)
        {
            // Same lookup and duplicate rule as the login-name overload, keyed by the numeric
            // UserId.
            var u = _context.User.Include("PayrollDatabase").Include("UserType").Include("PayrollDatabase.DatabaseType").Where(u => u.UserId == userId);

            if (u.Count() > 1)
            {
                throw new AuthenticationException("Duplicate User accounts in getUser");
            }
            return u.FirstOrDefault();
        }

        /// <summary>
        /// Get a user by their GUID Id.
        /// </summary>
        /// <param name="guidId">The GUID Id of the user.</param>
        /// 
        /// <returns>The requested user.</returns>
        public User GetUser(Guid guidId)
        {
            // Same lookup keyed by GuidId. This is the overload that the update, delete and
            // password methods use.
            var u = _context.User.Include("PayrollDatabase").Include("UserType").Include("PayrollDatabase.DatabaseType").Where(u => u.GuidId == guidId);

            if (u.Count() > 1)
            {
                throw new AuthenticationException("Duplicate User accounts in getUser");
            }
            return u.FirstOrDefault();
        }

        /// <summary>
        /// Get a list of user IDs and their respective payroll database IDs.
        /// </summary>
        /// <param name="userNames">List of user names to look up</param>
        /// 
        /// <returns>List of tuples with user ID and payroll database ID pairs</returns>
        public List<Tuple<int, int>> GetUserAndPayrollDatabaseIds(List<string> userNames)
        {
            // Matching users are materialized with their payroll databases, and then flattened in
            // memory into one pair per link. For example, user 5 linked to databases 10 and 11
            // yields (5,10) and (5,11). Names that are not found, and users with no databases, add
            // nothing, and an empty name list gives an empty result.
            var userDatabasePairs = _context.User.Include(u => u.PayrollDatabase)
                .Where(u => userNames.Contains(u.LoginName))
                .ToList()
                .SelectMany(
                    u => u.PayrollDatabase,
                    (u, db) => new Tuple<int, int>(u.UserId, db.PayrollDatabaseId)
                );

            return userDatabasePairs.ToList();
        }

        /// <summary>
        /// Update an existing user.
        /// </summary>
        /// <param name="guid">The GUID Id of the user to update.</param>
        /// <param name="user">The updated user details.</param>
        /// <returns>The updated user.</returns>
		public User UpdateUser(Guid guid, User user)
        {
            // disable proxy creation - as this will cause error in LINQ update
            _context.Configuration.ProxyCreationEnabled = false;
            // Both flags stay false on this context after the method returns, so later queries on
            // the same manager also run without proxies or lazy loading.
            _context.Configuration.LazyLoadingEnabled = false;

            User userFromDb = GetUser(guid);
            userFromDb.EmailAddress = user.EmailAddress;
            userFromDb.Description = user.Description;
            userFromDb.UserTypeId = user.UserType.UserTypeId;
            userFromDb.LoginName = user.LoginName;
            userFromDb.Enabled = user.Enabled;
            // Replaces the tracked entity's linked payroll database collection with the caller's
            // collection.
            userFromDb.PayrollDatabase = user.PayrollDatabase;
            userFromDb.Firstname = user.Firstname;
            userFromDb.Lastname = user.Lastname;
            userFromDb.Phone = user.Phone;
            _context.SaveChanges();

            // Returns the caller's object, not the tracked userFromDb. Any value the store sets on
            // save is seen only on the tracked entity.
            return user;
        }

        /// <summary>
        /// Update a user's password.
        /// </summary>
        /// <param name="guid">The user GUID Id of the user to update.</param>
        /// <param name="password">The updated password.</param>
        /// <returns>Whether or not the password was updated successfully.</returns>
        public bool updateUserPassword(Guid guid, String password)
        {
            User user= GetUser(guid);
            // The stored format comes from AuthenticationHelper.EncodePassword, while ValidateUser
            // checks it with PasswordHash.ValidatePassword. The two must agree on that format for
            // logins to keep working.
            user.PasswordHash = AuthenticationHelper.EncodePassword(password);

            // Returns true only when SaveChanges reports at least one written row. An unknown guid
            // throws at the line above before the save is reached.
            if (_context.SaveChanges() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Update the LastLogin field for a user.
        /// </summary>
        /// <param name="guid">The user GUID Id of the user to update.</param>
        /// <returns>Whether or not the date/time was updated successfully.</returns>
        public bool updateUserLastLoginDateTime(Guid guid)
        {
            User user = GetUser(guid);
            // Stores UTC time. The boolean result follows the same rule as updateUserPassword.
            user.DateLastDashboardLogin = DateTime.UtcNow;

            if (_context.SaveChanges() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Update the LastAPILogin field for a user.
        /// </summary>
        /// <param name="guid">The user GUID Id of the user to update.</param>
        /// <returns>Whether or not the date/time was updated successfully.</returns>
        public bool updateUserLastApiAccessDateTime(Guid guid)
        {
            User user = GetUser(guid);
            // Same pattern as the dashboard login stamp, but writes the API access column.
            user.DateLastApiAccess = DateTime.UtcNow;

            if (_context.SaveChanges() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
		/// Deletes a user.
		/// </summary>
        /// <param name="guidId">The user GUID Id of the user to delete.</param>
		/// <returns>Whether or not the user was deleted successfully.</returns>
        public bool DeleteUser(Guid guidId)
        {
            // disable proxy creation - as this will cause error in LINQ update
            _context.Configuration.ProxyCreationEnabled = false;
            _context.Configuration.LazyLoadingEnabled = false;

            User user = GetUser(guidId);
            // An unknown guid returns false here, instead of throwing as the update methods do.
            if (user == null) return false;

            // Soft delete: the row remains and GetUser still finds it, but GetUsers leaves it out
            // because DeleteDate is now set.
            user.Enabled = false;
            user.DeleteDate = DateTime.UtcNow;
		    _context.SaveChanges();

			// Returns true once the save completes, whether or not any column actually changed.
			return true;
		}

        /// <summary>
		/// Will return true if the given username and password match a user in 
		/// the database, otherwise it will return false.
		/// </summary>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns></returns>
		public bool ValidateUser(string username, string password)
        {
            User user = GetUser(username);

            // The && short-circuits, so an unknown name returns false without a hash check.
            // Duplicate login names make GetUser throw instead of returning false.
            return user != null && PasswordHash.ValidatePassword(password, user.PasswordHash);
        }

        /// <summary>
        /// Create a new user.
        /// </summary>
        /// <param name="user">The user object to create.</param>
        /// <param name="password">The password for the new user.</param>
        /// <returns>The new user that was created.</returns>
        public User CreateUser(User user, string password)
        {
            // The catch only rethrows, so each AuthenticationException below reaches the caller
            // unchanged. Nothing is added to the context before the payroll database loop has
            // finished.
            try
            {
                //
                // check password valid before add user
                //
                if (!AuthenticationHelper.ValidPassword(password))
                {
                    // The password rule is checked before any query, so an invalid password fails
                    // even for a login name that is already taken.
                    throw new AuthenticationException(String.Format("The password is not valid"));
                }

                // The username must be unique within the system
                if (GetUser(user.LoginName) != null)
                {
                    // Uniqueness of the login name is checked with GetUser, which also throws if
                    // the store already holds duplicates.
                    throw new AuthenticationException(String.Format("User {0} already exists.", user.LoginName));
                }

                //
                // check duplicate guid
                //
                user.GuidId = Guid.NewGuid();
                // A GUID clash throws at once; the code makes no second attempt with a new GUID.
                if (GetUser(user.GuidId) != null)
                {
                    throw new AuthenticationException(String.Format("User {0} with this GUID already exists.", user.LoginName));
                }

                //
                // encode password
                //
                user.PasswordHash = AuthenticationHelper.EncodePassword(password);
                // CreateDate is always the server's UTC time, whatever the caller sent.
                user.CreateDate = DateTime.UtcNow;

                //
                // null all session field on user creation
                //
                user.DateLastApiAccess = null;
                user.DateLastDashboardLogin = null;

                // A null collection skips this block. Each supplied database is matched only by
                // its token, and its other fields are then overwritten from the stored row.
                if (user.PayrollDatabase != null)
                {
                    PayrollDatabase payrollDatabaseFromDb;
                    //
                    // As token might be modified by client, we get the valid database using token. 
                    //
                    foreach (var p in user.PayrollDatabase)
                    {
                        // The GUID token is turned into a string and parsed back inside
                        // GetPayrollDatabaseByToken, so an empty token only finds a row stored
                        // with that same value.
                        payrollDatabaseFromDb = GetPayrollDatabaseByToken(p.PayrollDatabaseToken.ToString());
                        if (payrollDatabaseFromDb != null)
                        {
                            // Copies the stored id and type, so the link refers to the stored
                            // database and not to whatever id the client sent.
                            p.PayrollDatabaseId = payrollDatabaseFromDb.PayrollDatabaseId;
                            p.DatabaseTypeId = payrollDatabaseFromDb.DatabaseTypeId;

                            p.DatabaseName = payrollDatabaseFromDb.DatabaseName;
                            p.ServerName = payrollDatabaseFromDb.ServerName;
                            p.DatabaseAlias = payrollDatabaseFromDb.DatabaseAlias;

                            // If it is a TRUI, the login creds exist in the view and we should not overwrite.
                            if (!string.IsNullOrEmpty(payrollDatabaseFromDb.LoginId))
                            {
                                // When the stored LoginId is empty, whatever the caller supplied
                                // is kept. The password follows the same rule below.
                                p.LoginId = payrollDatabaseFromDb.LoginId;
                            }
                            if (!string.IsNullOrEmpty(payrollDatabaseFromDb.LoginPassword))
                            {
                                p.LoginPassword = payrollDatabaseFromDb.LoginPassword;
                            }
                        }
                        else
                        {
                            // One unknown token aborts the whole creation, and the user is never
                            // added.
                            throw new AuthenticationException(String.Format("Payroll Database is not valid"));
                        }
                    }
                }
                _context.User.Add(user);
                _context.SaveChanges();

                // Runs after SaveChanges so that the stored procedure finds the saved user row by
                // UserId. It executes as its own command, outside that save.
                ResetUserPermissions(user);

                return user;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
		/// Change a password for the given user after validating the old password.
		/// </summary>
		/// <param name="username">The username of the user for which to change password</param>
		/// <param name="oldPassword">The old password</param>
		/// <param name="newPassword">The new password</param>
		/// <returns>true if success, otherwise false</returns>
		public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // The user is looked up here, and again inside ValidateUser by the same login name.
            User user = GetUser(username);

            // An unknown username returns false without validation.
            if (user != null && ValidateUser(user.LoginName, oldPassword))
            {
                // Reached only when the old password checks out. On a wrong old password or an
                // unknown name, false is returned and the stored hash is left untouched.
                user.PasswordHash = AuthenticationHelper.EncodePassword(newPassword);
                _context.SaveChanges();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deactivates the user with the given username.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="deleteAllRelatedData">Flag which tells whether to delete all related data</param>
        /// <returns>true if the user was successfully deleted</returns>
        public bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            // Only clears Enabled. DeleteDate stays null, so unlike the Guid overload this user is
            // still listed by GetUsers. An unknown name gives null, and the next line throws.
            User user = GetUser(username);
            user.Enabled = false;
            _context.SaveChanges();
            return true;
        }

        /// <summary>
		/// This method determines whether the given 'user' is authorized to perform
		/// the given 'action' upon the given 'resource'.
		/// </summary>
		/// <param name="user">The user in question.</param>
		/// <param name="action">The action in question.</param>
		/// <param name="resource">The resource in question.</param>
		/// <param name="payrollToken">The payroll token in question.</param>
		/// <returns>True if the user is authorized.</returns>
        public bool IsUserAuthorized(User user, string action, string resource, string payrollToken)
        {
            // A user with no stored hash is refused before any query is sent.
            if (user.PasswordHash == null)
                return false;

            // Calls the scalar database function with user id, resource, action and token in that
            // order. Single throws if the query returns anything other than exactly one row.
            return _context.Database.SqlQuery<bool>("select dbo.efnIsAuthorized(@p0,@p1,@p2,@p3)",
                new SqlParameter("p0", user.UserId), new SqlParameter("p1", resource), new SqlParameter("p2", action), new SqlParameter("p3", payrollToken)).Single();
        }

        public void ResetUserPermissions(User user)
        {
            // The stored procedure is keyed by UserId, so the user must already be saved.
            _context.Database.ExecuteSqlCommand("exec [dbo].[uspSetDefaultUserPermissions] @p0", new SqlParameter("p0", user.UserId));
        }

        public void ResetDatabasePermissions(PayrollDatabase database)
        {
            // Unlike the user version, this procedure is keyed by the database token, not by its
            // numeric id.
            _context.Database.ExecuteSqlCommand("exec [dbo].[uspSetDefaultDatabasePermissions] @p0", new SqlParameter("p0", database.PayrollDatabaseToken));

        }

        public IEnumerable<Group> GetUserGroups(User user)
        {
            // Returns a query that has not run yet. It executes on this context when enumerated,
            // so it has to be enumerated before the manager is disposed.
            return _context.Group.Where(g => g.User.Contains(user));
        }

        public IEnumerable<User> GetUsers()
        {
            // Materialized list of users whose DeleteDate is null, which leaves out users
            // soft-deleted by the Guid DeleteUser overload.
            return _context.User.Include("UserType").Include("PayrollDatabase").Include("PayrollDatabase.DatabaseType").Where(u => u.DeleteDate == null).ToList();
        }

        public UserType GetUserType(int userTypeId)
        {
            // Same two-query duplicate check as GetUser, keyed by UserTypeId. The exception
            // message is shared with GetUser.
            var ut = _context.UserType.Where(u => u.UserTypeId == userTypeId);

            if (ut.Count() > 1)
            {
                throw new AuthenticationException("Duplicate User accounts in getUser");
            }

            return ut.FirstOrDefault();
        }

        public IEnumerable<UserType> GetUserTypes()
        {
            // Only ids above zero are returned, so any type with id zero or below never appears in
            // this list.
            return _context.UserType.Where(u => u.UserTypeId > 0).ToList();
        }

        #endregion
        #region payroll database
        /// <summary>
        /// Get a payroll database.
        /// </summary>
        /// <param name="payrollToken">The token of the payroll database to get.</param>
        /// <returns>The requested payroll database.</returns>
        public PayrollDatabase GetPayrollDatabaseByToken(string payrollToken)
        {
            Guid theGuid;
            // A string that is not a GUID returns null without a query. There is no duplicate
            // check here: the first matching row wins.
            if (Guid.TryParse(payrollToken, out theGuid))
            {
                var d = _context.PayrollDatabase.Include("DatabaseType").Where(p => p.PayrollDatabaseToken == theGuid);

                return d.FirstOrDefault();
            }

            return null;
        }

        public PayrollDatabase GetPayrollDatabaseByAlias(string databaseAlias)
        {
            // Exact alias match with no DatabaseType include. Callers use it only to test whether
            // the alias is taken.
            var d = _context.PayrollDatabase.Where(p => p.DatabaseAlias == databaseAlias);
            return d.FirstOrDefault();
        }

        /// <summary>
        /// Get a payroll database.
        /// </summary>
        /// <param name="guidId">Guild Id of the payroll database to get.</param>
        /// <returns>The requested payroll database.</returns>
        public PayrollDatabase GetPayrollDatabase(Guid guidId)
        {
            // Same token filter as GetPayrollDatabaseByToken, but takes a Guid and throws when
            // more than one row matches.
            var d = _context.PayrollDatabase.Include("DatabaseType").Where(d => d.PayrollDatabaseToken == guidId);

            if (d.Count() > 1)
            {
                throw new AuthenticationException("Duplicate database in getPayrollDatabase");
            }
            return d.FirstOrDefault();
        }
        /// <summary>
        /// Get a payroll database by database alias and server. 
        /// </summary>
        /// <param name="server">The server name of the payroll database to get.</param>
        /// <param name="dbAlias">The alias name of the payroll database to get.</param>
        /// <returns>The requested payroll database.</returns>
        public PayrollDatabase GetPayrollDatabaseViewByDetail(string server, string dbAlias)
        {
            // Both server name and alias must match. Duplicates of that pair throw, and no match
            // returns null.
            var d = _context.PayrollDatabase.Include("DatabaseType").Where(d => d.ServerName == server && d.DatabaseAlias == dbAlias);

            if (d.Count() > 1)
            {
                throw new AuthenticationException("Duplicate database alias in getPayrollDatabase");
            }
            return d.FirstOrDefault();
        }
        /// <summary>
        /// Get all payroll databases.
        /// </summary>
        /// <returns>The requested payroll databases.</returns>
        public IEnumerable<PayrollDatabase> GetPayrollDatabases()
        {
            // Every payroll database with its type, including the system types that
            // DeletePayrollDatabase refuses to delete.
            return _context.PayrollDatabase.Include("DatabaseType").ToList();
        }
        /// <summary>
        /// Create a new payroll database.
        /// </summary>
        /// <param name="database">The payroll database to create.</param>
        /// <returns>The newly create payroll database.</returns>
        public PayrollDatabase CreatePayrollDatabase(PayrollDatabase database)
        {
            // The token is checked first and then the alias. Either clash throws DbUpdateException
            // before anything is added to the context.
            if (GetPayrollDatabaseByToken(database.PayrollDatabaseToken.ToString()) != null)
            {
                throw new DbUpdateException("Duplicated database token.");
            }
            
            if (GetPayrollDatabaseByAlias(database.DatabaseAlias) != null)
            {
                throw new DbUpdateException("Duplicated database alias.");
            }

            _context.PayrollDatabase.Add(database);
            _context.SaveChanges();

            // Runs after the save so that the stored procedure finds the new row by its token.
            ResetDatabasePermissions(database);

            return database;
        }

        public PayrollDatabase UpdatePayrollDatabase(PayrollDatabase database)
        {
            // An unknown token makes dbFromDB null, and the next line throws.
            // database.DatabaseType must be non-null for the type id copy.
            var dbFromDB = GetPayrollDatabaseByToken(database.PayrollDatabaseToken.ToString());
            dbFromDB.ServerName = database.ServerName;
            dbFromDB.DatabaseName = database.DatabaseName;
            dbFromDB.DatabaseTypeId = database.DatabaseType.DatabaseTypeId;
            dbFromDB.DatabaseAlias = database.DatabaseAlias;
            dbFromDB.ApiVersion = database.ApiVersion;
            dbFromDB.Status = database.Status;
            // If it is a TRUI, the login creds exist in the view and we should not overwrite.
            if (!string.IsNullOrEmpty(database.LoginId)) {
                dbFromDB.LoginId = database.LoginId;
            }
            if (!string.IsNullOrEmpty(database.LoginPassword))
            {
                dbFromDB.LoginPassword = database.LoginPassword;
            }

            // Runs before SaveChanges as a separate command, so the stored procedure sees the row
            // as it was before this update. The token it is given is the same one used to find the
            // row.
            ResetDatabasePermissions(database);

            _context.SaveChanges();

            // Returns the caller's object; the tracked dbFromDB holds the saved state.
            return database;
        }

        /// <summary>
        /// Deletes an WebAPI database 
        /// </summary>
        /// <param name="guidId">The database guid to delete.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public bool DeletePayrollDatabase(Guid guidId)
        {
            // disable proxy creation - as this will cause error in LINQ update
            _context.Configuration.ProxyCreationEnabled = false;
            _context.Configuration.LazyLoadingEnabled = false;

            // Uses the throwing lookup, so duplicate tokens raise an AuthenticationException
            // before any delete.
            PayrollDatabase payrollDatabase = GetPayrollDatabase(guidId);
            // ignore if database not found or some of system databases 
            if (payrollDatabase == null || payrollDatabase.DatabaseTypeId == (int)EnumHelper.DatabaseType.AuthDatabase
                        || payrollDatabase.DatabaseTypeId == (int)EnumHelper.DatabaseType.LegacyDatabase) return false;

            // The numeric id is taken before removal, because the raw SQL below needs it as a
            // plain parameter.
            int payrollDatabaseId = payrollDatabase.PayrollDatabaseId;
            // Clears the rows in five referencing tables so that none still point at this database
            // when its row is removed. All statements share the single @dbId parameter.
            string deleteReferencingRowsSql = @"delete from UserPayrollDatabase where PayrollDatabaseId = @dbId;
                             delete from AlertInstance where PayrollDatabaseId = @dbId;
                             delete from HubConnection where PayrollDatabaseId = @dbId;
                             delete from CustomerPayrollDatabase where PayrollDatabaseId = @dbId;
                             delete from ClientServerConnection where PayrollDatabaseId = @dbId";
            //
            // All necessary delete wrapped into a single transaction.
            //
            using (var dbContextTransaction = _context.Database.BeginTransaction())
            {
                try
                {
                    // Remove permission first as its PayrollToken will be reset on payroll database delete cascade.
                    foreach (var permission in _context.Permission.Where(p=>p.PayrollDatabaseId == payrollDatabase.PayrollDatabaseId).ToList())
                    {
                        _context.Permission.Remove(permission);
                    }

                    // Runs on the transaction begun above, so a rollback undoes these deletes
                    // together with the tracked removals.
                    _context.Database.ExecuteSqlCommand(deleteReferencingRowsSql, new SqlParameter("@dbId", payrollDatabaseId));
                    _context.PayrollDatabase.Remove(payrollDatabase);
                    // One save writes the permission removals and the PayrollDatabase removal
                    // inside the same transaction, and the commit follows only if it succeeds.
                    _context.SaveChanges();

                    dbContextTransaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    dbContextTransaction.Rollback();
                    // The original exception is not attached as the inner exception. Only its
                    // message is copied into the new one, together with the token.
                    throw new Exception(String.Format("Error delete WebAPI database with PayrollDatabaseToken {0}: {1}", guidId, ex.Message));
                }
            }
        }
        #endregion

        public PayrollDatabaseView AddDatabaseLogin(PayrollDatabaseView databaseView)
        {
            // A login is created only when the UseRls app setting is exactly the string "true",
            // the existence check passes and the database is not named AuthorizationDatabase.
            // Otherwise both credential fields are emptied.
            if (ConfigurationManager.AppSettings["UseRls"] == "true" && DatabaseExists(databaseView) && databaseView.DatabaseName != "AuthorizationDatabase")
            {
                // Spaces are removed from the alias, then an underscore and 30 random capital
                // letters are added. For example, "Main Payroll" gives "MainPayroll_" plus 30
                // letters, 42 characters in all.
                var loginId = databaseView.DatabaseAlias.Replace(" ", string.Empty) + "_" + RandomString(30, true);
                var configPass = EncryptionData.GetConfigPass();
                // 50 characters drawn from the 46-symbol alphabet of RandomString.
                var loginPass = RandomString(50, false);

                // Don't wrap in transaction here or you will get an
                // System.Data.SqlClient.SqlException (0x80131904):
                // CREATE USER statement cannot be processed inside user transaction.
                ApplyDbLogin(loginId, loginPass, databaseView);

                // The plaintext password goes only to the SQL login. The copy returned for storage
                // is encrypted with the configured pass and needs that same pass to decrypt.
                var encryptedLoginPass = AESThenHMAC.SimpleEncryptWithPassword(loginPass, configPass);

                //
                // Return login id and password for saving.
                //
                databaseView.LoginId = loginId;
                databaseView.LoginPassword = encryptedLoginPass;

                // A successful login creation always leaves the database marked Enabled.
                if (databaseView.Status != (int)EnumHelper.DatabaseStatus.Enabled) 
                {
                    databaseView.Status = (int)EnumHelper.DatabaseStatus.Enabled;
                }
                
            } else
            {
                // Empty strings here make UpdatePayrollDatabase keep the credentials it already
                // has stored.
                databaseView.LoginId = string.Empty;
                databaseView.LoginPassword = string.Empty;
            }
            return databaseView;
        }

        public string RandomString(int length, bool justAlpha)
        {
            // The letters-only alphabet has 26 symbols; the other has 46: 26 letters, 10 digits
            // and 10 punctuation marks.
            var chars = justAlpha ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ" : "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*()";
            var result = new char[length];
            var buffer = new byte[4];
            // A cryptographic generator is created for each call and disposed when the loop ends.
            using (var random = RandomNumberGenerator.Create())
            {
                for (var i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    // Each character takes four random bytes read as a uint, reduced modulo the
                    // alphabet size. For example, a value of 100 with the 26-letter alphabet gives
                    // 100 % 26 = 22, which is 'W'.
                    result[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                }
            }
            return new string(result);
        }

        private void ApplyDbLogin(string loginId, string loginPass,  PayrollDatabaseView dbView)
        {
            using (var connection = _sqlConnectionFactory.CreateConnection())
            {
                // The factory's connection may name another database; the login must be created in
                // the payroll database.
                if (connection.Database != dbView.DatabaseName)
                {
                    // String.Replace swaps every occurrence of the current database name in the
                    // connection string. For example, "Initial Catalog=AuthDb" becomes "Initial
                    // Catalog=Payroll1" when the target is Payroll1.
                    connection.ConnectionString = connection.ConnectionString.Replace(connection.Database, dbView.DatabaseName);
                }

                if (connection.ConnectionString.Contains("AuthorizationDatabase"))
                {
                    // Also replaces any remaining "AuthorizationDatabase" text, so the connection
                    // cannot stay on the authorization store.
                    connection.ConnectionString = connection.ConnectionString.Replace("AuthorizationDatabase", dbView.DatabaseName);
                }
                var command = connection.CreateCommand();
                // The SQL text comes from the resource CreateDbLogin and is given the login id and
                // plaintext password as parameters.
                command.CommandText = Resource.CreateDbLogin;
                command.Parameters.Add(new SqlParameter("@LoginId", loginId));
                command.Parameters.Add(new SqlParameter("@Password", loginPass));

                // The connection is opened only after its string is final, because a
                // SqlConnection's ConnectionString can be changed only while it is closed.
                command.Connection.Open();

                command.ExecuteNonQuery();

            }
        }

        private bool DatabaseExists(PayrollDatabaseView dbView)
        {
            return true;
        }

        #region Notifications

        /// <summary>
		/// Get all notifications
		/// </summary>
		/// <returns>The list of notifications</returns>
		public IEnumerable<Notification> GetNotifications()
        {
            // For example, a call at noon UTC on day D returns the undeleted notifications sent
            // since noon on day D minus 7.
            var fromDate = DateTime.UtcNow.AddDays(-7);
            var n = _context.Notification.Include("User").Where(n => n.DeletedDate == null && n.SentDate >= fromDate);

            return n.ToList();
        }

        /// <summary>
		/// Get a notification.
		/// </summary>
		/// <param name="notificationId">The notification Id</param>
		/// <returns>The notification</returns>
		public Notification GetNotification(int notificationId)
        {
            var n = _context.Notification.Include("User").Where(n => n.NotificationId == notificationId);

            // Same two-query duplicate check used by the other single-row getters.
            if (n.Count() > 1)
            {
                throw new AuthenticationException("Duplicate Notifications in getNotifications");
            }
            return n.FirstOrDefault();
        }

        /// <summary>
		/// Create a notification.
		/// </summary>
		/// <param name="notification">The notification to create</param>
		/// <returns>The new notification</returns>
		public Notification CreateNotification(Notification notification)
        {
            // SentDate is always set to the current UTC time, overwriting any value the caller
            // gave.
            notification.SentDate = DateTime.UtcNow;
            _context.Notification.Add(notification);
            _context.SaveChanges();
           
            return notification;
        }

        /// <summary>
        /// Deletes the notification with the given Id
        /// </summary>
        /// <param name="notificationId">The notification Id</param>
        /// <returns>true if the notification was successfully deleted</returns>
        public bool DeleteNotification(int notificationId)
        {
            // disable proxy creation - as this will cause error in LINQ update
            _context.Configuration.ProxyCreationEnabled = false;
            _context.Configuration.LazyLoadingEnabled = false;

            Notification payrollNotification = GetNotification(notificationId);

            // An unknown id returns false; a notification that is found is removed outright, not
            // soft-deleted.
            if (payrollNotification == null) return false;

            _context.Notification.Remove(payrollNotification);
            
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex) 
            {                
                throw ex;
            }
            
            return true;
        }
        #endregion

        #region Database Types

        /// <summary>
		/// Get a payroll database type.
		/// </summary>
		/// <param name="databaseTypeId">The database type Id</param>
		/// <returns>The payroll database type</returns>
		public DatabaseType GetPayrollDatabaseType(int databaseTypeId)
        {
            // Duplicate type ids throw; an unknown id returns null.
            var pdt = _context.DatabaseType.Where(dt => dt.DatabaseTypeId == databaseTypeId);

            if (pdt.Count() > 1)
            {
                throw new AuthenticationException("Duplicate Database accounts in getDatabase");
            }

            return pdt.FirstOrDefault();
        }

        /// <summary>
		/// Get payroll database types.
		/// </summary>
		/// <returns>Database types</returns>
		public IEnumerable<DatabaseType> GetPayrollDatabaseTypes()
        {
            // Only ids above zero, as in GetUserTypes.
            return _context.DatabaseType.Where(dt => dt.DatabaseTypeId > 0).ToList();
        }
        #endregion

      

        public IEnumerable<vPermissionSummary> GetPermissionsForUser(Guid id)
        {
            // An unknown GUID throws rather than returning an empty list.
            User user = GetUser(id);
            if (user != null)
            {
                var userId = user.UserId;
                // The id is copied to a local so that the query compares against a plain integer.
                return _context.vPermissionSummary.Where(p => p.UserId == userId).ToList();
            }
            else
            {
                throw new AuthenticationException("User not found");

            }
        }

        public ConnectedClientDetails GetConnectedClientDetails(Guid databaseToken)
        {
            var db = GetPayrollDatabase(databaseToken);
            if (db == null)
            {
                return null;
            }

            // Only rows still connected to this database whose user type name is one of the two
            // listed names. Sorting by descending Id puts the newest row first.
            var currentClients = _context.HubConnection
                .Include(x => x.User)
                .Include(x => x.User.UserType)
                .Where(h => new[] { "FenteVik", "Valbedor" }.Contains(h.User.UserType.Name)
                          && h.PayrollDatabaseId == db.PayrollDatabaseId
                          && h.Connected)
                .OrderByDescending(x => x.Id);
                
            var currentClient = currentClients.FirstOrDefault();
            
            // Returns null when no such connection exists or when its user did not load.
            return currentClient?.User == null ? null : new ConnectedClientDetails
            {
                LoginName = currentClient.User.LoginName,
                SignalRId = currentClient.SignalRId
            };
        }

        public void ConnectToHub(Guid databaseToken, string userName, string connectionId)
        {
            var db = GetPayrollDatabase(databaseToken);
            var user = GetUser(userName);

            if (db != null && user != null)
            {
                // The user must already be linked to this database. Otherwise an
                // AuthenticationException is thrown, and it is not wrapped, because this check
                // sits outside the try.
                if (user.PayrollDatabase.Any(udb => udb.PayrollDatabaseToken == db.PayrollDatabaseToken))
                {
                    try
                    {
                        //First disconnect all previous connections
                        var prevConnects = _context.HubConnection
                            .Where(h => h.UserId == user.UserId && h.PayrollDatabaseId == db.PayrollDatabaseId && h.Connected)
                            .ToList();
                        // The SignalRId app setting is read once and stamped on the refreshed or
                        // new row.
                        var sri = ConfigurationManager.AppSettings["SignalRId"];

                        // bool to keep track of existing connection
                        var isExisting = false;
                        // For example, with connected rows A and B and connectionId B, A is marked
                        // disconnected, B gets a fresh SignalRId and ConnectDate, and no new row
                        // is added.
                        if (prevConnects.Count > 0)
                        {
                            foreach (var pc in prevConnects)
                            {
                                if (pc.HubConnectionId == connectionId) // Existing connection
                                {
                                    isExisting = true;
                                    pc.SignalRId = sri; // Update SignalRId because connection exists currently.
                                    pc.ConnectDate = DateTime.UtcNow;
                                }
                                else
                                {
                                    pc.DisconnectDate = DateTime.UtcNow;
                                    pc.Connected = false;
                                }
                            }
                        }

                        // Only append connection if listener client does not have a current connection.
                        if (!isExisting)
                        {
                            // Reached when no connected row carries this connectionId, so a fresh
                            // connected row is added for the pair.
                            _context.HubConnection.Add(new HubConnection
                            {
                                PayrollDatabaseId = db.PayrollDatabaseId,
                                HubConnectionId = connectionId,
                                UserId = user.UserId,
                                Connected = true,
                                ConnectDate = DateTime.UtcNow,
                                SignalRId = sri
                            });
                        }

                        // One save writes the disconnects, the refresh and any new row together.
                        _context.SaveChanges();
                    }
                    catch(Exception ex)
                    {
                        // The full exception text, stack trace included, is put into the message.
                        throw new AuthenticationException("Error in ConnectToHub" + ex.ToString()); 
                    }
                   
                }
                else
                    throw new AuthenticationException(
                        "The user does not have permission to access the database when initiating a SignalR connection.");
            }
            else
                throw new AuthenticationException(
                    "Unable to find the database when initiating a SignalR connection.");
        }

        public void DisconnectfromHub(Guid databaseToken, string userName, string connectionId)
        {
            var db = GetPayrollDatabase(databaseToken);
            var user = GetUser(userName);
            if (db != null && user != null)
            {
                    // Every connected row for this user and database is closed, whatever
                    // connection id it has.
                    var prevConnects = _context.HubConnection.Where(h => h.UserId == user.UserId && h.PayrollDatabaseId == db.PayrollDatabaseId && h.Connected == true).ToList();
                    if (prevConnects.Count > 0)
                    {
                        foreach (var pc in prevConnects)
                        {
                            pc.DisconnectDate = DateTime.UtcNow;
                            pc.Connected = false;
                        }
                    }
                    // Saves even when nothing matched. An unknown user or database throws before
                    // this point.
                    _context.SaveChanges();
            }
            else
                throw new AuthenticationException("Unable to find the database when initiating a SignalR connection.");
        }

        /*
         * Disconnects connections by userId and Payroll Database Id.
         **/
        public void DisconnectConnectionsfromHub(List<string> apiConnectionUserNames, string connectionId)
        {

            // User names are resolved to (user id, database id) pairs. Having none throws before
            // any connection is touched.
            var userDatabasePairs = GetUserAndPayrollDatabaseIds(apiConnectionUserNames).ToList();
            if (!userDatabasePairs.Any()) throw new AuthenticationException("Unable to find the User Ids for SignalR connection Username.");

            var userIdValues = userDatabasePairs.Select(t => t.Item1).ToList();
            var payrollDatabaseIdValues = userDatabasePairs.Select(t => t.Item2).ToList();
            // Pair keys take the form "userId|dbId", for example "5|10", so exact pairs can be
            // tested in memory.
            var userDatabasePairsSet = new HashSet<string>(userDatabasePairs.Select(t => t.Item1 + "|" + t.Item2));

            // The SQL filter checks user ids and database ids separately and so can match mixed
            // pairs. With pairs (1,10) and (2,20) it also lets (1,20) through, and the in-memory
            // key test then drops that row.
            var connections = _context.HubConnection
                .Where(h => h.Connected && userIdValues.Contains(h.UserId.Value) && payrollDatabaseIdValues.Contains(h.PayrollDatabaseId))
                .AsEnumerable().Where(h => userDatabasePairsSet.Contains(h.UserId.Value + "|" + h.PayrollDatabaseId)).ToList();

            if (connections.Count > 0)
            {
                foreach (var connection in connections)
                {
                    connection.DisconnectDate = DateTime.UtcNow;
                    connection.Connected = false;
                }
                // Saves only when something matched; no matching connection throws instead.
                _context.SaveChanges();
            }
            else
                throw new AuthenticationException(
                    "Unable to find the SignalR connection Id.");
        }

        public virtual string GetConnectionId(Guid databaseToken, string userName)
        {
            var db = GetPayrollDatabase(databaseToken);
            var user = GetUser(userName);
            // Either the database or the user being unknown gives the same database-not-found
            // exception.
            if (db == null || user == null) throw new AuthenticationException("Unable to find the database when initiating a SignalR connection.");

            // The newest connected row for the pair, judged by the highest Id.
            var connection = _context.HubConnection
                .Where(h => h.UserId == user.UserId && h.PayrollDatabaseId == db.PayrollDatabaseId && h.Connected)
                .OrderByDescending(x => x.Id)
                .FirstOrDefault();

            if (connection == null) 
                throw new AuthenticationException("Unable to find a valid Connection Id for this user.");

            return connection.HubConnectionId;
        }

        /// <summary>
        ///  Add new record in SessionLog
        /// </summary>
        public void LogRequestInfo(string userName, DateTime timeStamp, string action, string sourceAddress, string resource, string headers, 
                                    string urlParams, string statusCode, string payrollToken, Guid correlationId, string httpErrorMessage = "")
        {
            try
            {
                SessionLog log = new SessionLog();
                log.UserName = userName;
                log.Timestamp = timeStamp;
                log.Action = action;
                log.SourceAddress = sourceAddress;
                log.Resource = resource;

                // Headers are stored only when the log level is above zero; every other field is
                // always written.
                if (AuthenticationHelper.LogLevel() > 0)
                {
                    log.Headers = headers;
                }
                log.Params = urlParams;
                log.StatusCode = statusCode;
                log.PayrollDatabaseToken = payrollToken;
                log.CorrelationId = correlationId;
                log.HttpErrorMessage = httpErrorMessage;
                                
                _context.SessionLog.Add(log);
                _context.SaveChanges();
              
            }
            catch (Exception ex)
            {                
                // Unlike the notification and customer deletes, the original exception is kept as
                // InnerException.
                throw new AuthenticationException("Error in LogRequestInfo, check InnerException for details", ex);
            }
            
        }
        #region Customer
        public Customer GetCustomer(Guid guidId)
        {
            // Same two-query duplicate rule as GetUser, keyed by the customer GuidId.
            var c = _context.Customer.Include("PayrollDatabase")
                .Include("User")
                .Include("PayrollDatabase.DatabaseType")
                .Where(u => u.GuidId == guidId);

            if (c.Count() > 1)
            {
                throw new AuthenticationException("Duplicate Customer accounts in getCustomer");
            }
            return c.FirstOrDefault();
        }

        public Customer GetCustomerByTotusId(string totusId)
        {
            // Exact TotusId match. This lookup does not load DatabaseType for the payroll
            // databases.
            var c = _context.Customer.Include("PayrollDatabase")
                .Include("User")                
                .Where(u => u.TotusId == totusId);

            if (c.Count() > 1)
            {
                throw new AuthenticationException("Duplicate Customer accounts in getCustomer");
            }
            return c.FirstOrDefault();
        }

        public IEnumerable<Customer> GetCustomers()
        {
            // Every customer with its users and payroll databases, without database types.
            return _context.Customer.Include("PayrollDatabase")
                                    .Include("User")
                                    .ToList();
        }

        public Customer CreateCustomer(Customer customer)
        {
            // GuidId is nullable. Null or Guid.Empty gets a new GUID, while any other
            // caller-supplied value is kept.
            if (customer.GuidId is null || customer.GuidId == Guid.Empty)    
            {
                customer.GuidId = Guid.NewGuid();
            }

            customer.CreateDate = DateTime.UtcNow;

            // An existing customer GUID throws DbUpdateException, in the final else branch.
            if (GetCustomer((Guid)customer.GuidId) == null)
            {
                if (customer.User != null)
                {
                    foreach (var u in customer.User)
                    {
                        if (GetUser(u.GuidId) != null)
                        {
                            throw new AuthenticationException("A user with this Id already exists");
                        }

                        u.CreateDate = DateTime.UtcNow;
                        u.GuidId = Guid.NewGuid();
                        // Each user is linked to the same payroll database collection as the
                        // customer.
                        u.PayrollDatabase = customer.PayrollDatabase;
                    }
                }

                if (customer.PayrollDatabase != null)
                {
                    foreach (var p in customer.PayrollDatabase)
                    {
                        // Any token already in the store aborts the whole call before anything is
                        // added.
                        if (GetPayrollDatabaseByToken(p.PayrollDatabaseToken.ToString()) != null)
                        {
                            throw new AuthenticationException("A payroll database with this key already exists");
                        }
                    }
                }

                _context.Customer.Add(customer);
                _context.SaveChanges();

                // Both collections are enumerated without null checks after the save, so User and
                // PayrollDatabase must be non-null here. Default permissions are set per database
                // and then per user.
                foreach (var p in customer.PayrollDatabase)
                {
                    ResetDatabasePermissions(p);
                }

                foreach (var u in customer.User)
                {
                    ResetUserPermissions(u);
                }

                return customer;
            }
            else
            {
                throw new DbUpdateException("Duplicated database token.");
            }
        }

        public Customer UpdateCustomer(Customer customer)
        {
            // A null GuidId makes the cast throw InvalidOperationException. An unknown customer
            // gives null, and the next line throws.
            var customerFromDb = GetCustomer((Guid)customer.GuidId);
            customerFromDb.Email = customer.Email;
            customerFromDb.Enabled = customer.Enabled;
            customerFromDb.Name = customer.Name;
            customerFromDb.Phone = customer.Phone;
            customerFromDb.TotusId = customer.TotusId;
            // Both collections are replaced wholesale by the caller's collections, and the
            // caller's object is returned.
            customerFromDb.PayrollDatabase = customer.PayrollDatabase;
            customerFromDb.User = customer.User;
            _context.SaveChanges();            

            return customer;
        }

        public bool DeleteCustomer(Guid customerId)
        {            
            Customer customer = GetCustomer(customerId);
            if (customer == null) return false;

            // Each user is soft-deleted through DeleteUser(Guid), which saves on its own and
            // switches off proxies and lazy loading.
            foreach (var u in customer.User)
            {
                DeleteUser(u.GuidId);
            }

            // ToList takes a snapshot, because DeletePayrollDatabase removes tracked entities from
            // this collection while the loop runs. System database types return false there and
            // stay in the store.
            foreach (var p in customer.PayrollDatabase.ToList())
            {
                DeletePayrollDatabase(p.PayrollDatabaseToken);
            }

            // Removing the customer runs after the users and databases have been handled, each
            // with its own save.
            _context.Customer.Remove(customer);

            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }
        #endregion
        #region Version
        public Version GetVersion(int id)
        {
            // Loads VersionDetail with the version; duplicate ids throw.
            var v = _context.Version.Where(v => v.VersionId == id).Include("VersionDetail");

            if (v.Count() > 1)
            {
                throw new AuthenticationException("Duplicate version in GetVersion.");
            }
            return v.FirstOrDefault();
        }

        public IEnumerable<Version> GetVersions()
        {
            // Every version with its details.
            return _context.Version.Include("VersionDetail").ToList();
        }

        public Version CreateVersion(Version version)
        {
            _context.Version
                .Add(version);
            // Whatever VersionId the store assigns appears on the returned object after the save.
            _context.SaveChanges();
            return version;
        }

        public Version GetLatestVersion()
        {
            // The highest VersionId counts as latest. VersionDetail is not loaded here.
            return _context.Version.OrderByDescending(v => v.VersionId)
                        .FirstOrDefault();
        }
        #endregion

        #region Client server connection
        public IEnumerable<ClientServerConnection> CreateUpdateClientServerConnections(IEnumerable<ClientServerConnection> clientServerConnections)
        {
            // All payroll databases are loaded once and matched in memory for the whole batch.
            var payrollDatabases = _context.PayrollDatabase.ToList();

            foreach (var connection in clientServerConnections)
            {
                // ApiKey is matched against PayrollDatabaseToken to fill in the foreign key.
                connection.PayrollDatabaseId = payrollDatabases.FirstOrDefault(p => p.PayrollDatabaseToken == connection.ApiKey)?.PayrollDatabaseId;
                if (connection.PayrollDatabaseId == null)
                {
                    // Throws in the middle of the loop. Earlier entries stay added or updated in
                    // the context without being saved, so a later SaveChanges on this instance
                    // would write them.
                    throw new AuthenticationException(String.Format("PayrollDatabase with ApiKey {0} not found", connection.ApiKey));
                }
                // This lookup queries the store, not entries added earlier in this batch. Two new
                // entries with the same ApiKey are therefore both added.
                var existingConnection = _context.ClientServerConnection.FirstOrDefault(c => c.ApiKey == connection.ApiKey);
                if (existingConnection == null)
                {
                    connection.CreatedDatetime = DateTime.UtcNow;
                    // A new row gets a timestamp only when BypassSignalR was supplied.
                    connection.BypassSignalRLastUpdate = connection.BypassSignalR == null ? (DateTime?)null : DateTime.UtcNow;
                    _context.ClientServerConnection.Add(connection);
                }
                else
                {
                    connection.ModifiedDatetime = DateTime.UtcNow;
                    connection.CreatedDatetime = existingConnection.CreatedDatetime;
                    connection.ClientServerConnectionId = existingConnection.ClientServerConnectionId;
                    // For example, stored true and incoming false sets the time to now, while
                    // incoming true keeps the old timestamp.
                    connection.BypassSignalRLastUpdate = (existingConnection.BypassSignalR != connection.BypassSignalR) ? DateTime.UtcNow : existingConnection.BypassSignalRLastUpdate;
                    // SetValues copies the incoming scalar values onto the tracked row, keeping
                    // its id and creation time, as assigned just above.
                    _context.Entry(existingConnection).CurrentValues.SetValues(connection);
                }
            }
            // One save covers every insert and update in the batch.
            _context.SaveChanges();

            return clientServerConnections;
        }

        public ClientServerConnection GetClientServerConnectionByApiKey(Guid apiKey)
        {
            // An empty key returns null without a query.
            if(apiKey == Guid.Empty) 
            {
                return null;
            }
            
            return _context.ClientServerConnection.FirstOrDefault(c => c.ApiKey == apiKey);
        }

        public ClientServerConnection GetClientServerConnectionByPayrollDbId(int id)
        {
            return _context.ClientServerConnection.FirstOrDefault(c => c.PayrollDatabaseId == id);
        }

        public IEnumerable<ClientServerConnection> GetClientServerConnections()
        {
            // Rows whose PayrollDatabaseId is null or not above zero are left out.
            return _context.ClientServerConnection.Where(x => x.PayrollDatabaseId > 0).ToList();
        }

        public IEnumerable<PayrollDatabase> GetPayrollDatabaseWithClientServerConnections()
        {
            // Loads databases with their types and client-server connections in one call.
            return _context.PayrollDatabase
                .Include("DatabaseType")
                .Include("ClientServerConnection")
                .ToList();
        }
        #endregion

        #region BypassSignalRConfig 
        /// <summary>
        /// Get Bypass software generated signalR messages configuration parameter for API endpoint
        /// </summary>
        /// <param name="endpointName">The API endpoint name.</param>
        /// 
        /// <returns>BypassSignalR value from BypassSignalRConfig table.</returns>
        public bool GetBypassSignalRConfig(string endpointName)
        {
            // A null or empty name throws ArgumentNullException before any query.
            if (String.IsNullOrEmpty(endpointName))
            {
                throw new ArgumentNullException("EnpointName cannot be empty");
            }
            var c = _context.BypassSignalRConfig.FirstOrDefault(b => b.EndpointName == endpointName);
            if(c == null)
            {
                // An endpoint with no configuration row means no bypass.
                return false;
            }
            return c.BypassSignalR;
        }
        #endregion
    }
}
