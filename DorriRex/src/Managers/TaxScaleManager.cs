namespace DorriRex.Managers
{
    using DorriRex.Utils;

    using NHibernate;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using WebApiViewModels.PayrollViewModels;
    using WebApiViewModels.SbrViewModels;

    using WebUtils.Utils;

    /// <summary>
    /// Manager for tax scale operations
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TaxScaleManager
    {
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaxScaleManager"/> class
        /// </summary>
        /// <param name="session">The NHibernate session</param>
        public TaxScaleManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Gets a paginated list of tax scales filtered by financial year
        /// </summary>
        /// <param name="page">The page number (1-based)</param>
        /// <param name="pageSize">The number of items per page</param>
        /// <param name="financialYear">The financial year to filter by (optional)</param>
        /// <returns>A paginated result containing tax scales</returns>
        public PagedObject<TaxScaleView> GetTaxScales(int page, int pageSize, int? financialYear = null)
        {
            // Build the SQL query with optional financial year filter
            string countSql = "SELECT COUNT(*) FROM _iptblTaxScales";
            // Column names must match the TaxScaleView entity mapping used by AddEntity.
            string sql = @"SELECT 
                            idTaxScales,
                            cCode,
                            cDescription,
                            iTaxYear,
                            iCountry
                        FROM _iptblTaxScales";

            // Add WHERE clause for financial year filtering
            if (financialYear.HasValue)
            {
                // The count and the page query take the same filter, so the total matches the rows
                // returned.
                countSql += " WHERE iTaxYear = :financialYear";
                sql += " WHERE iTaxYear = :financialYear";
            }

            // Add pagination
            sql += " ORDER BY iTaxYear DESC, cCode OFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY";

            // Execute count query
            ISQLQuery countQuery = this._session.CreateSQLQuery(countSql);
            if (financialYear.HasValue)
            {
                countQuery.SetParameter("financialYear", financialYear.Value);
            }
            int totalCount = Convert.ToInt32(countQuery.UniqueResult());

            // Calculate offset
            int offset = (page - 1) * pageSize;

            // Execute main query
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddEntity(typeof(TaxScaleView))
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize);

            if (financialYear.HasValue)
            {
                query.SetParameter("financialYear", financialYear.Value);
            }

            IList<TaxScaleView> list = query.List<TaxScaleView>();

            return PagedListMapper.NHibernateListToPagedObject(list, page, pageSize, totalCount);
        }
    }
}
