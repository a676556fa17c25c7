using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the super entitlement year-to-date rows of one pay event employee from Stp2PayEvntEmpSuperEntitlementYTD, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpSuperEntitlementYtdManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpSuperEntitlementYtdManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpSuperEntitlementYtdView> GetWePayEvnt0004EmpSuperEntitlementYtdList(int idStp2PayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpSuperEntitlementYtd, * from Stp2PayEvntEmpSuperEntitlementYTD WHERE Stp2PayEvntEmpID = :pIdStp2PayEvntEmp order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpSuperEntitlementYtdView)).SetParameter("pIdStp2PayEvntEmp", idStp2PayEvntEmp).List<PayEvnt0004EmpSuperEntitlementYtdView>().ToList();
        }
    }
}
