using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the reportable fringe benefit rows of one pay event employee from Stp2PayEvntEmpRFB, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpRfbManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpRfbManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpRfbView> GetWePayEvnt0004EmpRfbList(int idStp2PayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpRfb, * from Stp2PayEvntEmpRFB WHERE Stp2PayEvntEmpID = :pIdStp2PayEvntEmp order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpRfbView)).SetParameter("pIdStp2PayEvntEmp", idStp2PayEvntEmp).List<PayEvnt0004EmpRfbView>().ToList();
        }
    }
}
