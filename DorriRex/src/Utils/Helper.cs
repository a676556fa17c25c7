/*
 * Caches NHibernate session factories, one per database name, for two kinds of database: payroll
 * and common. It also offers many query helpers that run raw SQL or LINQ against an open ISession
 * and turn the rows into entities, scalars or view models. Factories are built lazily by
 * CreatePayrollSession and CreateCommonSession under two separate locks.
 * DisposePayrollSessionFactory and DisposeCommonSessionFactory dispose the cached factories and
 * empty the caches, so the next Create call builds fresh ones. Most helpers expect the caller to
 * own the session. getCurrentMCS, setCurrentMCS and the public ResolveEmpCodeFromIdEmployee are
 * the exceptions: each opens and closes its own session from the cached payroll factory. Lookups
 * mostly signal "not found" with -1, 0, an empty string or null rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Helpers;
using DorriRex.Entities;
using DorriRex.Mappings;
using Newtonsoft.Json.Linq;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Engine.Query;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using NHibernate.Util;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Polly;
using WebUtils.Extensions;
using System.Data.Common;

namespace DorriRex.Utils
{
    /// <summary>
    /// Helper class for generic and static methods
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Helper
    {
        /// <summary>
        /// Gets or sets the session factory dictionary.
        /// The key is the Payroll Database Name and the object is NHibernate.ISessionFactory .
        /// </summary>
        /// <value>
        /// The session factory dictionary.
        /// </value>
        private static Dictionary<string, ISessionFactory> PayrollDbSessionFactoryDictionary { get; set; }

        /// <summary>
        /// Gets or sets the session factory dictionary.
        /// The key is the Common Database Name and the object is NHibernate.ISessionFactory .
        /// </summary>
        /// <value>
        /// The session factory dictionary.
        /// </value>
        private static Dictionary<string, ISessionFactory> CommonDbSessionFactoryDictionary { get; set; }

        /// <summary>
        /// Create or retrieve a cached session factory for the payroll database
        /// </summary>
        public static ISessionFactory CreatePayrollSession(ValbedorDbContext dbContext)
        {
            // Any exception while building the factory reaches the caller unchanged. The lock is
            // released as the exception leaves the lock block, so a later call can try again.
            try
            {
                // The check-then-build sequence runs under PayrollDBLock because the cache is a
                // plain Dictionary. The dispose method takes the same lock, so a factory cannot be
                // built while the cache is being cleared, and two threads asking for one database
                // build only one factory.
                lock (PayrollDBLock)
                {
                    // The cache starts out null and is created on first use. This is why the
                    // dispose method must also handle a null dictionary.
                    if (PayrollDbSessionFactoryDictionary == null)
                    {
                        PayrollDbSessionFactoryDictionary = new Dictionary<string, ISessionFactory>();
                    }

                    // A cached factory for the same database name that is not closed is reused.
                    ISessionFactory payrollDBSessionFactory;
                    // The cache key is the database name alone. Server name and credentials are
                    // not part of it, so any later context with the same PayrollDatabaseName gets
                    // the factory built by the first one.
                    if (PayrollDbSessionFactoryDictionary.TryGetValue(dbContext.PayrollDatabaseName, out payrollDBSessionFactory))
                    {
                        // A null or closed entry is not returned. Control falls through to build a
                        // replacement, which overwrites the entry below.
                        if (payrollDBSessionFactory != null && !payrollDBSessionFactory.IsClosed)
                            return payrollDBSessionFactory;
                    }

                    // A single AutoMappingConfiguration instance is passed to both AutoMap sets
                    // built below.
                    AutoMappingConfiguration cfg = new AutoMappingConfiguration();
                    ISessionFactory newSessionFactory;

                    MsSqlConfiguration payrollDatabaseConfiguration = null;
                    // A null or empty user name selects Windows integrated security
                    // (TrustedConnection). Any other value selects a SQL login that uses
                    // PayrollUserName and PayrollPassword.
                    if (string.IsNullOrEmpty(dbContext.PayrollUserName))
                    {
                        payrollDatabaseConfiguration = MsSqlConfiguration.MsSql2005.ConnectionString(
                         c => c.Server(dbContext.PayrollServerName)
                            .Database(dbContext.PayrollDatabaseName)
                            .TrustedConnection()
                         );
                    }
                    else
                    {
                        payrollDatabaseConfiguration = MsSqlConfiguration.MsSql2005.ConnectionString(
                        c => c.Server(dbContext.PayrollServerName)
                            .Database(dbContext.PayrollDatabaseName)
                            .Username(dbContext.PayrollUserName)
                            .Password(dbContext.PayrollPassword)
                        );
                    }

                    // Suppress automatic SQL retry policy while the session factory is built.
                    using (TransientSqlRetry.BeginSuppressScope())
                    {
                        // Fluent mappings and conventions come from the StagedEmployee assembly.
                        // Automapping of that assembly adds the string-length convention, cascade
                        // all, dynamic insert and update, and lazy loading. Automapping of the
                        // EmployeeView assembly uses no cascade and never lazy, and skips
                        // EmployeeBankView as a base.
                        newSessionFactory = Fluently.Configure().Database(payrollDatabaseConfiguration)
                            .ExposeConfiguration(c =>
                            {
                                // TimeSpan.FromMinutes(10).TotalSeconds is 600.0, which ToString
                                // renders as "600". NHibernate reads command_timeout in seconds.
                                c.SetProperty("command_timeout", TimeSpan.FromMinutes(10).TotalSeconds.ToString());
                                // The connection provider is given by assembly-qualified name so
                                // NHibernate can load RetryingConnectionProvider by reflection in
                                // place of its default provider.
                                c.SetProperty("connection.provider", typeof(RetryingConnectionProvider).AssemblyQualifiedName);
                            })
                            .Mappings(m => m.FluentMappings.AddFromAssemblyOf<StagedEmployee>().Conventions.AddFromAssemblyOf<StagedEmployee>())
                            .Mappings(m => m.AutoMappings.Add(AutoMap.AssemblyOf<StagedEmployee>(cfg).Conventions.Add<StringColumnLengthConvention>().Conventions.AddFromAssemblyOf<StagedEmployee>()
                                .Conventions.Add(DefaultCascade.All(), DynamicUpdate.AlwaysTrue(), DynamicInsert.AlwaysTrue(), DefaultLazy.Always()))
                                .Add(AutoMap.AssemblyOf<EmployeeView>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>()
                                .IgnoreBase<EmployeeBankView>()
                                .Conventions.Add(DefaultCascade.None(), DynamicUpdate.AlwaysTrue(), DynamicInsert.AlwaysTrue(), DefaultLazy.Never()))
                            ).BuildSessionFactory();
                    }
                    // The indexer assignment is used rather than Add because a stale (null or
                    // closed) entry may already exist under this key, and Add would throw on a
                    // duplicate key.
                    PayrollDbSessionFactoryDictionary[dbContext.PayrollDatabaseName] = newSessionFactory;
                    return newSessionFactory;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Create or retrieve a cached session factory for the common database
        /// </summary>
        public static ISessionFactory CreateCommonSession(ValbedorDbContext dbContext)
        {
            // A null or empty CommonDatabaseName returns null without touching the cache. Callers
            // must be ready for a null factory.
            if (!string.IsNullOrEmpty(dbContext.CommonDatabaseName))
            {
                // CommonDBLock is separate from the payroll lock. Building a common factory
                // therefore never waits for a payroll build, and the reverse also holds.
                lock (CommonDBLock)
                {
                    if (CommonDbSessionFactoryDictionary == null)
                    {
                        CommonDbSessionFactoryDictionary = new Dictionary<string, ISessionFactory>();
                    }

                    // A cached factory for the same database name that is not closed is reused.
                    ISessionFactory commonDBSessionFactory;
                    // As with payroll, the key is the common database name only. Server and
                    // credentials of later contexts are ignored once a factory exists for that
                    // name.
                    if (CommonDbSessionFactoryDictionary.TryGetValue(dbContext.CommonDatabaseName, out commonDBSessionFactory))
                    {
                        if (commonDBSessionFactory != null && !commonDBSessionFactory.IsClosed)
                            return commonDBSessionFactory;
                    }
                    AutoMappingConfiguration cfg = new AutoMappingConfiguration();
                    ISessionFactory newSessionFactory;

                    MsSqlConfiguration commonDatabaseConfiguration = null;
                    // An empty common user name means integrated security. Otherwise
                    // CommonUserName and CommonPassword are used.
                    if (string.IsNullOrEmpty(dbContext.CommonUserName))
                    {
                        commonDatabaseConfiguration = MsSqlConfiguration.MsSql2005.ConnectionString(
                         c => c.Server(dbContext.CommonServerName)
                            .Database(dbContext.CommonDatabaseName)
                            .TrustedConnection()
                         );
                    }
                    else
                    {
                        commonDatabaseConfiguration = MsSqlConfiguration.MsSql2005.ConnectionString(
                        c => c.Server(dbContext.CommonServerName)
                            .Database(dbContext.CommonDatabaseName)
                            .Username(dbContext.CommonUserName)
                            .Password(dbContext.CommonPassword)
                        );
                    }

                    // Suppress automatic SQL retry policy while the session factory is built.
                    using (TransientSqlRetry.BeginSuppressScope())
                    {
                        // The common factory uses the same 600-second command timeout and retrying
                        // provider as the payroll one. Its mappings differ: fluent mappings use a
                        // foreign-key convention ending in "ID", and the automapping adds no
                        // cascade, dynamic-update or lazy conventions. The view models are mapped
                        // too, not lazy as in the payroll factory, for the pay-advice and
                        // payment-summary PDFs read from this database.
                        newSessionFactory = Fluently.Configure()
                       .ExposeConfiguration(c =>
                       {
                           c.SetProperty("command_timeout", TimeSpan.FromMinutes(10).TotalSeconds.ToString());
                           c.SetProperty("connection.provider", typeof(RetryingConnectionProvider).AssemblyQualifiedName);
                       })
                       .Database(commonDatabaseConfiguration)
                       .Mappings(m => m.FluentMappings.AddFromAssemblyOf<StagedEmployee>().Conventions.Add<ForeignKeyConvention>(ForeignKey.EndsWith("ID")))
                       .Mappings(m => m.AutoMappings.Add(AutoMap.AssemblyOf<StagedEmployee>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>())
                           .Add(AutoMap.AssemblyOf<EmployeeView>(cfg).Conventions.AddFromAssemblyOf<StagedEmployee>().Conventions.Add(DefaultLazy.Never()))).BuildSessionFactory();
                    }
                    // This overwrites any closed or null entry for the name, so the cache holds at
                    // most one factory per common database name.
                    CommonDbSessionFactoryDictionary[dbContext.CommonDatabaseName] = newSessionFactory;
                    return newSessionFactory;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Disposes all session factories currently cached in the payroll session factory dictionary.
        /// </summary>
        /// <param name="logError">Optional callback for logging disposal errors.</param>
        public static void DisposePayrollSessionFactory(Action<string> logError)
        {
            // Taking PayrollDBLock here keeps CreatePayrollSession from reading or refilling the
            // dictionary while factories are being disposed.
            lock (PayrollDBLock)
            {
                // If no payroll factory was ever requested, the dictionary is still null and there
                // is nothing to dispose.
                if (PayrollDbSessionFactoryDictionary == null)
                    return;

                // Each dispose runs in its own try block, so one failing factory does not stop the
                // rest from being disposed. Null entries are filtered out first.
                foreach (var entry in PayrollDbSessionFactoryDictionary.Where(x => x.Value != null))
                {
                    try
                    {
                        entry.Value.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LogDisposeError(logError, entry.Key, ex);
                    }
                }

                // The clear happens only after the loop ends, because changing a Dictionary while
                // it is being enumerated throws. After clearing, the next CreatePayrollSession
                // builds a new factory.
                PayrollDbSessionFactoryDictionary.Clear();
            }
        }

        /// <summary>
        /// Disposes all session factories currently cached in the common session factory dictionary.
        /// </summary>
        /// <param name="logError">Optional callback for logging disposal errors.</param>
        public static void DisposeCommonSessionFactory(Action<string> logError)
        {
            // Mirrors the payroll dispose, under CommonDBLock and over the common cache.
            lock (CommonDBLock)
            {
                if (CommonDbSessionFactoryDictionary == null)
                    return;

                foreach (var entry in CommonDbSessionFactoryDictionary.Where(x => x.Value != null))
                {
                    try
                    {
                        entry.Value.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LogDisposeError(logError, entry.Key, ex);
                    }
                }

                // Clearing after enumeration empties the cache, so CreateCommonSession rebuilds a
                // factory on its next call.
                CommonDbSessionFactoryDictionary.Clear();
            }
        }

        /// <summary>
        /// Logs a dispose error using the callback if present.
        /// </summary>
        /// <param name="logError">Optional callback for logging errors.</param>
        /// <param name="databaseName">Database name associated with the failed dispose.</param>
        /// <param name="ex">Dispose exception.</param>
        private static void LogDisposeError(Action<string> logError, string databaseName, Exception ex)
        {
            // With a null callback, dispose errors are dropped silently.
            if (logError != null)
            {
                // Only the exception message is passed on, not its stack trace or type.
                logError($"Error disposing the session factory for database {databaseName}: {ex.Message}");
            }
        }

        /// <summary>
        /// The employee is looked up by database id. A where clause is appended to a base SQL text,
        /// so that text must end where a WHERE can follow and must alias the employee table as E.
        /// </summary>
        public static Employee GetEmployee(ISession session, int id)
        {
            string query = ResourceHelper.PvAPIEmployeeView;
            query += " where E.idEmployee = :pEmpId";
            try
            {
                // AddEntity maps each row onto Employee. All matching rows are loaded, and
                // FirstOrDefault returns null when there are none.
                return session.CreateSQLQuery(query)
                    .AddEntity(typeof(Employee))
                    .SetParameter("pEmpId", id)
                    .List<Employee>()
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the id overload, but it filters on the employee code column E.cEmpCode, bound as
        /// a parameter.
        /// </summary>
        public static Employee GetEmployee(ISession session, string code)
        {
            string query = ResourceHelper.PvAPIEmployeeView;
            query += " where E.cEmpCode = :pEmpCode";
            try
            {
                return session.CreateSQLQuery(query)
                    .AddEntity(typeof(Employee))
                    .SetParameter("pEmpCode", code)
                    .List<Employee>()
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Only staged rows whose ChangeType equals the Add constant count. ToList runs the query,
        /// then the first match is taken in memory, giving null if there is none.
        /// </summary>
        public static StagedEmployee GetStagedEmployee(ISession session, string code)
        {
            return session.Query<StagedEmployee>()
                .Where(x => x.EmpCode == code && x.ChangeType == Constants.ChangeType.Add.GetHashCode()).ToList()
                .FirstOrDefault();
        }

        /// <summary>
        /// The person is looked up by idPerson on the common session. The result is the first match
        /// or null.
        /// </summary>
        public static Person GetPerson(ISession commonSession, int personId)
        {
            Person person = null;
            List<Person> persons = commonSession.Query<Person>().Where(p => p.idPerson == personId).ToList();
            if (persons.Count > 0)
            {
                person = persons[0];
            }

            return person;
        }


        /// <summary>
        /// Both the employee code and the payroll database id must match, so the same code under
        /// another payroll database is not returned. The result is the first match or null.
        /// </summary>
        public static Person GetPersonByEmpCode(ISession commonSession, int payrollDatabaseId, string empCode)
        {
            Person person = null;
            List<Person> persons = commonSession.Query<Person>().Where(p => p.EmployeeCode == empCode && p.PayrollDatabaseID == payrollDatabaseId).ToList();
            if (persons.Any())
            {
                person = persons.First();
            }

            return person;
        }

        /// <summary>
        /// Like GetPersonByEmpCode, but it matches on EmployeeID together with PayrollDatabaseID.
        /// </summary>
        public static Person GetPersonByEmployeeId(ISession commonSession, int payrollDatabaseId, int employeeId)
        {
            Person person = null;
            List<Person> persons = commonSession.Query<Person>().Where(p => p.EmployeeID == employeeId && p.PayrollDatabaseID == payrollDatabaseId).ToList();
            if (persons.Any())
            {
                person = persons.First();
            }

            return person;
        }

        /// <summary>
        /// The user is looked up by idUser. The result is the first match or null.
        /// </summary>
        public static Users GetUser(ISession commonSession, int userId)
        {
            Users user = null;
            List<Users> users = commonSession.Query<Users>().Where(u => u.idUser == userId).ToList();
            if (users.Any())
            {
                user = users.First();
            }

            return user;
        }
        /// <summary>
        /// The user is matched on LoginName by equality in the generated SQL, so whether case
        /// matters depends on the database collation.
        /// </summary>
        public static Users GetUser(ISession commonSession, string userLoginName)
        {
            Users user = null;
            List<Users> users = commonSession.Query<Users>().Where(u => u.LoginName == userLoginName).ToList();
            if (users.Any())
            {
                user = users.First();
            }

            return user;
        }
        /// <summary>
        /// The user whose PersonID matches is returned, the first one if there are several, or
        /// null.
        /// </summary>
        public static Users GetUserByPersonId(ISession commonSession, int personId)
        {
            Users user = null;
            List<Users> users = commonSession.Query<Users>().Where(u => u.PersonID == personId).ToList();
            if (users.Any())
            {
                user = users.First();
            }

            return user;
        }

        /// <summary>
        /// The leave reason is matched on code within one payroll database id. The result is the
        /// first match or null.
        /// </summary>
        public static PayrollLeaveReasons GetPayrollLeaveReason(ISession commonSession, int payrollDatabaseId, string code)
        {
            PayrollLeaveReasons payrollLeaveReason = null;
            List<PayrollLeaveReasons> payrollLeaveReasons = commonSession.Query<PayrollLeaveReasons>().Where(lr => lr.Code == code && lr.PayrollDatabaseID == payrollDatabaseId).ToList();
            if (payrollLeaveReasons.Any())
            {
                payrollLeaveReason = payrollLeaveReasons.First();
            }

            return payrollLeaveReason;
        }

        /// <summary>
        /// The leave configuration is matched on CustomName within one payroll database id. The
        /// result is the first match or null.
        /// </summary>
        public static LeaveConfig GetLeaveConfig(ISession commonSession, int payrollDatabaseId, string customName)
        {
            LeaveConfig leaveConfig = null;
            List<LeaveConfig> leaveConfigs = commonSession.Query<LeaveConfig>().Where(lc => lc.CustomName == customName && lc.PayrollDatabaseID == payrollDatabaseId).ToList();
            if (leaveConfigs.Any())
            {
                leaveConfig = leaveConfigs.First();
            }

            return leaveConfig;
        }

        /// <summary>
        /// Returns -1 for an unknown employee. It also returns -1 for an employee whose location or
        /// planner is missing, because the left joins still yield one row, with a NULL id.
        /// </summary>
        public static int GetEmployeePublicHolidayPlannerId(ISession session, int employeeId)
        {
            int result = -1;
            // If a location is linked to several planners, several rows come back. Only the first
            // is used, and SQL Server does not guarantee its order here.
            var listForComputed = session.CreateSQLQuery("select PH.iPublicHolidayPlannerID as Id from _iptblEmployee E left join _iptblLocations LO ON E.iLocationID = LO.idLocation left join _iptblPHPlannerLocations PH ON LO.idLocation = PH.iLocationID where E.idEmployee = :pId;")
                                                    .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pId", employeeId).List();
            if (listForComputed.Count <= 0)
                return result;
            // A NULL planner id from the left joins is turned into -1 here.
            result = listForComputed[0] != null ? (int)listForComputed[0] : -1;
            return result;
        }

        /// <summary>
        /// Gets the last run value of the connect service from the system table
        /// </summary>
        /// <param name="DbServerName">Detail of Payroll server</param>
        /// <param name="DbName">Detail of Payroll server</param>
        /// <param name="DbUserName">Detail of Payroll server</param>
        /// <param name="DbPassword">Detail of Payroll server</param>
        /// <returns></returns>
        public static string getCurrentMCS(string DbServerName, string DbName, string DbUserName, string DbPassword)
        {
            // Only the payroll fields of the context are set. The factory is cached under DbName,
            // so repeated calls for the same database reuse one factory.
            ValbedorDbContext dbContext = new ValbedorDbContext() { PayrollServerName = DbServerName, PayrollDatabaseName = DbName, PayrollUserName = DbUserName, PayrollPassword = DbPassword };
            // The session is owned by this method and is closed and disposed in the finally block,
            // even when the query throws.
            var session = CreatePayrollSession(dbContext).OpenSession();
            try
            {
                // The read is a single system setting, keyed by the fixed identity text shown.
                string selectQuery = "SELECT cValue FROM _rtblSystem WHERE cIdentity = 'MCS SBR Last Run'";
                var cMCS = session.CreateSQLQuery(selectQuery).AddScalar("cValue", NHibernateUtil.String).List();
                if (cMCS.Count <= 0)
                {
                    // A missing row gives an empty string rather than null.
                    return "";
                }

                // A NULL stored value also gives an empty string, so callers cannot tell "missing"
                // from "null".
                return cMCS[0] != null ? (string)cMCS[0] : "";
            }
            finally
            {
                // Close runs before Dispose, and both run on every path, including the early
                // return above.
                session.Close();
                session.Dispose();
            }
        }

        /// <summary>
        /// Sets the last run value of the connect service to the current time and machine name
        /// </summary>
        /// <param name="DbServerName">Detail of Payroll server</param>
        /// <param name="DbName">Detail of Payroll server</param>
        /// <param name="DbUserName">Detail of Payroll server</param>
        /// <param name="DbPassword">Detail of Payroll server</param>
        public static void setCurrentMCS(string DbServerName, string DbName, string DbUserName, string DbPassword)
        {
            // Builds the same kind of payroll-only context as getCurrentMCS, so both methods share
            // one cached factory per database name.
            ValbedorDbContext dbContext = new ValbedorDbContext() { PayrollServerName = DbServerName, PayrollDatabaseName = DbName, PayrollUserName = DbUserName, PayrollPassword = DbPassword };
            var session = CreatePayrollSession(dbContext).OpenSession();
            try
            {
                // The value is written through the _rspSetSystemValue procedure rather than by a
                // direct UPDATE, under the same identity text that getCurrentMCS reads.
                string updateQuery2 = "EXEC _rspSetSystemValue 'MCS SBR Last Run', :pValue";
                // The stored text is the local time in "yyyy-MM-dd HH:mm:ss" format, a space, then
                // the machine name in parentheses.
                session.CreateSQLQuery(updateQuery2)
                    .SetParameter("pValue", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " (" + System.Environment.MachineName + ")")
                    .ExecuteUpdate();
            }
            finally
            {
                // The session is released whether or not the update succeeded.
                session.Close();
                session.Dispose();
            }
        }

        /// <summary>
        /// Returns the employee's pay frequency's iFrequency code. The join is inner, so an unknown
        /// employee, or one with no matching pay frequency, gives no row and therefore -1.
        /// </summary>
        public static int GetEmployeePayFrequency(ISession session, int employeeId)
        {
            int result = -1;
            var listForComputed = session.CreateSQLQuery("select PF.iFrequency as Id from _iptblEmployee E   join _iptblPayFrequencies PF on PF.idPayFrequency = E.iPayFrequencyID where E.idEmployee = :pId;")
                                                    .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pId", employeeId).List();
            if (listForComputed.Count <= 0)
                return result;

            // Only the first row's value is used, unboxed straight to int.
            result = (int)listForComputed[0];
            return result;
        }

        public static int GetEmployeeHoursPerDay(ISession session, int employeeId)
        {
            int hours = 0;
            // The left join keeps employees that have no contract hours, giving a row with NULL
            // hours. An unknown employee gives no row and returns 0 at the check below.
            var listForComputed = session.CreateSQLQuery("select CA.fHoursPerDay as Hours from _iptblEmployee E left join _iptblContractHours CA on CA.idContractHours = E.iContractHoursID where E.idEmployee = :pId;")
                                                    .AddScalar("Hours", NHibernateUtil.Int32).SetParameter("pId", employeeId).List();
            if (listForComputed.Count <= 0)
                return hours;

            // A NULL hours value, which happens when there are no contract hours, gives 0.
            hours = listForComputed[0] != null ? (int)listForComputed[0] : 0;
            return hours;
        }
        /// <summary>
        /// Reads the payroll database's link token from its system table. A missing row gives an
        /// empty string.
        /// </summary>
        public static string GetPayrollLinkToken(ISession session)
        {
            string result = string.Empty;
            var listForComputed = session.CreateSQLQuery("select cValue from _rtblSystem where cIdentity = 'Payroll Link Token'")
                                                .AddScalar("cValue", NHibernateUtil.String).List();
            if (listForComputed.Count <= 0)
                return result;

            // A row whose value is NULL gives null here, not an empty string.
            result = (string)listForComputed[0];
            return result;
        }

        /// <summary>
        /// Looks up, on the common session, the payroll database row whose link token matches. The
        /// token can come from GetPayrollLinkToken on a payroll session. No match gives -1.
        /// </summary>
        public static int GetPayrollDatabaseId(ISession commonSession, string payrollLinkToken)
        {
            int result = -1;
            var listForComputed = commonSession.CreateSQLQuery("select idPayrollDatabase from _hrtblPayrollDatabase where cPayrollLinkToken = :pPLT")
                                                .AddScalar("idPayrollDatabase", NHibernateUtil.Int32).SetParameter("pPLT", payrollLinkToken).List();
            if (listForComputed.Count <= 0)
                return result;

            result = (int)listForComputed[0];
            return result;
        }

        /// <summary>
        /// Only Sick, Annual and LongService are supported. Any other leave type returns an empty
        /// string without querying.
        /// </summary>
        public static string GetEmployeeLeaveCodeByLeaveType(ISession session, int employeeId, int leaveType)
        {
            string result = string.Empty;
            string tableName = string.Empty;
            switch (leaveType)
            {
                case (int)LeaveTypeDE.Sick:
                    tableName = "SickLeave";
                    break;
                case (int)LeaveTypeDE.Annual:
                    tableName = "AnnualLeave";
                    break;
                case (int)LeaveTypeDE.LongService:
                    tableName = "LongServiceLeave";
                    break;
                default:
                    return result;
            }

            // The table suffix and leave type come from the switch above and are inserted as text;
            // the employee id is bound. For Annual, for example, this joins _iptblAnnualLeave with
            // EL.iLeaveType equal to the Annual value. If the employee holds several such leaves,
            // only the first code is returned.
            string queryString = string.Format("select L.cCode as  Code from _iptblEmployeeLeave EL join _iptbl{0} L on L.idLeave = EL.iLeaveClassID and EL.iLeaveType = {1} where iEmployeeID = :pId ", tableName, leaveType);
            var listForComputed = session.CreateSQLQuery(queryString)
                .AddScalar("Code", NHibernateUtil.String).SetParameter("pId", employeeId).List();
            if (listForComputed.Count <= 0)
                return result;

            result = (string)listForComputed[0];
            return result;
        }

        /// <summary>
        /// Both values are ints, so the formatted SQL holds only digits. The method returns true
        /// when at least one matching assignment row exists.
        /// </summary>
        public static bool IsLeaveTypeAssigned(ISession session, int leaveTypeId, int employeeId)
        {
            string queryString = String.Format("select 1 as Cnt from _iptblEmployeeLeave EL where EL.iLeaveType = {0} and EL.iEmployeeID = {1}", leaveTypeId, employeeId);
            var listForComputed = session.CreateSQLQuery(queryString).AddScalar("Cnt", NHibernateUtil.Int32).List();

            return listForComputed.Count > 0;
        }

        /// <summary>
        /// Checks that the employee holds the given leave type with that user-defined leave class,
        /// and that the class's code equals leaveCode. The join through leave reasons can repeat
        /// rows, but only whether any row exists matters.
        /// </summary>
        public static bool IsUdlProvidedCorrectCodeAndReason(ISession session, int leaveTypeId, int udlLeaveClassId, string leaveCode, int employeeId)
        {
            string queryString = String.Format(@"select 1 as Cnt from _iptblLeaveReasons LR 
                                                join _iptblUserDefinedLeave UDL on UDL.idLeave = LR.iLeaveClassID
                                                join _iptblEmployeeLeave EL on EL.iLeaveType = {0} and EL.iLeaveClassID = LR.iLeaveClassID
                                                Where UDL.cCode = :pLeaveCode and EL.iLeaveClassID = {1} and EL.iEmployeeID = {2}", leaveTypeId, udlLeaveClassId, employeeId);
            var listForComputed = session.CreateSQLQuery(queryString).AddScalar("Cnt", NHibernateUtil.Int32).SetParameter("pLeaveCode", leaveCode).List();

            return listForComputed.Count > 0;
        }

        /// <summary>
        /// Returns the first stored value, or null when no row exists.
        /// </summary>
        public static string GetValbedorVersion(ISession session)
        {
            try
            {
                string queryString = "select cValue from _rtblSystem where cIdentity = 'Ver_App' ";
                IEnumerable<string> cMridianVersion = session.CreateSQLQuery(queryString).List<string>();
                return cMridianVersion.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Errors are not thrown. The text "SQL Connection error" plus the exception text
                // is returned in place of a version, so callers see it as an ordinary string.
                return "SQL Connection error " + ex.ToString();
            }
        }
        /// <summary>
        /// Returns true only when the employee holds a leave of the given type whose class code
        /// equals leaveCode. Unlike GetEmployeeLeaveCodeByLeaveType, UserDefined is accepted here;
        /// any other type returns false without querying.
        /// </summary>
        public static bool VerifyEmployeeLeaveTypeAndCode(ISession session, int employeeId, int leaveType, string leaveCode)
        {
            string tableName = string.Empty;
            switch (leaveType)
            {
                case (int)LeaveTypeDE.Sick:
                    tableName = "SickLeave";
                    break;
                case (int)LeaveTypeDE.Annual:
                    tableName = "AnnualLeave";
                    break;
                case (int)LeaveTypeDE.LongService:
                    tableName = "LongServiceLEave";
                    break;
                case (int)LeaveTypeDE.UserDefined:
                    tableName = "UserDefinedLeave";
                    break;
                default:
                    return false;
            }

            // So far will not verify for Other. Leave, ExtraSick and PH since it is not assigned as leave to an employee
            string queryString = string.Format(@"select EL.idEmployeeLeave as Id from _iptblEmployeeLeave EL join _iptbl{0} L on L.idLeave = EL.iLeaveClassID and EL.iLeaveType = {1} and L.cCode = :pLeaveCode where iEmployeeID = :pId"
                , tableName, leaveType);
            var listForComputed = session.CreateSQLQuery(queryString)
                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pLeaveCode", leaveCode).SetParameter("pId", employeeId).List();
            if (listForComputed.Count <= 0)
            {
                return false;
            }

            // The idEmployeeLeave of the first row must be positive to count as verified.
            var result = (int)listForComputed[0] > 0;
            return result;
        }


        /// <summary>
        /// The procedure returns Type, Id and Code columns, registered in that order, so each row
        /// is an object array and index 1 is the id.
        /// </summary>
        public static int GetLookupIdByCode(ISession session, string type, string code)
        {
            int result = -1;
            var listForComputed = session.CreateSQLQuery("exec dbo._ipspGetLookupIdByCode :pType, :pCode")
                .AddScalar("Type", NHibernateUtil.String).AddScalar("Id", NHibernateUtil.Int32).AddScalar("Code", NHibernateUtil.String)
                .SetParameter("pType", type).SetParameter("pCode", code).List();
            // No row gives -1. A row with a NULL id also leaves the result at -1.
            if (listForComputed.Count <= 0)
                return result;

            object id = ((object[])listForComputed[0])[1];
            if (id != null)
            {
                result = (int)id;
            }
            return result;
        }

        /// <summary>
        /// A null id returns null without querying. No row, or a NULL code, returns an empty string
        /// instead, so null and empty mean different things here.
        /// </summary>
        public static string GetLookupCodeById(ISession session, string type, int? id)
        {
            if (!id.HasValue) return null;
            string result = string.Empty;
            var listForComputed = session.CreateSQLQuery("exec dbo._ipspGetLookupCodeById :pType, :pId")
                .AddScalar("Type", NHibernateUtil.String).AddScalar("Id", NHibernateUtil.Int32).AddScalar("Code", NHibernateUtil.String)
                .SetParameter("pType", type).SetParameter("pId", id).List();
            if (listForComputed.Count <= 0)
                return result;

            // Index 2 is the Code column, following the Type, Id, Code scalar order.
            object code = ((object[])listForComputed[0])[2];
            if (code != null)
            {
                result = (string)code;
            }
            return result;
        }

        /// <summary>
        /// One batch declares two float variables, runs the procedure with them as OUTPUT
        /// parameters, then selects them as a single row of Hours and Days.
        /// </summary>
        public static void GetLeaveHoursDays(ISession session, int employeeId, DateTime from, DateTime to, int pCalendar, out double hours, out double days)
        {
            // Both outputs are set first, so they stay 0 when no row comes back or a value is
            // NULL.
            hours = 0;
            days = 0;
            var listForComputed = session.CreateSQLQuery(@"declare @pHours float;declare @pDays float;exec dbo._ipspCalculateLeaveHoursDays :pEmployeeId, :pFrom, :pTo, :pCalendar, @pHours out, @pDays out;select @pHours as Hours, @pDays as Days")
                .AddScalar("Hours", NHibernateUtil.Double).AddScalar("Days", NHibernateUtil.Double)
                .SetParameter("pEmployeeId", employeeId).SetParameter("pFrom", from).SetParameter("pTo", to).SetParameter("pCalendar", pCalendar).List();
            if (listForComputed.Count <= 0)
                return;
            // Index 0 is Hours and index 1 is Days, following the AddScalar order.
            object value = ((object[])listForComputed[0])[0];
            if (value != null)
            {
                hours = (double)value;
            }
            value = ((object[])listForComputed[0])[1];
            if (value != null)
            {
                days = (double)value;
            }
        }

        /// <summary>
        /// Compares the upper-cased input with each upper-cased Enums.LeaveAppStatus name, so
        /// matching ignores case. For example, "approved" and "APPROVED" both give the Approved
        /// constant. The argument must not be null, since ToUpper is called on it. Text that
        /// matches no name gives Unknown.
        /// </summary>
        public static int ConvertLeaveAppStatus(string leaveAppStatus)
        {
            int status = Constants.LeaveAppStatus.Unknown.GetHashCode();
            if (leaveAppStatus.ToUpper() == Enums.LeaveAppStatus.Pending.ToString().ToUpper())
            {
                status = Constants.LeaveAppStatus.Pending.GetHashCode();
            }
            else if (leaveAppStatus.ToUpper() == Enums.LeaveAppStatus.Approved.ToString().ToUpper())
            {
                status = Constants.LeaveAppStatus.Approved.GetHashCode();
            }
            else if (leaveAppStatus.ToUpper() == Enums.LeaveAppStatus.Declined.ToString().ToUpper())
            {
                status = Constants.LeaveAppStatus.Declined.GetHashCode();
            }
            else if (leaveAppStatus.ToUpper() == Enums.LeaveAppStatus.Applied.ToString().ToUpper())
            {
                status = Constants.LeaveAppStatus.Applied.GetHashCode();
            }
            else if (leaveAppStatus.ToUpper() == Enums.LeaveAppStatus.Cancelled.ToString().ToUpper())
            {
                status = Constants.LeaveAppStatus.Cancelled.GetHashCode();
            }
            return status;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive against the EChangeType names. "Add" maps to
        /// the Add constant, while "add" falls through to Unknown, as do null and empty.
        /// </summary>
        public static int ConvertChangeType(string changeType)
        {
            if (string.IsNullOrEmpty(changeType)) return Constants.ChangeType.Unknown.GetHashCode();
            if (changeType == EmployeeEnums.EChangeType.Add.ToString()) return Constants.ChangeType.Add.GetHashCode();
            if (changeType == EmployeeEnums.EChangeType.Update.ToString()) return Constants.ChangeType.Update.GetHashCode();
            if (changeType == EmployeeEnums.EChangeType.Remove.ToString()) return Constants.ChangeType.Remove.GetHashCode();
            return Constants.ChangeType.Unknown.GetHashCode();
        }

        /// <summary>
        /// Picks one of two SQL batches based only on whether the second character is a backslash,
        /// so emailAddress must have at least two characters. Both batches return a single EmailId
        /// scalar, and 0 is returned when no row comes back.
        /// </summary>
        public static int UpdateEmailGetDefaultId(ISession session, string empCode, string emailAddress, bool emailPayslips)
        {
            int result = 0;
            if (emailAddress.Substring(1, 1) == "\\")
            {
                // Deletes the employee's matching email rows, then returns the smallest remaining
                // email id, or 0. The scalar is registered as "EmailId", matching the SQL alias.
                var listForComputed = session.CreateSQLQuery(@"declare @EmployeeID int; select @EmployeeID = idEmployee from _iptblEmployee where cEmpCode = :pEmpCode; delete from _iptblEmployeeEmail where iEmployeeID = @EmployeeID and (''+ cEmail = :pEmail or :pEmail = ''); declare @EmailID int; select @EmailID = min(idEmail) from _iptblEmployeeEmail where iEmployeeID = @EmployeeID select isnull(@EmailID,0) as EmailId")
                    .AddScalar("EmailId", NHibernateUtil.Int32).SetParameter("pEmpCode", empCode).SetParameter("pEmail", emailAddress).List();
                if (listForComputed.Count <= 0)
                    return result;
                result = (int)listForComputed[0];
            }
            else
            {
                // This batch finds the employee by code and checks whether the address already
                // exists for them. If it does, the batch sets its payslip flag and makes it the
                // default when none is set. Otherwise it overwrites the current default email row,
                // or inserts a new row under the System agent and makes that the default. An
                // unknown employee code leaves the variables NULL, skips every change and returns
                // 0.
                var listForComputed = session.CreateSQLQuery(@"
						DECLARE @EmailID int;
						DECLARE @EmployeeID int;
						DECLARE @DefaultEmailId int;
						-- Check if the new email address is already a default email address
						SELECT @EmailID = EE.idEmail, @EmployeeID = E.idEmployee, @DefaultEmailId = E.iDefaultEmail
							FROM _iptblEmployee E LEFT JOIN _iptblEmployeeEmail EE ON E.idEmployee = EE.iEmployeeID AND EE.cEmail = :pEmail 
							WHERE E.cEmpCode = :pEmpCode;
						SELECT @EmailID = isnull(@EmailID,0);

						IF (isnull(@EmployeeID,0) > 0)
						BEGIN
							-- Current Merdian allows multiple email addresses can have bEmailPayslips to true 
							-- IF (:pEmailPayslips = 1) needs to set rest of other eamil to bEmailPayslips = 0
							-- BEGIN	
							--UPDATE _iptblEmployeeEmail 
							--      set bEmailPayslips = 0
							--    where iEmployeeID = @EmployeeID
							-- END

							IF (@EmailID > 0)
							-- The default email address is not modified, just check other properties
							BEGIN
							UPDATE _iptblEmployeeEmail 
								SET bEmailPayslips = :pEmailPayslips
								WHERE iEmployeeID = @EmployeeID 
								AND idEmail = @EmailID; 
							IF (isnull(@DefaultEmailId,0) = 0)	-- Assign this email address to default
								BEGIN
									UPDATE _iptblEmployee
										SET iDefaultEmail = @EmailID
									WHERE idEmployee = @EmployeeID			
								END
							END
							ELSE
							BEGIN	
							-- Check if the employee has default email TICKED
							SELECT @EmailID = E.iDefaultEmail, @EmployeeID = E.idEmployee
								FROM _iptblEmployee E LEFT JOIN _iptblEmployeeEmail EE ON E.idEmployee = EE.iEmployeeID
							WHERE E.cEmpCode = :pEmpCode;
							SELECT @EmailID = isnull(@EmailID,0);
							IF (@EmailID > 0)	-- Just update
							BEGIN
								UPDATE _iptblEmployeeEmail 
									SET cEmail =	:pEmail,
									bEmailPayslips = :pEmailPayslips 
								WHERE idEmail = @EmailID; 
							END
							ELSE
							BEGIN
								INSERT INTO _iptblEmployeeEmail (iEmployeeID, cEmail, bEmailPayslips, cZIPPassword, iChangeAgentId, bEmailPaymentSummaries, iEmailType)
									SELECT @EmployeeID, :pEmail, :pEmailPayslips, null, iChangeAgentID, 0, 1
									FROM _rtblAgents WHERE bSysAccount = 1 AND cAgentName = 'System';
								SELECT @EmailID = Scope_Identity();
								-- Add this default email address Id into _iptblEmployee
								UPDATE _iptblEmployee
									SET iDefaultEmail = @EmailID
								WHERE idEmployee = @EmployeeID
							END
							END  
 
						END 
						SELECT @EmailID AS EmailId
				").AddScalar("EmailId", NHibernateUtil.Int32).SetParameter("pEmpCode", empCode).SetParameter("pEmail", emailAddress).SetParameter("pEmailPayslips", emailPayslips).List();
                if (listForComputed.Count <= 0)
                    return result;
                // The value is the id of the email row that was matched, updated or inserted, or
                // 0.
                result = (int)listForComputed[0];
            }
            return result;
        }

        /// <summary>
        /// Convert a "name=value;" formatted string to Dictionary<string, string>
        /// </summary>
        /// <param name="userDefinedFields"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ParseAsDictionary(string userDefinedFields)
        {
            // Splits on "=" and ";" with lazy groups and trims spaces around keys and values. For
            // example, "A = 1; B=2" gives A→"1" and B→"2". A segment with no "=" joins the next
            // key: "A;B=2" gives the key "A;B". A repeated key makes ToDictionary throw, and so
            // does null input.
            var pattern = @"\s*(.*?)\s*=\s*(.*?)\s*(;|$)";
            return System.Text.RegularExpressions.Regex.Matches(userDefinedFields, pattern).OfType<System.Text.RegularExpressions.Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        }

        /// <summary>
        /// Get the user defined field id by name
        /// </summary>
        /// <param name="session"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetUserDefinedFieldId(ISession session, string name)
        {
            // An empty name returns 0 without a query. A name that is not found also returns 0.
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }

            int result = 0;
            var listForComputed = session.CreateSQLQuery("select idUserDict from  dbo._ipvRBEmpUserDefinedFields where [Field Name] = :pFieldName")
                .AddScalar("idUserDict", NHibernateUtil.Int32).SetParameter("pFieldName", name).List();
            if (listForComputed.Count <= 0)
                return result;

            result = (int)listForComputed[0];
            return result;
        }

        /// <summary>
        /// Get the user defined field list
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static List<string> GetUserDefinedFieldList(ISession session)
        {
            // The view's column name contains a space, and the scalar alias "Field Name" must
            // match it exactly for NHibernate to read the column.
            var listForComputed = session.CreateSQLQuery("select [Field Name] from  dbo._ipvRBEmpUserDefinedFields")
                .AddScalar("Field Name", NHibernateUtil.String).List();
            return listForComputed.Cast<string>().ToList();
        }

        /// <summary>
        /// Convert a "name=value;" formatted string to XML format string
        /// </summary>
        /// <param name="userDefinedFields"></param>
        /// <returns></returns>
        public static string ConvertToXml(ISession session, string userDefinedFields, ChangeEmployeeStatusUpdateView status)
        {
            // Null or empty input returns an empty string before parsing, so ParseAsDictionary
            // never receives null from here.
            if (string.IsNullOrEmpty(userDefinedFields))
            {
                return string.Empty;
            }

            var arrFldVal = Helper.ParseAsDictionary(userDefinedFields);
            // The defined field names are read once per call and then checked in memory for each
            // parsed field.
            var payrollUserDefinedFields = Helper.GetUserDefinedFieldList(session);
            string result = string.Empty;
            // Known fields become <Name>value</Name> elements. Unknown fields are reported on
            // status and left out. For example "A=1;X=2", with only A defined, gives "<A>1</A>"
            // plus an error for X. Values are escaped, so characters such as < or & become XML
            // entities in the text.
            foreach (var field in arrFldVal)
            {
                // List.Contains uses ordinal, case-sensitive string equality, so "a=1" is reported
                // as unknown when the defined field is "A". The key is written as the element name
                // without escaping.
                if (payrollUserDefinedFields.Contains(field.Key))
                {
                    result += string.Format("<{0}>{1}</{0}>", field.Key, System.Security.SecurityElement.Escape(field.Value));
                }
                else
                {
                    status.AddError(string.Format("Unknown UserDefinedField {0}", field.Key));
                }
            }

            return result;
        }

        /// <summary>
        /// Get lookup of the type of code
        /// </summary>
        /// <param name="session"></param>
        /// <param name="type"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static List<LookupView> GetLookupList(ISession comSession, ISession session, string type, string code, bool ignoreCountry)
        {
            // Each UNION branch keeps its rows when @Type is empty, meaning all types, or when
            // @Type names that branch and @Code is empty or equal to the row's code. Country rows
            // are left out of the all-types result when ignoreCountry is true. UNION removes
            // duplicates, so each constant Aboriginal row appears once as long as
            // _iptblMaritalStatus has any row.
            var listForComputed = session.CreateSQLQuery(@"declare @Type varchar(50);
				declare @Code varchar(200);
				declare @IgnoreCountry bit; 
				set @Type = :pType; 
				set @Code = :pCode; 
				set @IgnoreCountry = :pIgnoreCountry; 
				select 'Title' as [Type], 1 as [id], cTitle as [Code], cTitle as [Description] from _iptblTitle 
				 where (@Type = '') or (@Type ='Title' and (@Code = cTitle or @Code = '')) 
				 union  
				select 'Gender' as [Type], 1 as [id], cGender as [Code], cGender as [Description] from _iptblGender 
				 where (@Type = '') or (@Type ='Gender' and (@Code = cGender or @Code = '')) 
				 union  
				select 'State' as [Type], 1 as [id], cStateCode as [Code], cStateDescription as [Description] from _btblState 
				 where (@Type = '') or (@Type ='State' and (@Code = cStateCode or @Code = '')) 
				 union  
				select 'MaritalStatus' as [Type], 1 as [id], cMaritalStatus as [Code], cMaritalStatus as [Description] from _iptblMaritalStatus 
				 where (@Type = '')  or (@Type ='MaritalStatus' and (@Code = cMaritalStatus or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 0 as [id], 'Unknown' as [Code], 'Unknown' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Unknown' or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 1 as [id], 'Both' as [Code], 'Both' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Both' or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 2 as [id], 'Neither' as [Code], 'Neither' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Neither' or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 3 as [id], 'Declined' as [Code], 'Declined' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Declined' or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 4 as [id], 'Aboriginal' as [Code], 'Aboriginal' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Aboriginal' or @Code = '')) 
				 union  
				select 'Aboriginal' as [Type], 5 as [id], 'Islander' as [Code], 'Islander' as [Description] from _iptblMaritalStatus 
				 where (@Type = '') or (@Type ='Aboriginal' and (@Code = 'Islander' or @Code = '')) 
				 union  
				select 'JobClassification' as [Type], 1 as [id], cJobClassification as [Code], cJobClassification as [Description] from _iptblJobClassification 
				 where (@Type = '')  or (@Type ='JobClassification' and (@Code = cJobClassification or @Code = '')) 
				 union  
				select 'WorkersComp' as [Type], 1 as [id], cCode as [Code], cCode as [Description] from _iptblWorkmansComp 
				 where (@Type = '')  or (@Type ='WorkersComp' and (@Code = cCode or @Code = '')) 
				 union  
				select 'Country' as [Type], 1 as [id], cCountryName as [Code], cCountryName as [Description] from _rtblCountry 
				 where ((@Type = '' and @IgnoreCountry = 0)  or (@Type ='Country' and (@Code = cCountryName or @Code = ''))) 
				 union  
				select 'Location' as [Type], 1 as [id], cLocation as [Code], cLocation as [Description] from _iptblLocations 
				 where (@Type = '')  or (@Type ='Location' and (@Code = cLocation or @Code = '')) 
				 union  
				select 'UserDefinedLeave' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblUserDefinedLeave 
				 where (@Type = '')  or (@Type ='UserDefinedLeave' and (@Code = cCode or @Code = '')) 
				 union  
				select 'LeaveReason' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblLeaveReasons 
				 where (@Type = '')  or (@Type ='LeaveReason' and (@Code = cCode or @Code = '')) 
				 union  
				select 'EmploymentType' as [Type], 1 as [id], cEmploymentType as [Code], cEmploymentType as [Description] from _iptblEmploymentTypes 
				 where (@Type = '')  or (@Type ='EmploymentType' and (@Code = cEmploymentType or @Code = '')) 
				 union  
				select 'PayPoint' as [Type], 1 as [id], cPayPoint as [Code], cPayPoint as [Description] from _iptblPayPoints 
				 where (@Type = '')  or (@Type ='PayPoint' and (@Code = cPayPoint or @Code = '')) 
				 union  
				select 'PayFrequency' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblPayFrequencies 
				 where (@Type = '')  or (@Type ='PayFrequency' and (@Code = cCode or @Code = '')) 
				 union  
				select 'PayrollCompany' as [Type], 1 as [id], cCode as [Code], cPayerName as [Description] from _iptblPayerGroups 
				 where (@Type = '')  or (@Type ='PayrollCompany' and (@Code = cCode or @Code = '')) 
				 union  
				select 'ContractHours' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblContractHours 
				 where (@Type = '')  or (@Type ='ContractHours' and (@Code = cCode or @Code = '')) 
				 union  
				select 'WorkPattern' as [Type], 1 as [id], cCode as [Code], cCode as [Description] from _iptblWorkPattern 
				 where (@Type = '')  or (@Type ='WorkPattern' and (@Code = cCode or @Code = '')) 
				 union  
				select 'PayClass' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblPayClasses 
				 where (@Type = '')  or (@Type ='PayClass' and (@Code = cCode or @Code = '')) 
				 union  
				select 'RateIncrease' as [Type], 1 as [id], cRateIncreaseCode as [Code], cRateIncreaseCode as [Description] from _iptblRateIncreaseCode 
				 where (@Type = '')  or (@Type ='RateIncrease' and (@Code = cRateIncreaseCode or @Code = '')) 
				 union  
				select 'Rate' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblRateTypes 
				 where (@Type = '')  or (@Type ='Rate' and (@Code = cCode or @Code = '')) 
				 union  
				select 'AwardCategory' as [Type], 1 as [id], cCode as [Code], cCode as [Description] from _iptblAwardCategory 
				 where (@Type = '')  or (@Type ='AwardCategory' and (@Code = cCode or @Code = '')) 
				 union  
				select 'Awards' as [Type], 1 as [id], cCode as [Code], cCode as [Description] from _iptblAwards 
				 where (@Type = '')  or (@Type ='Awards' and (@Code = cCode or @Code = '')) 
				 union  
				select 'AwardConditionGroup' as [Type], 1 as [id], cConditionGroup as [Code], cConditionGroup as [Description] from _iptblAwardConditionGroup 
				 where (@Type = '')  or (@Type ='AwardConditionGroup' and (@Code = cConditionGroup or @Code = '')) 
				 group by cConditionGroup
				union  
				select 'SuperFund' as [Type], 1 as [id], cCode as [Code], cFundName as [Description] from _iptblSuperFund 
				 where (@Type = '')  or (@Type ='SuperFund' and (@Code = cCode or @Code = '')) 
				 union  
				select 'SuperCategory' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblSuperCategory 
				 where (@Type = '')  or (@Type ='SuperCategory' and (@Code = cCode or @Code = '')) 
				 union  
				select 'EmployeeContribution' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblAdditionsDeductions 
				 where (bEmployeeContribution = 1) and ((@Type = '') or (@Type = 'EmployeeContribution' and (@Code = cCode or @Code = ''))) 
				 union  
				select 'EmployerContribution' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblSuperScheme 
				 where (@Type = '') or (@Type ='EmployerContribution' and (@Code = cCode or @Code = '')) 
				 union  

				select 'CostAccount' as [Type], 1 as [id], cCostCode as [Code], cDescription as [Description] from _iptblCostAccounts 
				 where bActive = 1 and iPosition = (select max(iPosition) from _iptblCostAccountStructure)
							  and ((@Type = '') or (@Type ='CostAccount' and (@Code = cCostCode or @Code = '')))
				union
				select 'EFTCode' as [Type], 1 as [id], cCode as [Code], cInstitutionName as [Description] from _iptblEFTParameters  
				 where (@Type = '') or (@Type ='EFTCode' and (@Code = cCode or @Code = ''))  
				 union  
				select 'LeaveLoadingClass' as [Type], 1 as [id], cCode as [Code], cLoadingName as [Description] from _iptblLeaveLoading  
				 where (@Type = '') or (@Type ='LeaveLoadingClass' and (@Code = cCode or @Code = ''))  
				 union  
				select 'TerminationReason' as [Type], 1 as [id], cTerminationReason as [Code], cTerminationReason as [Description] from [_iptblTerminationReason]  
				 where (@Type = '') or (@Type ='TerminationReason' and (@Code = cTerminationReason or @Code = ''))  
				 union  
				
				select 'AnnualLeaveCode' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblAnnualLeave  
				 where (@Type = '') or (@Type ='AnnualLeaveCode' and (@Code = cCode or @Code = ''))  
				 union  
				select 'LongServiceLeaveCode' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblLongServiceLeave  
				 where (@Type = '') or (@Type ='LongServiceLeaveCode' and (@Code = cCode or @Code = ''))  
				 union  
				select 'SickLeaveCode' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblSickLeave  
				 where (@Type = '') or (@Type ='SickLeaveCode' and (@Code = cCode or @Code = ''))  
				 union  
				select 'UserDefinedLeaveCode' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblUserDefinedLeave  
				 where (@Type = '') or (@Type ='UserDefinedLeaveCode' and (@Code = cCode or @Code = ''))  
				 union 
				
				select 'AddsDeds' as [Type], 1 as [id], cCode as [Code], cDescription as [Description] from _iptblAdditionsDeductions  
				where (bEmployeeContribution = 0) and ((@Type = '') or (@Type ='AddsDeds' and (@Code = cCode or @Code = '')))
                union
                select 'SuperFundId' as [Type], 1 as [id], cCode as [Code], 
			    CASE 
                WHEN (cUSI != null or cUSI != '') THEN cUSI
                WHEN (cABN != NULL or cABN != '' ) THEN cABN
			    ELSE cESA
                END as [Description] from _iptblSuperFund  
                where ((@Type = '') or (@Type ='SuperFundId' and (@Code = cCode or @Code = '')))")
                                    .AddScalar("Type", NHibernateUtil.String).AddScalar("id", NHibernateUtil.Int32).AddScalar("Code", NHibernateUtil.String).AddScalar("Description", NHibernateUtil.String)
                                    .SetParameter("pType", type).SetParameter("pCode", code).SetParameter("pIgnoreCountry", ignoreCountry).List();
            // An empty result returns null, not an empty list, and in that case no tax scales are
            // added.
            if (listForComputed.Count <= 0)
                return null;
            List<LookupView> results = new List<LookupView>();
            for (int i = 0; i < listForComputed.Count; i++)
            {
                LookupView lookup = new LookupView();
                // Columns are read by position: 0 Type, 2 Code, 3 Description. The id at index 1
                // is not copied, and every lookup is marked Active.
                object value = ((object[])listForComputed[i])[0];
                if (value != null)
                {
                    lookup.Type = (string)value;
                }

                value = ((object[])listForComputed[i])[2];
                if (value != null)
                {
                    lookup.Code = (string)value;
                }

                value = ((object[])listForComputed[i])[3];
                if (value != null)
                {
                    lookup.Description = (string)value;
                }
                lookup.Active = true;
                results.Add(lookup);
            }
            // Tax scales from the common database are appended after the payroll lookups. A null
            // result from GetTaxScales is replaced by an empty list so Concat does not fail.
            results = results.Concat(Helper.GetTaxScales(comSession, session, type, code) ?? new List<LookupView>()).ToList();
            return results;
        }

        public static int GetTotalRecPaymentSummaryPdfView(ISession session, int financialYear, string dbToken)
        {
            try
            {
                // The year filter is on the calendar year of dPeriodEnd. The subquery's
                // document-type test applies to its own rows, so the MAX is taken over payment
                // summaries only for that employee and period.
                string sqlStatement = @" DECLARE @financialYear INT; SET @financialYear = :pFinancialYear; DECLARE @dbToken VARCHAR(50); SET @dbToken = :pDbToken; SELECT COUNT(*) AS [count] FROM _etblAttachments A " +
                                        " WHERE YEAR(A.dPeriodEnd) = @financialYear " +
                                        " AND A.cPayrollLinkToken = @dbToken " +
                                        " AND A.cDocumentType = 'Payment Summary' " +
                                        " AND A.iInstance = (" +
                                                            "SELECT MAX(iInstance) " +
                                                            " FROM _etblAttachments " +
                                                            " WHERE cEmpCode = A.cEmpCode " +
                                                            " AND dPeriodEnd = A.dPeriodEnd " +
                                                            " AND cPayrollLinkToken = A.cPayrollLinkToken " +
                                                            " AND cDocumentType = 'Payment Summary')\t";

                // COUNT(*) is returned as an int, so List<int> gives one value. The zero fallback
                // covers an empty list.
                var rc = session.CreateSQLQuery(sqlStatement).SetParameter("pFinancialYear", financialYear)
                    .SetParameter("pDbToken", dbToken).List<int>();

                return rc.Count > 0 ? rc[0] : 0;
            }
            catch (Exception ex)
            {
                // The message is written to the console and the original exception is rethrown.
                Console.Write(ex.Message);
                throw;
            }
        }

        public static int GetTotalRecPaymentSummaryDataView(ISession session, int financialYearFrom, int financialYearTo, string empCode = null)
        {
            try
            {
                // Both year bounds are inclusive, so equal bounds count a single financial year. A
                // null empCode counts all employees through the "@empCode IS NULL" term. The code
                // is stored in a VARCHAR(8) variable, so SQL Server keeps only its first 8
                // characters when it is assigned.
                string sqlStatement = @" DECLARE @financialYearFrom INT; SET @financialYearFrom = :pFinancialYearFrom; DECLARE @financialYearTo INT; SET @financialYearTo = :pFinancialYearTo; DECLARE @empCode  VARCHAR(8); SET @empCode = :pEmpCode; SELECT COUNT(*) AS [count] FROM _iptblPaySumEmployee WHERE (iFinancialYear >= @financialYearFrom) AND (iFinancialYear <= @financialYearTo) " +
                                              " AND (cCode = @empCode OR @empCode IS NULL)";

                var rc = session.CreateSQLQuery(sqlStatement).SetParameter("pFinancialYearFrom", financialYearFrom)
                    .SetParameter("pFinancialYearTo", financialYearTo).SetParameter("pEmpCode", empCode).List<int>();

                return rc.Count > 0 ? rc[0] : 0;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                throw;
            }
        }


        /// <summary>
        /// Returns the first idEmployee for the code, or -1 when no employee has it.
        /// </summary>
        public static int GetEmployeeIdByCode(ISession session, string empCode)
        {
            int id = -1;
            var listForComputed = session.CreateSQLQuery("select idEmployee as Id from _iptblEmployee E where E.cEmpCode = :pCode;")
                                                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pCode", empCode).List();
            if (listForComputed.Count <= 0)
                return id;

            id = (int)listForComputed[0];
            return id;
        }
        /// <summary>
        /// UniqueResult returns null when no employee has the id. It throws when more than one row
        /// comes back.
        /// </summary>
        internal static string ResolveEmpCodeFromIdEmployee(ISession session, int idEmployee)
        {
            var empCode = session.CreateSQLQuery("SELECT cEmpCode FROM _iptblEmployee WHERE idEmployee = :pId")
                .SetParameter("pId", idEmployee)
                .UniqueResult<string>();
            return empCode;
        }

        /// <summary>
        /// Unified static entry point: resolves empCode from idEmployee when only an ID is known.
        /// </summary>
        public static string ResolveEmpCodeFromIdEmployee(ValbedorDbContext dbContext, int idEmployee)
        {
            // Opens a session from the cached payroll factory and disposes it through the using
            // block after delegating to the session overload.
            using (var session = CreatePayrollSession(dbContext).OpenSession())
            {
                return ResolveEmpCodeFromIdEmployee(session, idEmployee);
            }
        }

        /// <summary>
        /// Returns the user-defined leave id for the code, or -1 when none matches.
        /// </summary>
        public static int GetUuserDefinedLeaveIdByLeaveCode(ISession session, string leaveCode)
        {
            int id = -1;
            var listForComputed = session.CreateSQLQuery("select idLeave as Id from _iptblUserDefinedLeave Udl where Udl.cCode = :pCode;")
                                                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pCode", leaveCode).List();
            if (listForComputed.Count <= 0)
                return id;

            id = (int)listForComputed[0];
            return id;
        }

        /// <summary>
        /// A null reason id returns -1 without a query. Otherwise the result is the reason's leave
        /// class id, or -1 when the reason is not found.
        /// </summary>
        public static int GetUuserDefinedLeaveIdByLeaveReasonId(ISession session, int? leaveReasonId)
        {
            int id = -1;
            if (!leaveReasonId.HasValue) return id;
            var listForComputed = session.CreateSQLQuery("select iLeaveClassID as Id from _iptblLeaveReasons LR where LR.idLeaveReason = :pId;")
                                                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pId", leaveReasonId).List();
            if (listForComputed.Count <= 0)
                return id;

            id = (int)listForComputed[0];
            return id;
        }

        /// <summary>
        /// Same pattern as the method above, but it returns the reason's iLeaveTypeID.
        /// </summary>
        public static int GetLeaveTypeIdByLeaveReasonId(ISession session, int? leaveReasonId)
        {
            int id = -1;
            if (!leaveReasonId.HasValue) return id;
            var listForComputed = session.CreateSQLQuery("select iLeaveTypeID as Id from _iptblLeaveReasons LR where LR.idLeaveReason = :pId;")
                                                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pId", leaveReasonId).List();
            if (listForComputed.Count <= 0)
                return id;

            id = (int)listForComputed[0];
            return id;
        }

        /// <summary>
        /// The extra != null term keeps rows whose APILeavePlanningID is null out of the result.
        /// </summary>
        public static List<LeaveApplication> GetLeaveApplicationByApiLeavePlanningId(ISession session, int? leavePlanningId)
        {
            return session.Query<LeaveApplication>().Where(x => x.APILeavePlanningID == leavePlanningId && x.APILeavePlanningID != null).ToList();
        }

        public static List<LeaveApplication> GetLeaveApplicationByReference(ISession session, string empCode, DateTime startDate, DateTime endDate, string referenceNumber, string leaveReason)
        {
            List<LeaveApplication> lst = new List<LeaveApplication>();
            return lst;
        }

        public static List<LeaveApplication> GetLeaveApplicationsByReferenceNumber(ISession session, string referenceNumber)
        {
            // Rows with a null ReferenceNumber are excluded explicitly.
            return session.Query<LeaveApplication>().Where(x => x.ReferenceNumber == referenceNumber && x.ReferenceNumber != null).ToList();
        }

        public static int GetMaxApiLeavePlanningId(ISession session)
        {
            // Max over the nullable column gives null when the table is empty or every value is
            // null. That becomes 0.
            return session.Query<LeaveApplication>().Max(x => x.APILeavePlanningID) ?? 0;
        }

        public static int GetLeaveLeaveReasonIdByCode(ISession session, string leaveReasonCode)
        {
            int id = -1;
            // A null code returns -1 without querying. An unknown code also gives -1.
            if (leaveReasonCode == null) return id;
            var listForComputed = session.CreateSQLQuery("select idLeaveReason as Id from _iptblLeaveReasons LR where LR.cCode = :pLeaveReasonCode;")
                                                .AddScalar("Id", NHibernateUtil.Int32).SetParameter("pLeaveReasonCode", leaveReasonCode).List();
            if (listForComputed.Count <= 0)
                return id;

            id = (int)listForComputed[0];
            return id;
        }

        /// <summary>
        /// Get tax year for country
        /// </summary>
        /// <param name="session">NHibernate Session</param>
        /// <returns>Tax Year for associated Country</returns>
        public static List<string> GetTaxYearCountryName(ISession session)
        {
            // Each row's two values (tax-year-end year and country) become strings, and rows are
            // flattened in order. One Defaults row gives a two-item list; a NULL value becomes a
            // null item.
            var listForComputed = session.CreateSQLQuery(@"select year(EndTaxYear), Country from Defaults").List();

            if (listForComputed.Count > 0)
            {
                // SelectMany flattens rows, so with several Defaults rows the list holds year,
                // country, year, country and so on.
                return listForComputed.Cast<object[]>().SelectMany(r => r.Select(v => v == null ? null : v.ToString())).ToList();
            }

            // An empty Defaults table gives null rather than an empty list.
            return null;
        }

        /// <summary>
        /// Get lookup tax scale of the type of code
        /// </summary>
        /// <param name="comSession"></param>
        /// <param name="session"></param>
        /// <param name="type"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static List<LookupView> GetTaxScales(ISession comSession, ISession session, string type, string code)
        {
            // Reads the tax year and country from the payroll Defaults table, then queries the
            // common database for tax scales of that year and country. The payroll session
            // supplies the filter and the common session supplies the rows.
            int year = 0;
            string countryName = string.Empty;
            // The country id stays at the Unknown value when Defaults has no country or its name
            // matches no enum member.
            int countryId = (int)Enums.CountryCode.Unknown;
            var listForComputed = session.CreateSQLQuery(@"select year(EndTaxYear), Country from Defaults").List();

            if (listForComputed.Count <= 0)
                return null;
            if (((object[])listForComputed[0])[0] != null)
            {
                year = (int)((object[])listForComputed[0])[0];
            }
            if (((object[])listForComputed[0])[1] != null)
            {
                // Spaces are removed before parsing, so a name such as "A B" is tried as "AB".
                // Enum.TryParse as called here matches case-sensitively.
                countryName = ((string)((object[])listForComputed[0])[1]).Replace(" ", "");

                Enums.CountryCode countryCode;
                if (Enum.TryParse(countryName, out countryCode))
                {
                    countryId = (int)countryCode;
                }
            }
            // Rows are returned only when type is empty or "TaxScales". Any other type, such as
            // "Title", gives no rows, so null is returned and GetLookupList adds nothing.
            var listForComputed1 = comSession.CreateSQLQuery(@"declare @Type varchar(50);
				declare @Code varchar(200);
				set @Type = :pType; 
				set @Code = :pCode; 
				select 'TaxScales' as [Type], idTaxScales as [id], cCode as [Code], cDescription as [Description] from [_iptblTaxScales]
				where (iTaxYear = :pTaxYear and iCountry = :pCountry)
				and ((@Type = '') or(@Type = 'TaxScales' and(@Code = cCode or @Code = '')))")
                                    .AddScalar("Type", NHibernateUtil.String).AddScalar("id", NHibernateUtil.Int32).AddScalar("Code", NHibernateUtil.String).AddScalar("Description", NHibernateUtil.String)
                                    .SetParameter("pType", type).SetParameter("pCode", code).SetParameter("pTaxYear", year).SetParameter("pCountry", countryId).List();
            // No matching tax scales gives null rather than an empty list.
            if (listForComputed1.Count <= 0)
                return null;

            List<LookupView> results = new List<LookupView>();
            for (int i = 0; i < listForComputed1.Count; i++)
            {
                LookupView lookup = new LookupView();
                object value = ((object[])listForComputed1[i])[0];
                if (value != null)
                {
                    lookup.Type = (string)value;
                }

                // As in GetLookupList, idTaxScales at index 1 is not copied into the view. Only
                // Type, Code and Description are set, and Active is always true.
                value = ((object[])listForComputed1[i])[2];
                if (value != null)
                {
                    lookup.Code = (string)value;
                }

                value = ((object[])listForComputed1[i])[3];
                if (value != null)
                {
                    lookup.Description = (string)value;
                }
                lookup.Active = true;
                results.Add(lookup);
            }
            return results;
        }

        public static List<UserDefinedFieldView> GetUserDefinedFields(NHibernate.ISession session)
        {
            // iFieldType 0 to 5 becomes a type name, and any other value yields NULL, which leaves
            // DataType unset. DataValue holds the lookup options for type 5 and the default value
            // for every other type.
            var rc = session.CreateSQLQuery(@"SELECT cFieldName AS [FieldName],
										cFieldDescription AS [Description],
										cPageName AS [PageName],
										[DataType] = CASE WHEN iFieldType = 0 THEN 'String'
											WHEN iFieldType = 1 THEN 'Integer'
											WHEN iFieldType = 2 THEN 'Double'
											WHEN iFieldType = 3 THEN 'Date'
											WHEN iFieldType = 4 THEN 'Boolean'
											WHEN iFieldType = 5 THEN 'Lookup'
										END,
										[DataValue] = CASE WHEN iFieldType = 5 THEN cLookupOptions
															ELSE cDefaultValue
										END,
										iFieldSize AS [FieldSize],
										cDefaultValue AS [DefaultValue]
									from _rtblUserDict")
               .AddScalar("FieldName", NHibernateUtil.String)
               .AddScalar("Description", NHibernateUtil.String)
               .AddScalar("PageName", NHibernateUtil.String)
               .AddScalar("DataType", NHibernateUtil.String)
               .AddScalar("DataValue", NHibernateUtil.String)
               .AddScalar("FieldSize", NHibernateUtil.Int32)
               .AddScalar("DefaultValue", NHibernateUtil.String)
               .List();
            // An empty dictionary returns null rather than an empty list.
            if (rc.Count <= 0)
                return null;
            else
            {
                List<UserDefinedFieldView> fields = new List<UserDefinedFieldView>();
                foreach (var r in rc)
                {
                    UserDefinedFieldView field = new UserDefinedFieldView();
                    // Row positions follow the AddScalar order: FieldName, Description, PageName,
                    // DataType, DataValue, FieldSize, DefaultValue.
                    var value = ((object[])r)[0];
                    if (value != null)
                    {
                        field.FieldName = (string)value;
                    }
                    value = ((object[])r)[1];
                    if (value != null)
                    {
                        field.Description = (string)value;
                    }
                    value = ((object[])r)[2];
                    if (value != null)
                    {
                        field.PageName = (string)value;
                    }
                    value = ((object[])r)[3];
                    if (value != null)
                    {
                        field.DataType = (string)value;
                    }
                    value = ((object[])r)[4];
                    if (value != null)
                    {
                        field.DataValue = (string)value;
                    }
                    value = ((object[])r)[5];
                    if (value != null)
                    {
                        field.FieldSize = (int)value;
                    }
                    value = ((object[])r)[6];
                    if (value != null)
                    {
                        field.DefaultValue = (string)value;
                    }
                    fields.Add(field);
                }
                return fields;
            }
        }

        public static List<PayFrequencyView> GetPayFrequencies(NHibernate.ISession session)
        {
            // The inner join with unprocessed periods gives one row per unprocessed period. A
            // frequency with several such periods appears several times, and one with none is left
            // out. iFrequency codes 0 to 5 become text; other codes give a NULL Frequency.
            var rc = session.CreateSQLQuery(@"SELECT PF.cCode AS Code,
					PF.cDescription AS [Description],	 
					[Frequency] = CASE 
						WHEN PF.iFrequency = 0 THEN 'Weekly'
						WHEN PF.iFrequency = 1 THEN '2 Weekly'
						WHEN PF.iFrequency = 2 THEN '4 Weekly'
						WHEN PF.iFrequency = 3 THEN 'Fortnightly'
						WHEN PF.iFrequency = 4 THEN 'Bi-Monthly'
						WHEN PF.iFrequency = 5 THEN 'Monthly'		 
					END,
					PeriodEnd AS [CurrentPeriodEnd] 	 
					FROM _iptblPayFrequencies PF
					INNER JOIN _ipvPeriods P ON P.iPayFrequencyID = PF.idPayFrequency AND IsProcessed=0")
               .AddScalar("Code", NHibernateUtil.String)
               .AddScalar("Description", NHibernateUtil.String)
               .AddScalar("Frequency", NHibernateUtil.String)
               .AddScalar("CurrentPeriodEnd", NHibernateUtil.DateTime)
               .List();

            // No unprocessed periods at all returns null.
            if (rc.Count <= 0)
                return null;
            else
            {
                List<PayFrequencyView> payFrequencies = new List<PayFrequencyView>();
                foreach (var r in rc)
                {
                    PayFrequencyView payFrequencyView = new PayFrequencyView();
                    var value = ((object[])r)[0];
                    if (value != null)
                    {
                        payFrequencyView.Code = (string)value;
                    }
                    value = ((object[])r)[1];
                    if (value != null)
                    {
                        payFrequencyView.Description = (string)value;
                    }
                    value = ((object[])r)[2];
                    if (value != null)
                    {
                        payFrequencyView.Frequency = (string)value;
                    }
                    value = ((object[])r)[3];
                    if (value != null)
                    {
                        payFrequencyView.CurrentPeriodEnd = (DateTime)value;
                    }
                    payFrequencies.Add(payFrequencyView);
                }
                return payFrequencies;
            }
        }

        public static List<LeavePlanning> GetLeavePlanningByApiLeavePlanningIdAndReference(ISession session, int? apiLeavePlanningId, string refNumber, DateTime? startDate, DateTime? endDate)
        {
            // A row matches on the API leave planning id, or on the reference number together with
            // both the start and end dates.
            return session.Query<LeavePlanning>().Where(x => (x.APILeavePlanningID == apiLeavePlanningId) ||
                    (x.ReferenceNumber == refNumber && x.StartDate == startDate && x.EndDate == endDate)).ToList();
        }

        public static List<LeavePlanning> GetLeavePlanningByApiLeavePlanningId(ISession session, int? apiLeavePlanningId)
        {
            return session.Query<LeavePlanning>().Where(x => x.APILeavePlanningID == apiLeavePlanningId).ToList();
        }

        /// <summary>
        /// Matching is case-insensitive, because the input is lower-cased before the switch. For
        /// example, "AnnualLeave" gives Annual and "extraleave" gives ExtraSick. Null, empty or any
        /// other name gives Unknown.
        /// </summary>
        public static int GetLeaveTypeIdByName(string leaveType)
        {
            int leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.Unknown;
            if (!string.IsNullOrEmpty(leaveType))
            {
                switch (leaveType.ToLower())
                {
                    case "sickleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.Sick;
                        break;
                    case "annualleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.Annual;
                        break;
                    case "longserviceleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.LongService;
                        break;
                    case "otherleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.Other;
                        break;
                    case "publicholiday":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.PublicHoliday;
                        break;
                    case "extraleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.ExtraSick;
                        break;
                    case "userdefinedleave":
                        leaveTypeId = (int)WebApiViewModels.Enums.LeaveApplicationType.UserDefined;
                        break;
                    default:
                        break;
                }
            }
            return leaveTypeId;
        }
        public static List<StagedEmployee> GetStagedEmployeeByReferenceNumber(ISession session, string referenceNumber)
        {
            // All staged employees carrying the reference number are returned, whatever their
            // change type.
            return session.Query<StagedEmployee>().Where(x => x.ReferenceNumber == referenceNumber ).ToList();
        }

        /// <summary>
        /// Get Missing LeaveApi Id List based on SBR _iptblFinaliseLeaveApplication table
        /// </summary>
        /// <param name="session"></param>
        /// <param name="minMissId"></param>
        /// <returns>List of missing Id  int[]</returns>
        public static List<int> GetMissingApiLeaveIdList(ISession session, int minMissId)
        {
            // The lower bound is at least 1, so 0 or -5 become 1.
            if (minMissId <= 0)
            {
                minMissId = 1;
            }

            // The recursive CTE generates every integer from the lower bound up to the highest
            // stored id and keeps those with no stored row. For example, stored ids 1, 2, 4, 6
            // with lower bound 1 give 3 and 5. MAXRECURSION 0 lifts SQL Server's default limit of
            // 100 recursions, so longer ranges work.
            string query = @"WITH FlaCte (missId, maxId)
								AS
								(
									SELECT {0} AS missId, (SELECT MAX(iAPILeavePlanningID) FROM _iptblFinaliseLeaveApplication)
									UNION ALL
									SELECT missId + 1, maxId FROM FlaCte
									WHERE missId < maxId
								)
								SELECT missId
								FROM FlaCte
								LEFT OUTER JOIN _iptblFinaliseLeaveApplication FLA ON FLA.iAPILeavePlanningID = FlaCte.missId
								WHERE FLA.iAPILeavePlanningID is NULL
								OPTION (MAXRECURSION 0)";
            // Only the integer bound is inserted into the query text. With an empty table the
            // maximum is NULL, so only the anchor row exists and the bound itself is returned as
            // missing.
            query = string.Format(query, minMissId.ToString());
            try
            {
                var results = session.CreateSQLQuery(query)
                    .List<int>();
                var apiLeaveIdList = results.ToList();
                return apiLeaveIdList;
            }
            catch
            {
                // Any query failure returns null, which callers can tell apart from an empty list
                // meaning no gaps.
                return null;
            }
        }

        public static string ExtractLeaveAccrualRuleName(string leaveDescription)
        {
            // The pattern requires four digits, any one character, two digits, a space, "#" and
            // one or more digits at the end of the text. For example, "Rule 1234.56 #7" gives
            // "1234.56 #7". No match gives an empty string.
            var match = System.Text.RegularExpressions.Regex.Match(leaveDescription, @"\d{4}.\d{2} #\d+$");

            if (match.Success)
            {
                return match.Value;
            }

            return "";
        }

        /// <summary>
        /// These objects guard the payroll and common factory caches. As static readonly
        /// initializers they are set before any static method of the class runs, even though they
        /// are declared after the methods that use them.
        /// </summary>
        private static readonly object PayrollDBLock = new object();
        private static readonly object CommonDBLock = new object();

        public static void LogMessageToDB(ISession session, int severity, string message)
        {
            string s_LOG_MESSAGE_PROC_NAME = @"EXEC [_bspAddLogMessage]
					@LogOrdinalID = 116,
					@AgentID = :pmAgentID,
					@Severity = :pmSeverity,
					@Details = :pmDetails,
					@GroupTime = :pmGroupTime";

            // A message of 3071 characters is kept whole. One of 3072 or more is cut to its first
            // 3070 characters.
            if (message.Length > 3071) message = message.Substring(0, 3070);	//truncate to log size limit of 3071

            // Runs the logging procedure with agent id 0 and the current local time as group time.
            // UniqueResult is used only to execute the EXEC.
            session.CreateSQLQuery(s_LOG_MESSAGE_PROC_NAME)
                .SetParameter("pmSeverity", severity)
                .SetParameter("pmDetails", message)
                .SetParameter("pmAgentID", 0)
                .SetParameter("pmGroupTime", DateTime.Now)
                .UniqueResult();
        }

        /// <summary>
        /// The property names match the temp table's columns idPayFrequency and PeriodEnd, which
        /// AliasToBean needs to assign the values by name.
        /// </summary>
        public class FreqEop
        {
            public int idPayFrequency { get; set; }
            public DateTime PeriodEnd { get; set; }
        };

        public static List<FreqEop> GetPayFrequenciesEop(ISession session)
        {
            // A cursor visits each pay frequency and works out several dates, using an early
            // default date when a value is missing. A frequency is kept when all of these hold:
            // end-of-period processing finished after its last leave pickup, the update-leave flag
            // is set (null counts as set), leave balances changed after that pickup and before
            // now, and the last entitlement update precedes the open period's end. A NULL
            // entitlement date or open period end fails the test.
            string query = @"declare @payFrequencyId int;
                declare @lastEntitlementUpdateDate datetime;
                declare @lastPickedUpDate datetime;
                declare @currentPeriodEndDate datetime;
                declare @leaveBalanceDateChanged dateTime;
 
                declare @lastPeriodId int;
                declare @lastEopProcessDate datetime;
                declare @includeUpdateLeaveEop bit;
				declare @periodEnd dateTime;
 
                if object_id(N'TempDB.dbo.#GetPayFreqInEop', N'U') is not null
	                drop table #GetPayFreqInEop
 
                create table #GetPayFreqInEop(
	                idPayFrequency int,
					PeriodEnd datetime
                )
 
                declare cur cursor for
                   select idPayFrequency, dLastEntitlementUpdate from _iptblPayFrequencies
 
                open cur
                fetch next from cur into @payFrequencyId, @lastEntitlementUpdateDate
                while @@fetch_status = 0
                begin
	                -- the last picked up date based on this pay frequency
	                set @lastPickedUpDate = (select top 1 dDatePickedUp from _iptblExternalAppLeavePickedUp 
		                where iEmployeeID in (select idEmployee from _iptblEmployee where iPayFrequencyID = @payFrequencyId)
		                order by 1 desc)
 
	                if (@lastPickedUpDate is null)
		                set @lastPickedUpDate = cast('1900-01-01' as date)
 
	                -- The latest period Id for the EOP process completed
	                set @lastPeriodId = (select max(Counter) from PRPeriod where IsProcessed = 1 and iPayFrequencyID = @payFrequencyId group by iPayFrequencyID)
	                if(@lastPeriodId is null)
		                set	@lastPeriodId = 0
 
					set @periodEnd = (Select PeriodEnd from PRPeriod PR join _iptblPeriodDetail PD on PR.Counter = PD.idPeriod  and PR.Counter = @lastPeriodId)
					if(@periodEnd is null)
						set @periodEnd = cast('1900-01-01' as date)
 
	                -- The time for the EOP process for the past pay period
	                set @lastEopProcessDate = (select dEopCompleted from _iptblPeriodDetail where idPeriod = @lastPeriodId)
	                if (@lastEopProcessDate is null)
		                set @lastEopProcessDate = cast('1900-01-01' as date)
 
	                -- If the option of Update Leave checked
	                set @includeUpdateLeaveEop = (select bUpdateLeaveProcessed from _iptblPeriodDetail where idPeriod = @lastPeriodId)
	                if (@includeUpdateLeaveEop is null) 
		                set @includeUpdateLeaveEop = 1
 
	                -- the last pay period is completed EOP based on this pay frequency
	                set @currentPeriodEndDate = (select PeriodEnd from PRPeriod where Counter in (select max(counter) from PRPeriod where IsProcessed = 0 and iPayFrequencyID = @payFrequencyId group by iPayFrequencyID)) 
	                -- Get the latest dDateLastChanged from the table of '_iptblEmployeeLeaveBalances', assume this would also be the date/time the EOP process if the option of the Update leave is included
	                set @leaveBalanceDateChanged = (select top 1 dDateLastChanged from _iptblEmployeeLeaveBalances where iEmployeeID in (select idEmployee from _iptblEmployee where iPayFrequencyID = @payFrequencyId) order by 1 desc)
	                if (@leaveBalanceDateChanged is null)
		                set @leaveBalanceDateChanged = cast('1900-01-01' as date)
	                if (@lastEopProcessDate > @lastPickedUpDate and @includeUpdateLeaveEop = 1 and GETDATE() > @leaveBalanceDateChanged and @leaveBalanceDateChanged > @lastPickedUpDate and 
		                @lastEntitlementUpdateDate < @currentPeriodEndDate)
	                begin
	                   -- save the pay frequency Id into the temp table
	                   insert into #GetPayFreqInEop (idPayFrequency, PeriodEnd)
	                   select @payFrequencyId, @periodEnd
                   end
                   fetch next from cur into @payFrequencyId, @lastEntitlementUpdateDate 
                end
                close cur
                deallocate cur
 
                select * from #GetPayFreqInEop";

            try
            {
                // AliasToBean copies each column of the final select into the FreqEop property
                // with the same name.
                var results = session.CreateSQLQuery(query)
                    .SetResultTransformer(NHibernate.Transform.Transformers.AliasToBean<FreqEop>())
                    .List<FreqEop>()
                    .ToList();
                return results;
            }
            catch
            {
                // Any failure in the batch returns null rather than throwing, so null here differs
                // from an empty list meaning no qualifying pay frequency.
                return null;
            }
        }
    }
}
