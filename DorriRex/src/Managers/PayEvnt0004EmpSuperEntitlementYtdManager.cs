/*
 * Lists the year-to-date super entitlement rows of one employee record by running a SQL query held
 * in ResourceHelper on the caller's NHibernate session. It is keyed by the employee id, not by an
 * income stream id.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    public class PayEvnt0004EmpSuperEntitlementYtdManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpSuperEntitlementYtdManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpSuperEntitlementYtd data based on the Employee ID
        /// </summary>
        /// <param name="idStp2PayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpSuperEntitlementYtdView> GetPayEvnt0004EmpSuperEntitlementYtdList(
            int idStp2PayEvntEmp)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpSuperEntitlementYtd;

            // Filters on piStp2PayEvntEmpID, the same name the income stream query uses. With no
            // rows the list is empty rather than null.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpSuperEntitlementYtdView))
                .SetParameter("piStp2PayEvntEmpID", idStp2PayEvntEmp)
                .List<PayEvnt0004EmpSuperEntitlementYtdView>()
                .ToList();
        }
    }
}
