using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the deduction items of one pay event employee from Stp2PayEvntEmpDeductionItem, aliasing
    /// Id to the view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpDeductionItemView>(_session, "idPayEvnt0004EmpDeductionItem", "Stp2PayEvntEmpDeductionItem", "Stp2PayEvntEmpID", idStp2PayEvntEmp);
        }
    }
}
