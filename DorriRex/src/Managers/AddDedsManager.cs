/*
 * Returns one page of additions and deductions. A count over the whole additions/deductions table
 * gives the total, and a stored query text fetches only the requested window. PagedListMapper then
 * wraps the rows with the page, size and total.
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
	public class AddDedsManager
    {
        private readonly ISession _session;

        public AddDedsManager(ISession session)
        {
            this._session = session;
        }

        public PagedObject<AddDeductView> GetAddDeds(int page, int pageSize)
        {
            int totalCount = 0;
            var totalCountQuery = "select count(*) from _iptblAdditionsDeductions";

            totalCount = System.Convert.ToInt32(this._session.CreateSQLQuery(totalCountQuery).UniqueResult());

            // Pages are 1-based: page 3 with pageSize 20 gives offset 40, so rows 41 to 60 are
            // fetched.
            int offset = (page - 1) * pageSize;
            var spQuery = ResourceHelper.SpAPIAddDedsView;
            var addDeds = this._session
                .CreateSQLQuery(spQuery)
                .AddEntity(typeof(AddDeductView))
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize)
                .List<AddDeductView>()
                .ToList();

            return PagedListMapper.NHibernateListToPagedObject(addDeds, page, pageSize, totalCount);
        }
    }
}
