using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the deduction items of one pay event employee from Stp2PayEvntEmpDeductionItem, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpDeductionItemManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpDeductionItemManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpDeductionItemView> GetWePayEvnt0004EmpDeductionItemList(int idStp2PayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpDeductionItem, * from Stp2PayEvntEmpDeductionItem WHERE Stp2PayEvntEmpID = :pIdStp2PayEvntEmp order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpDeductionItemView)).SetParameter("pIdStp2PayEvntEmp", idStp2PayEvntEmp).List<PayEvnt0004EmpDeductionItemView>().ToList();
        }
    }
}
