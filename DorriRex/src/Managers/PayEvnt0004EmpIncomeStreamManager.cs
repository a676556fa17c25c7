/*
 * Lists the income streams of one employee record by running a SQL query held in ResourceHelper on
 * the caller's NHibernate session. The sibling managers for allowances, ETPs, lump sums, paid
 * leave and salary sacrifice are keyed by an income stream id instead.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpIncomeStreamManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpIncomeStreamManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpIncomeStream data based on the Employee ID
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpIncomeStreamView> GetPayEvnt0004EmpIncomeStreamList(int idPayEvntEmp)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpIncomeStream;

            // Filters on piStp2PayEvntEmpID, and an employee with no streams gives an empty list.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpIncomeStreamView))
                .SetParameter("piStp2PayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0004EmpIncomeStreamView>()
                .ToList();
        }
    }
}
