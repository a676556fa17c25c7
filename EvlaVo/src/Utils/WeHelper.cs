/*
 * Builds the NHibernate session factory for the Jet payroll database and offers lookups that turn
 * codes and names into row ids. CreateSessionFactory combines fluent mappings with two automapping
 * sets that share one AutoMappingConfiguration but differ in cascade and laziness. The other
 * methods each take an open ISession. The lookups return -1 when no row matches, and most run
 * parameterized raw SQL against table names such as StagedEmployee.
 */
using AutoMapper;

using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions.Helpers;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Exceptions;
using NHibernate.JetDriver;
using NHibernate.Linq;
using NHibernate.Type;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvlaVo.Entities;
using EvlaVo.Mappings;
using WebApiViewModels.Utils;
using WebApiViewModels.FenteVikPayrollViewModels;


namespace EvlaVo.Utils
{
    public static class WeHelper
    {
        public static ISessionFactory CreateSessionFactory(FenteVikDbContext weDbContext)
        {
            try
            {
                var autoCfgMap = new AutoMappingConfiguration();

                // assign config variables 
                Configuration config = new Configuration()
                    .SetProperty("dialect", typeof(JetDialect).AssemblyQualifiedName)
                    .SetProperty("connection.driver_class", typeof(JetDriver).AssemblyQualifiedName)
                    .SetProperty("connection.provider", typeof(NHibernate.Connection.DriverConnectionProvider).FullName);

                // Takes the database path from the context and decrypts the password again on each
                // factory build.
                var strCon = ConfigurationHelper.GetConnectionString(weDbContext.WePayrollDbFullName);


                // Fluent maps and conventions come from the assembly holding WeStagedEmployee. The
                // first automap set covers that assembly with cascade all and lazy loading. The
                // second covers WeEmployeeDetailView's assembly with no cascade and eager loading.
                // Both sets write only changed columns through dynamic update and insert.
                return Fluently.Configure(config)
                    .Database(
                        JetDriverConfiguration.Standard.ConnectionString(strCon)
                    )
                    .Mappings(m =>
                        m.FluentMappings.AddFromAssemblyOf<WeStagedEmployee>()
                            .Conventions.AddFromAssemblyOf<WeStagedEmployee>()
                    )
                    .Mappings(m =>
                        m.AutoMappings.Add(
                                AutoMap
                                    .AssemblyOf<WeStagedEmployee>(autoCfgMap)
                                    .Conventions.AddFromAssemblyOf<WeStagedEmployee>()
                                    .Conventions.Add(DefaultCascade.All())
                                    .Conventions.Add(DynamicUpdate.AlwaysTrue())
                                    .Conventions.Add(DynamicInsert.AlwaysTrue())
                                    .Conventions.Add(DefaultLazy.Always())
                            )
                            .Add(
                                AutoMap
                                    .AssemblyOf<WeEmployeeDetailView>(autoCfgMap)
                                    .Conventions.AddFromAssemblyOf<WeStagedEmployee>()
                                    .Conventions.Add(DefaultCascade.None())
                                    .Conventions.Add(DynamicUpdate.AlwaysTrue())
                                    .Conventions.Add(DynamicInsert.AlwaysTrue())
                                    .Conventions.Add(DefaultLazy.Never())
                            )

                    )
                    .BuildSessionFactory();
            }
            catch (Exception ex)
            {
                // Logs the full exception text, then rethrows with the stack trace intact so
                // callers still see the failure.
                Console.WriteLine(ex.ToString());
                throw;
            }


        }

        /// <summary>
        /// Deletes every staged row with the given employee number in its own transaction. It
        /// returns true even when no row matched, and false after a rollback on any error.
        /// </summary>
        public static bool DeleteStagedEmpByNo(ISession session, string empNo)
        {
            using (ITransaction transaction = session.BeginTransaction())
            {
                try
                {
                    session
                        .CreateSQLQuery(@"DELETE FROM StagedEmployee WHERE EmployeeNo = :pEmpNo")
                        .SetParameter("pEmpNo", empNo)
                        .ExecuteUpdate();

                    transaction.Commit();
                    return true;

                }
                catch (Exception)
                {
                    transaction.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// Counts only staged employees whose source is FenteVik; returns 0 if the query yields no
        /// row.
        /// </summary>
        public static int GetTotalRecStagedEmployee(ISession session)
        {
            // The enum is cast to int and written into the SQL as a literal.
            string query =
                $@"SELECT COUNT(*) AS [count] FROM StagedEmployee WHERE SourceID = {(int)WebApiViewModels.Utils.EmployeeEnums.EWeSourceID.FenteVik}";

            IList<int> counter = session.CreateSQLQuery(query).List<int>();
            return counter.Count > 0 ? counter[0] : 0;

        }

        /// <summary>
        /// The explicit non-null test means a null argument never selects rows that have no
        /// application id.
        /// </summary>
        public static List<WeStagedLeaveApplication> GetLeaveApplicationByApiLeavePlanningId(ISession session, int? leavePlanningId)
        {
            return
                session.Query<WeStagedLeaveApplication>().Where(x => x.ApiLeaveApplicationId == leavePlanningId && x.ApiLeaveApplicationId != null).ToList();


        }

        /// <summary>
        /// Returns staged applications whose reference number equals referenceNumber; rows with a
        /// null or empty reference never match.
        /// </summary>
        internal static List<WeStagedLeaveApplication> GetLeaveApplicationByReference(ISession session, string empCode, string referenceNumber)
        {
            return
                session.Query<WeStagedLeaveApplication>().Where(x => x.ReferenceNumber == referenceNumber && x.ReferenceNumber != null && x.ReferenceNumber != "").ToList();

        }

        /// <summary>
        /// Returns -1 when no employee has the code. With AddScalar, List yields bare Int32 values
        /// instead of object arrays, so the first item is cast directly.
        /// </summary>
        internal static int GetEmployeeIdByCode(ISession session, string empCode)
        {
            var employeeId = -1;
            string query = $@"select Id from Employee  where EmployeeNo = :pCode;";
            var employeeResult = session
                .CreateSQLQuery(query).AddScalar("Id", NHibernateUtil.Int32)
                .SetParameter<string>("pCode", empCode)
                .List();

            if (employeeResult.Count <= 0) return employeeId;

            employeeId = (int)employeeResult[0];

            return employeeId;
        }

        /// <summary>
        /// Location codes are backslash-joined paths, so a location named B under a parent named A
        /// has the code A\B, and callers must pass the full path.
        /// </summary>
        public static long GetLocationIdByCode(ISession session, string location)
        {
            var accCodeResult = session
                .CreateSQLQuery(AccLocationQuery.Replace("Table", "Location"))
                .SetParameter<string>("pParam", location)
                .List();

            return GetIdFromListObj(accCodeResult);
        }

        /// <summary>
        /// Matches on the period's Description; GetIdFromListObj reads Id, the first selected
        /// column.
        /// </summary>
        public static long GetPayPeriodIdByCode(ISession session, string payPeriod)
        {
            var payFreqResult = session
                .CreateSQLQuery("SELECT Id, Description FROM PayPeriod WHERE Description = :pDescription")
                .SetParameter<string>("pDescription", payPeriod)
                .List();

            return GetIdFromListObj(payFreqResult);
        }

        /// <summary>
        /// Departments match on Name alone, through AccQuery with Table replaced.
        /// </summary>
        public static long GetDepartmentIdByCode(ISession session, string department)
        {
            var deptResult = session
                .CreateSQLQuery(AccQuery.Replace("Table", "Department"))
                .SetParameter<string>("pParam", department)
                .List();

            return GetIdFromListObj(deptResult);
        }

        public static long GetBankIdByCode(ISession session, string bankName)
        {

            var bankResult = session
                .CreateSQLQuery("SELECT Id, Name FROM Bank WHERE Name = :pBankName")
                .SetParameter<string>("pBankName", bankName)
                .List();

            return GetIdFromListObj(bankResult);
        }

        /// <summary>
        /// A null reason returns -1 without querying; otherwise it returns the first LeaveType
        /// whose Type equals the code, read as an Int64 scalar.
        /// </summary>
        internal static long GetLeaveLeaveReasonIdByCode(ISession session, string leaveReason)
        {
            long typeId = -1;

            if (leaveReason == null) return typeId;

            string query = $@"select Id from LeaveType where Type = :pLeaveReasonCode;";


            var idResult = session
                .CreateSQLQuery(query).AddScalar("Id", NHibernateUtil.Int64)
                .SetParameter<string>("pLeaveReasonCode", leaveReason)
                .List();

            if (idResult.Count <= 0) return typeId;

            typeId = (long)idResult[0];
            return typeId;
        }

        /// <summary>
        /// Matches on FundName; with duplicate names, the first row returned wins.
        /// </summary>
        public static long GetSuperFundIdByCode(ISession session, string superFund)
        {

            var superFundResult = session
                .CreateSQLQuery("SELECT id, FundName FROM SuperFund WHERE FundName = :pFundName")
                .SetParameter<string>("pFundName", superFund)
                .List();

            return GetIdFromListObj(superFundResult);
        }


        /// <summary>
        /// Expects rows as object arrays, which raw SQL with several columns and no AddScalar
        /// returns, and reads the first column of the first row. It returns -1 for an empty list or
        /// a null value; Convert.ToInt64 accepts both int and long ids.
        /// </summary>
        public static long GetIdFromListObj(IList list)
        {
            var id = (long)-1;
            if (list.Count <= 0) return id;

            var o = ((object[])list[0])[0];

            if (o != null) { id = Convert.ToInt64(o); }

            return id;
        }

        /// <summary>
        /// Builds each row's code from its own name and up to five ancestor names joined by
        /// backslashes, then filters on that code. Callers replace every occurrence of the word
        /// Table with the real table name, so Table must appear here only as that placeholder.
        /// </summary>
        public static string AccLocationQuery = @"SELECT T1.Id,  T1.ParentId, T1.Name, T1.Path, [Code] FROM ( SELECT IIF(T6.Name is null, '', T6.Name + '\') + IIF(T5.Name is null, '', T5.Name + '\') + IIF(T4.Name is null, '', T4.Name + '\') + IIF(T3.Name is null, '', T3.Name + '\') + IIF(T2.Name is null, '', T2.Name + '\') + IIF(T1.Name is null, '', T1.Name) AS [Code],  T1.Path, T1.Id, T1.ParentId, T1.Name FROM ( ( ( ( ( Table AS T1 ) LEFT JOIN Table AS T2 on T2.Id = T1.ParentId ) LEFT JOIN Table AS T3 on T3.Id = T2.ParentId ) LEFT JOIN Table AS T4 on T4.Id = T3.ParentId ) LEFT JOIN Table AS T5 on T5.Id = T4.ParentId ) LEFT JOIN Table AS T6 on T6.Id = T5.ParentId ) AS Tbl WHERE Tbl.[Code] = :pParam";
        /// <summary>
        /// Uses the same Table placeholder, matches Name directly and returns Id as the first
        /// column.
        /// </summary>
        public static string AccQuery = @"SELECT Id,  Name AS [Code] FROM Table WHERE Name = :pParam";

    }
}
