namespace DorriRex.Managers
{
    using DorriRex.Utils;
    using NHibernate;
    using System.Collections.Generic;
    using System.Linq;
    using WebApiViewModels.SbrViewModels;

    /// <summary>
    /// Manager for PayEvnt0003 Employee Deduction Item operations
    /// </summary>
    public class PayEvnt0003EmpDeductionItemManager
    {
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="PayEvnt0003EmpDeductionItemManager"/> class
        /// </summary>
        /// <param name="session">The NHibernate session</param>
        public PayEvnt0003EmpDeductionItemManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Gets PayEvnt0003 employee deduction item details by PayEvntEmp ID
        /// </summary>
        /// <param name="idPayEvntEmp">The PayEvntEmp ID</param>
        /// <returns>The PayEvnt0003EmpDeductionItem view, or null if not found</returns>
        public PayEvnt0003EmpDeductionItemView GetPayEvnt0003EmpDeductionItemDetails(int idPayEvntEmp)
        {
            string sql = ResourceHelper.PvAPIPayEvnt0003EmpDeductionItem;
            
            // The resource SQL must declare the piPayEvntEmpID parameter and return columns that
            // match the entity mapping.
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddEntity(typeof(PayEvnt0003EmpDeductionItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp);

            IList<PayEvnt0003EmpDeductionItemView> results = query.List<PayEvnt0003EmpDeductionItemView>();
            // If several items match, only the first is returned, in whatever order the resource
            // SQL gives; none returns null.
            return results.Any() ? results.First() : null;
        }

        /// <summary>
        /// Gets list of PayEvnt0003 employee deduction items by PayEvntEmp ID
        /// </summary>
        /// <param name="idPayEvntEmp">The PayEvntEmp ID</param>
        /// <returns>List of PayEvnt0003EmpDeductionItem views</returns>
        public List<PayEvnt0003EmpDeductionItemView> GetPayEvnt0003EmpDeductionItemList(int idPayEvntEmp)
        {
            string sql = ResourceHelper.PvAPIPayEvnt0003EmpDeductionItem;
            
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddEntity(typeof(PayEvnt0003EmpDeductionItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp);

            // This runs the same query as the details method but returns every item, or an empty
            // list when none match.
            return query.List<PayEvnt0003EmpDeductionItemView>().ToList();
        }
    }
}
