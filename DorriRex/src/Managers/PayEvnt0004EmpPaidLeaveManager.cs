/*
 * Lists the paid leave rows of one income stream by running a SQL query held in ResourceHelper on
 * the caller's NHibernate session, and maps each row to PayEvnt0004EmpPaidLeaveView.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpPaidLeaveManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpPaidLeaveManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpPaidLeave data based on the Income Stream ID
        /// </summary>
        /// <param name="idStp2PayEvntEmpIncomeStream"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpPaidLeaveView> GetPayEvnt0004EmpPaidLeaveList(int idStp2PayEvntEmpIncomeStream)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpPaidLeave;

            // The parameter name must match the placeholder in the resource query. An income
            // stream with no leave rows yields an empty list, not null.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpPaidLeaveView))
                .SetParameter("piStp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream)
                .List<PayEvnt0004EmpPaidLeaveView>()
                .ToList();
        }
    }
}
