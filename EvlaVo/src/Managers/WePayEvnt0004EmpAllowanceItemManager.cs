using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the allowance items of one income stream from Stp2PayEvntAllowanceItem, aliasing Id to the
    /// view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpAllowanceItemView>(_session, "idPayEvnt0004EmpAllowanceItem", "Stp2PayEvntAllowanceItem", "Stp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream);
        }
    }
}
