/*
 * Pages pay classes from a stored query, and finds one by code by running the same query with a
 * code filter and a page size of one. The count and the page are filtered the same way, so the
 * total matches what is listed.
 */
namespace DorriRex.Managers
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using DorriRex.Utils;
	using NHibernate;
	using WebApiViewModels.PayrollViewModels;
	using WebUtils.Utils;

	[ExcludeFromCodeCoverage]
	public class PayClassesManager
    {
        private readonly ISession _session;

        public PayClassesManager(ISession session)
        {
            this._session = session;
        }

        public PagedObject<PayClassView> GetPayClasses(int page, int pageSize)
        {
            return this.GetPayClassesInternal(page, pageSize);
        }

        public PayClassView GetPayClassByCode(string code)
        {
            // Returns null when no class has this code. With several matches, only the first in
            // idPayClass order is returned.
            return this.GetPayClassesInternal(1, 1, code).Items.FirstOrDefault();
        }

        private PagedObject<PayClassView> GetPayClassesInternal(int page, int pageSize, string payClassCode = null)
        {
            var totalCountQuery = "select count(*) from _iptblPayClasses";
            var spQuery = ResourceHelper.SpAPIPayClassesView;

            // The filter is spliced into the resource text only where "order by idPayClass"
            // appears exactly. It is then bound separately on each query because the count and the
            // page are distinct SQL statements.
            if (!string.IsNullOrEmpty(payClassCode))
            {
                totalCountQuery += " where cCode = :payClassCode";
                spQuery = spQuery.Replace("order by idPayClass", "where cCode = :payClassCode order by idPayClass");
            }

            var totalCountSqlQuery = this._session.CreateSQLQuery(totalCountQuery);

            if (!string.IsNullOrEmpty(payClassCode))
            {
                totalCountSqlQuery.SetParameter("payClassCode", payClassCode);
            }

            int totalCount = System.Convert.ToInt32(totalCountSqlQuery.UniqueResult());

            // Page 1 with pageSize 1, as used by GetPayClassByCode, gives offset 0 and fetches one
            // row.
            int offset = (page - 1) * pageSize;
            
            var query = this._session
                .CreateSQLQuery(spQuery)
                .AddEntity(typeof(PayClassView))
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize);

            if (!string.IsNullOrEmpty(payClassCode))
            {
                query.SetParameter("payClassCode", payClassCode);
            }

            var payClasses = query.List<PayClassView>().ToList();

            return PagedListMapper.NHibernateListToPagedObject(payClasses, page, pageSize, totalCount);
        }
    }
}
