using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the super entitlement year-to-date rows of one pay event employee from
    /// Stp2PayEvntEmpSuperEntitlementYTD, aliasing Id to the view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpSuperEntitlementYtdView>(_session, "idPayEvnt0004EmpSuperEntitlementYtd", "Stp2PayEvntEmpSuperEntitlementYTD", "Stp2PayEvntEmpID", idStp2PayEvntEmp);
        }
    }
}
