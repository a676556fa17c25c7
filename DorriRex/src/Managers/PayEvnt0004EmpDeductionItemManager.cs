using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Reads the deduction items of one employee in a PayEvnt0004 event.
    /// </summary>
    public class PayEvnt0004EmpDeductionItemManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpDeductionItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpDeductionItem data based on the Employee ID from PayEvnt0004Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public PayEvnt0004EmpDeductionItemView GetPayEvnt0004EmpDeductionItemDetails(int idPayEvntEmp)
        {
            // The parameter is piStp2PayEvntEmpID, the PayEvnt0004 employee key, unlike the
            // piPayEvntEmpID used by the PayEvnt0002 and PayEvnt0003 managers.
            var query = ResourceHelper.PvAPIPayEvnt0004EmpDeductionItem;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpDeductionItemView))
                .SetParameter("piStp2PayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0004EmpDeductionItemView>();

            // Returns null when the employee has no deductions.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first deduction is returned even if there are several; use the list method
            // for all.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpDeductionItem data list based on the Employee ID from PayEvnt0004Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpDeductionItemView> GetPayEvnt0004EmpDeductionItemList(int idPayEvntEmp)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpDeductionItem;

            // An employee with no deductions gives an empty list.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpDeductionItemView))
                .SetParameter("piStp2PayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0004EmpDeductionItemView>()
                .ToList();
        }
    }
}
