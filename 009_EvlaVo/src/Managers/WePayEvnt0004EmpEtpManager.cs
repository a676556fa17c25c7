using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the termination payments of one income stream from Stp2PayEvntEmpEtp, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpEtpManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpEtpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpEtpView> GetWePayEvnt0004EmpEtpList(int idStp2PayEvntEmpIncomeStream)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpEtp, * from Stp2PayEvntEmpEtp WHERE Stp2PayEvntEmpIncomeStreamID = :pIdStp2PayEvntEmpIncomeStream order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpEtpView)).SetParameter("pIdStp2PayEvntEmpIncomeStream", idStp2PayEvntEmpIncomeStream).List<PayEvnt0004EmpEtpView>().ToList();
        }
    }
}
