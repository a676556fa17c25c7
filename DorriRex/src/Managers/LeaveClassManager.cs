/*
 * Pages leave classes for one company, optionally limited to a single leave type, by editing a
 * stored query text. The same edited text feeds two queries. One is a count query, stripped of its
 * ordering and paging and wrapped as a subquery. The other is the paged main query, whose columns
 * are mapped by alias onto LeaveClassView.
 */
namespace DorriRex.Managers
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using DorriRex.Utils;
	using NHibernate;
	using NHibernate.Transform;
	using WebApiViewModels.PayrollViewModels;
	using WebUtils.Utils;

	[ExcludeFromCodeCoverage]
	public class LeaveClassManager
    {
        private readonly ISession _session;

        public LeaveClassManager(ISession session)
        {
            this._session = session;
        }

        public PagedObject<LeaveClassView> GetLeaveClasses(int page, int pageSize, int coId, string leaveType = null)
        {
            return this.GetLeaveClassesInternal(page, pageSize, coId, leaveType);
        }

        /// <summary>
        /// Both the filter and the count depend on exact substrings of the resource text. The WHERE
        /// clause is spliced in only where "ORDER BY LeaveType" appears, and paging is removed only
        /// where it follows that text on the next line.
        /// </summary>
        private PagedObject<LeaveClassView> GetLeaveClassesInternal(int page, int pageSize, int coId, string leaveType = null)
        {
            var spQuery = ResourceHelper.SpAPILeaveClassView;
            
            // If leaveType is specified, modify the query to filter the results
            if (!string.IsNullOrEmpty(leaveType))
            {
                // Insert the WHERE clause before the ORDER BY clause
                spQuery = spQuery.Replace("ORDER BY LeaveType", "WHERE LeaveType = :leaveType ORDER BY LeaveType");
            }
            
            var countQuery = spQuery;
            // Remove the pagination parameters first
            countQuery = countQuery.Replace("ORDER BY LeaveType\r\nOFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY", "");
            // Both line-ending forms are tried so the paging tail is removed whether the resource
            // uses CRLF or LF. The filter was inserted before "ORDER BY LeaveType", so removing
            // the tail leaves the WHERE clause in place and the count matches the filtered rows.
            countQuery = countQuery.Replace("ORDER BY LeaveType\nOFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY", "");
            // Use the entire query as a subquery to avoid column ambiguity issues
            string totalCountQuery = $"SELECT COUNT(*) FROM ({countQuery}) AS LeaveClassCount";
            // The count is bound with the same coId, and leaveType when given, as the main query,
            // so both run over the same rows.
            var totalCountResult = this._session
                .CreateSQLQuery(totalCountQuery)
                .SetParameter("coId", coId);
                
            if (!string.IsNullOrEmpty(leaveType))
            {
                totalCountResult.SetParameter("leaveType", leaveType);
            }
            
            var totalCount = System.Convert.ToInt32(totalCountResult.UniqueResult());
            // Pages are 1-based: page 2 with pageSize 25 gives offset 25, returning rows 26 to 50.
            var offset = (page - 1) * pageSize;
            
            // Main query execution
            var query = this._session
                .CreateSQLQuery(spQuery)
                .AddScalar("CoId", NHibernateUtil.Int32)
                .AddScalar("LeaveTypesId", NHibernateUtil.Int32)
                .AddScalar("LeaveType", NHibernateUtil.String)
                .AddScalar("ClassCode", NHibernateUtil.Int32)
                .AddScalar("Description", NHibernateUtil.String)
                .AddScalar("LeaveCode", NHibernateUtil.String)
                .AddScalar("ProrataEntitle", NHibernateUtil.Decimal)
                .AddScalar("ProrataEach", NHibernateUtil.String)
                .AddScalar("ProrataPeriod", NHibernateUtil.Decimal)
                .AddScalar("ProrataPeriodEach", NHibernateUtil.String)
                .AddScalar("EntitleMax", NHibernateUtil.Decimal)
                .AddScalar("EntitleEach", NHibernateUtil.String)
                .AddScalar("EntitlePeriod", NHibernateUtil.Decimal)
                .AddScalar("EntitlePeriodEach", NHibernateUtil.String)
                .AddScalar("IsHourly", NHibernateUtil.String)
                .AddScalar("AccrualRate", NHibernateUtil.Decimal)
                .AddScalar("AlPublicHoliday", NHibernateUtil.String)
                .AddScalar("SlClassification", NHibernateUtil.String)
                .SetResultTransformer(Transformers.AliasToBean<LeaveClassView>())
                .SetParameter("coId", coId)
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize);
                
            // Add the leaveType parameter if specified
            if (!string.IsNullOrEmpty(leaveType))
            {
                query.SetParameter("leaveType", leaveType);
            }
                
            // Each row's aliased columns are set onto the LeaveClassView properties of the same
            // names, typed as declared by the AddScalar calls.
            var leaveClasses = query.List<LeaveClassView>().ToList();
            
            return PagedListMapper.NHibernateListToPagedObject(leaveClasses, page, pageSize, totalCount);
        }
    }
}
