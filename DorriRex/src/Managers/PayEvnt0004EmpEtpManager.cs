/*
 * Lists the ETP rows of one income stream by running a SQL query held in ResourceHelper on the
 * caller's NHibernate session, and maps each row to PayEvnt0004EmpEtpView.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpEtpManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpEtpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpEtp data based on the Income Stream ID
        /// </summary>
        /// <param name="idStp2PayEvntEmpIncomeStream"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpEtpView> GetPayEvnt0004EmpEtpList(int idStp2PayEvntEmpIncomeStream)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpEtp;

            // ToList copies the NHibernate result into a List. With no rows the list is empty, and
            // piStp2PayEvntEmpIncomeStreamID must match the query's placeholder name.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpEtpView))
                .SetParameter("piStp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream)
                .List<PayEvnt0004EmpEtpView>()
                .ToList();
        }
    }
}
