using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the paid leave rows of one income stream from Stp2PayEvntEmpPaidLeave, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpPaidLeaveManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpPaidLeaveManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpPaidLeaveView> GetWePayEvnt0004EmpPaidLeaveList(int idStp2PayEvntEmpIncomeStream)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpPaidLeave, * from Stp2PayEvntEmpPaidLeave WHERE Stp2PayEvntEmpIncomeStreamID = :pIdStp2PayEvntEmpIncomeStream order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpPaidLeaveView)).SetParameter("pIdStp2PayEvntEmpIncomeStream", idStp2PayEvntEmpIncomeStream).List<PayEvnt0004EmpPaidLeaveView>().ToList();
        }
    }
}
