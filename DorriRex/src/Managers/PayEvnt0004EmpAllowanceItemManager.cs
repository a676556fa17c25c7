/*
 * Fetches the allowance items of one income stream by running a SQL query held in ResourceHelper
 * on the caller's NHibernate session, and maps each row to PayEvnt0004EmpAllowanceItemView.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpAllowanceItemManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpAllowanceItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpAllowanceItem data based on the Income Stream ID
        /// </summary>
        /// <param name="idStp2PayEvntEmpIncomeStream"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpAllowanceItemView> GetPayEvnt0004EmpAllowanceItemList(
            int idStp2PayEvntEmpIncomeStream)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpAllowanceItem;

            // The parameter name must match the placeholder in the resource query. An income
            // stream with no items yields an empty list, not null.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpAllowanceItemView))
                .SetParameter("piStp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream)
                .List<PayEvnt0004EmpAllowanceItemView>()
                .ToList();
        }
    }
}
