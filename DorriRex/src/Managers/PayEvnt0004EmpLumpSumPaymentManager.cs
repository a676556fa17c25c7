/*
 * Lists the lump sum payments of one income stream by running a SQL query held in ResourceHelper
 * on the caller's NHibernate session, and maps each row to PayEvnt0004EmpLumpSumPaymentView.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpLumpSumPaymentManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpLumpSumPaymentManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpLumpSumPayment data based on the Income Stream ID
        /// </summary>
        /// <param name="idStp2PayEvntEmpIncomeStream"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpLumpSumPaymentView> GetPayEvnt0004EmpLumpSumPaymentList(
            int idStp2PayEvntEmpIncomeStream)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpLumpSumPayment;

            // AddEntity needs the query's columns to fit the view's mapping. The parameter name
            // must match the query's placeholder, and with no rows the list is empty rather than
            // null.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpLumpSumPaymentView))
                .SetParameter("piStp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream)
                .List<PayEvnt0004EmpLumpSumPaymentView>()
                .ToList();
        }
    }
}
