namespace DorriRex.Managers
{
    using DorriRex.Utils;
    using NHibernate;
    using System.Collections.Generic;
    using System.Linq;
    using WebApiViewModels.SbrViewModels;

    /// <summary>
    /// Manager for PayEvnt0003 Employee Allowance Item operations
    /// </summary>
    public class PayEvnt0003EmpAllowanceItemManager
    {
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="PayEvnt0003EmpAllowanceItemManager"/> class
        /// </summary>
        /// <param name="session">The NHibernate session</param>
        public PayEvnt0003EmpAllowanceItemManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Gets PayEvnt0003 employee allowance item details by PayEvntEmp ID
        /// </summary>
        /// <param name="idPayEvntEmp">The PayEvntEmp ID</param>
        /// <returns>The PayEvnt0003EmpAllowanceItem view, or null if not found</returns>
        public PayEvnt0003EmpAllowanceItemView GetPayEvnt0003EmpAllowanceItemDetails(int idPayEvntEmp)
        {
            string sql = ResourceHelper.PvAPIPayEvnt0003EmpAllowanceItem;
            
            // The resource SQL must declare the piPayEvntEmpID parameter and return columns that
            // match the entity mapping.
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddEntity(typeof(PayEvnt0003EmpAllowanceItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp);

            IList<PayEvnt0003EmpAllowanceItemView> results = query.List<PayEvnt0003EmpAllowanceItemView>();
            // If several items match, only the first is returned, in whatever order the resource
            // SQL gives; none returns null.
            return results.Any() ? results.First() : null;
        }

        /// <summary>
        /// Gets list of PayEvnt0003 employee allowance items by PayEvntEmp ID
        /// </summary>
        /// <param name="idPayEvntEmp">The PayEvntEmp ID</param>
        /// <returns>List of PayEvnt0003EmpAllowanceItem views</returns>
        public List<PayEvnt0003EmpAllowanceItemView> GetPayEvnt0003EmpAllowanceItemList(int idPayEvntEmp)
        {
            string sql = ResourceHelper.PvAPIPayEvnt0003EmpAllowanceItem;
            
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddEntity(typeof(PayEvnt0003EmpAllowanceItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp);

            // This runs the same query as the details method but returns every item, or an empty
            // list when none match.
            return query.List<PayEvnt0003EmpAllowanceItemView>().ToList();
        }
    }
}
