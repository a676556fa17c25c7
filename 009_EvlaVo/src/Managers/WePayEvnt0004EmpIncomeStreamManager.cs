using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the income streams of one pay event employee from Stp2PayEvntEmpIncomeStream, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpIncomeStreamManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpIncomeStreamManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpIncomeStreamView> GetWePayEvnt0004EmpIncomeStreamList(int idStp2PayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpIncomeStream, * from Stp2PayEvntEmpIncomeStream WHERE Stp2PayEvntEmpID = :pIdStp2PayEvntEmp order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpIncomeStreamView)).SetParameter("pIdStp2PayEvntEmp", idStp2PayEvntEmp).List<PayEvnt0004EmpIncomeStreamView>().ToList();
        }
    }
}
