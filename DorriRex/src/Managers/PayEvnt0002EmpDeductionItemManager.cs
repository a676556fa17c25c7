using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Reads the deduction items of one employee in a PayEvnt0002 event.
    /// </summary>
    public class PayEvnt0002EmpDeductionItemManager
    {
        private readonly ISession _session;

        public PayEvnt0002EmpDeductionItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0002EmpDeductionItem data based on the Employee ID from PayEvnt0002Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public PayEvnt0002EmpDeductionItemView GetPayEvnt0002EmpDeductionItemDetails(int idPayEvntEmp)
        {
            // The resource query must declare piPayEvntEmpID.
            var query = ResourceHelper.PvAPIPayEvnt0002EmpDeductionItem;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0002EmpDeductionItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpDeductionItemView>();

            // Returns null when the employee has no deductions.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first deduction is returned; use the list method for all.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0002EmpDeductionItem data list based on the Employee ID from PayEvnt0002Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0002EmpDeductionItemView> GetPayEvnt0002EmpDeductionItemList(int idPayEvntEmp)
        {
            // Same query as the single-item method; no rows give an empty list.
            var query = ResourceHelper.PvAPIPayEvnt0002EmpDeductionItem;

            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0002EmpDeductionItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpDeductionItemView>()
                .ToList();
        }
    }
}
