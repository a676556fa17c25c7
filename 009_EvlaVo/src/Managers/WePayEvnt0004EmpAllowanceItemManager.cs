using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the allowance items of one income stream from Stp2PayEvntAllowanceItem, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpAllowanceItemManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpAllowanceItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpAllowanceItemView> GetWePayEvnt0004EmpAllowanceItemList(int idStp2PayEvntEmpIncomeStream)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpAllowanceItem, * from Stp2PayEvntAllowanceItem WHERE Stp2PayEvntEmpIncomeStreamID = :pIdStp2PayEvntEmpIncomeStream order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpAllowanceItemView)).SetParameter("pIdStp2PayEvntEmpIncomeStream", idStp2PayEvntEmpIncomeStream).List<PayEvnt0004EmpAllowanceItemView>().ToList();
        }
    }
}
