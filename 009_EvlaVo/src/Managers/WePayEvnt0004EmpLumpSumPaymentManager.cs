using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the lump sum payments of one income stream from Stp2PayEvntEmpLumpSumPayment, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpLumpSumPaymentManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpLumpSumPaymentManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpLumpSumPaymentView> GetWePayEvnt0004EmpLumpSumPaymentList(int idStp2PayEvntEmpIncomeStream)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpLumpSumPayment, * from Stp2PayEvntEmpLumpSumPayment WHERE Stp2PayEvntEmpIncomeStreamID = :pIdStp2PayEvntEmpIncomeStream order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpLumpSumPaymentView)).SetParameter("pIdStp2PayEvntEmpIncomeStream", idStp2PayEvntEmpIncomeStream).List<PayEvnt0004EmpLumpSumPaymentView>().ToList();
        }
    }
}
