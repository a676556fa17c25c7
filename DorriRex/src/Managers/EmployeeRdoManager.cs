namespace DorriRex.Managers
{
    using DorriRex.Utils;

    using NHibernate;
    using NHibernate.Transform;
    using NHibernate.Type;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using WebApiViewModels.PayrollViewModels;
    using WebApiViewModels.SbrViewModels;

    using WebUtils.Utils;

    /// <summary>
    /// Manager for employee RDO operations and RDO types
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EmployeeRdoManager
    {
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeRdoManager"/> class
        /// </summary>
        /// <param name="session">The NHibernate session</param>
        public EmployeeRdoManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Gets a paginated list of RDO types
        /// </summary>
        /// <param name="page">The page number (1-based)</param>
        /// <param name="pageSize">The number of items per page</param>
        /// <returns>A paginated result containing RDO types</returns>
        public PagedObject<RdoView> GetRDOTypes(int page, int pageSize)
        {
            // Build the SQL query
            string countSql = "SELECT COUNT(*) FROM _iptblRDO";
            // The column order matters: RdoViewTransformer reads values by position, not by alias.
            string sql = @"SELECT 
                            idRDO,
                            cCode,
                            cDescription
                        FROM _iptblRDO";

            // Add pagination
            sql += " ORDER BY cCode OFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY";

            // Execute count query
            int totalCount = Convert.ToInt32(this._session.CreateSQLQuery(countSql).UniqueResult());

            // Calculate offset
            int offset = (page - 1) * pageSize;

            // Execute main query
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddScalar("idRDO", NHibernateUtil.Int32)
                .AddScalar("cCode", NHibernateUtil.String)
                .AddScalar("cDescription", NHibernateUtil.String)
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize)
                .SetResultTransformer(new RdoViewTransformer());

            IList<RdoView> list = query.List<RdoView>();

            return PagedListMapper.NHibernateListToPagedObject(list, page, pageSize, totalCount);
        }

        /// <summary>
        /// Gets a paginated list of employee RDO balances
        /// </summary>
        /// <param name="page">The page number (1-based)</param>
        /// <param name="pageSize">The number of items per page</param>
        /// <param name="employeeCode">The employee code to filter by (optional)</param>
        /// <returns>A paginated result containing employee RDO balances</returns>
        public PagedObject<EmployeeRdoBalanceView> GetEmployeeRDOBalances(int page, int pageSize, string employeeCode = null)
        {
            // Build the SQL query with optional filtering
            string countSql = @"SELECT COUNT(*) 
                            FROM _iptblEmployeeRDO er
                            INNER JOIN _iptblEmployee e ON er.iEmployeeID = e.idEmployee";
            
            // The column order matches the positions EmployeeRdoBalanceViewTransformer reads;
            // reordering the SELECT would map values to the wrong properties.
            string sql = @"SELECT 
                            er.idEmployeeRDO,
                            er.iEmployeeID,
                            e.cEmpCode,
                            er.iRDOID,
                            er.fHoursAcc,
                            er.dDateAcc
                        FROM _iptblEmployeeRDO er
                        INNER JOIN _iptblEmployee e ON er.iEmployeeID = e.idEmployee";

            // Add WHERE clause for employee code filtering
            if (!string.IsNullOrEmpty(employeeCode))
            {
                // This is the first WHERE on both queries, so any further filter must use AND.
                countSql += " WHERE e.cEmpCode = :employeeCode";
                sql += " WHERE e.cEmpCode = :employeeCode";
            }

            // Add pagination
            sql += " ORDER BY e.cEmpCode, er.iRDOID OFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY";

            // Execute count query
            ISQLQuery countQuery = this._session.CreateSQLQuery(countSql);
            if (!string.IsNullOrEmpty(employeeCode))
            {
                countQuery.SetParameter("employeeCode", employeeCode);
            }
            int totalCount = Convert.ToInt32(countQuery.UniqueResult());

            // Calculate offset
            int offset = (page - 1) * pageSize;

            // Execute main query
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddScalar("idEmployeeRDO", NHibernateUtil.Int32)
                .AddScalar("iEmployeeID", NHibernateUtil.Int32)
                .AddScalar("cEmpCode", NHibernateUtil.String)
                .AddScalar("iRDOID", NHibernateUtil.Int32)
                .AddScalar("fHoursAcc", NHibernateUtil.Decimal)
                .AddScalar("dDateAcc", NHibernateUtil.DateTime)
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize)
                .SetResultTransformer(new EmployeeRdoBalanceViewTransformer());

            // This binds the same parameter as the count query, so the total stays consistent with
            // the filtered page.
            if (!string.IsNullOrEmpty(employeeCode))
            {
                query.SetParameter("employeeCode", employeeCode);
            }

            IList<EmployeeRdoBalanceView> list = query.List<EmployeeRdoBalanceView>();

            return PagedListMapper.NHibernateListToPagedObject(list, page, pageSize, totalCount);
        }

        /// <summary>
        /// Result transformer for RdoView
        /// </summary>
        private sealed class RdoViewTransformer : IResultTransformer
        {
            /// <summary>
            /// Transforms a tuple to an RdoView
            /// </summary>
            /// <param name="tuple">The tuple array</param>
            /// <param name="aliases">The aliases array</param>
            /// <returns>An RdoView instance</returns>
            public object TransformTuple(object[] tuple, string[] aliases)
            {
                // Null ids become 0 rather than throwing.
                return new RdoView
                {
                    IdRDO = tuple[0] != null ? Convert.ToInt32(tuple[0]) : 0,
                    RDOCode = tuple[1]?.ToString(),
                    RDODescription = tuple[2]?.ToString()
                };
            }

            /// <summary>
            /// Transforms a list
            /// </summary>
            /// <param name="collection">The collection to transform</param>
            /// <returns>The transformed collection</returns>
            public IList TransformList(IList collection)
            {
                // No list-level reshaping is done; each row was already built in TransformTuple.
                return collection;
            }
        }

        /// <summary>
        /// Result transformer for EmployeeRdoBalanceView
        /// </summary>
        private sealed class EmployeeRdoBalanceViewTransformer : IResultTransformer
        {
            /// <summary>
            /// Transforms a tuple to an EmployeeRdoBalanceView
            /// </summary>
            /// <param name="tuple">The tuple array</param>
            /// <param name="aliases">The aliases array</param>
            /// <returns>An EmployeeRdoBalanceView instance</returns>
            public object TransformTuple(object[] tuple, string[] aliases)
            {
                return new EmployeeRdoBalanceView
                {
                    IdEmployeeRDO = tuple[0] != null ? Convert.ToInt32(tuple[0]) : 0,
                    IdEmployee = tuple[1] != null ? Convert.ToInt32(tuple[1]) : 0,
                    EmpCode = tuple[2]?.ToString(),
                    IdRDO = tuple[3] != null ? Convert.ToInt32(tuple[3]) : 0,
                    AccumulatedHours = tuple[4] != null ? Convert.ToDecimal(tuple[4]) : 0m,
                    DateAccumulated = tuple[5] as DateTime?
                };
            }

            /// <summary>
            /// Transforms a list
            /// </summary>
            /// <param name="collection">The collection to transform</param>
            /// <returns>The transformed collection</returns>
            public IList TransformList(IList collection)
            {
                return collection;
            }
        }
    }
}
