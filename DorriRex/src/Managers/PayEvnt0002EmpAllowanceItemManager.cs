using DorriRex.Utils;
using NHibernate;
using System.Linq;
using WebApiViewModels.SbrViewModels;
using System.Collections.Generic;

namespace DorriRex.Managers
{
    /// <summary>
    /// Reads the allowance items of one employee in a PayEvnt0002 event.
    /// </summary>
    public class PayEvnt0002EmpAllowanceItemManager
    {
        private readonly ISession _session;

        public PayEvnt0002EmpAllowanceItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0002EmpAllowanceItem data based on the Employee ID from PayEvnt0002Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public PayEvnt0002EmpAllowanceItemView GetPayEvnt0002EmpAllowanceItemDetails(int idPayEvntEmp)
        {
            // The resource query must declare piPayEvntEmpID.
            var query = ResourceHelper.PvAPIPayEvnt0002EmpAllowanceItem;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0002EmpAllowanceItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpAllowanceItemView>();

            // Returns null when the employee has no allowances.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first item is returned even if there are several; use the list method for
            // all.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0002EmpAllowanceItem data list based on the Employee ID from PayEvnt0002Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0002EmpAllowanceItemView> GetPayEvnt0002EmpAllowanceItemList(int idPayEvntEmp)
        {
            // Same query as the single-item method; no rows give an empty list.
            var query = ResourceHelper.PvAPIPayEvnt0002EmpAllowanceItem;

            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0002EmpAllowanceItemView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpAllowanceItemView>()
                .ToList();
        }
    }
}
