/*
 * Lists the salary sacrifice rows of one income stream by running a SQL query held in
 * ResourceHelper on the caller's NHibernate session, and maps each row to
 * PayEvnt0004EmpSalarySacrificeView.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpSalarySacrificeManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpSalarySacrificeManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpSalarySacrifice data based on the Income Stream ID
        /// </summary>
        /// <param name="idStp2PayEvntEmpIncomeStream"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpSalarySacrificeView> GetPayEvnt0004EmpSalarySacrificeList(
            int idStp2PayEvntEmpIncomeStream)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpSalarySacrifice;

            // AddEntity needs the query's columns to fit the view's mapping. The parameter name
            // must match the query's placeholder, and with no rows the list is empty rather than
            // null.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpSalarySacrificeView))
                .SetParameter("piStp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream)
                .List<PayEvnt0004EmpSalarySacrificeView>()
                .ToList();
        }
    }
}
