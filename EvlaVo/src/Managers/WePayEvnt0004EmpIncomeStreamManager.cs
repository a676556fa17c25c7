using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the income streams of one pay event employee from Stp2PayEvntEmpIncomeStream, aliasing Id
    /// to the view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpIncomeStreamView>(_session, "idPayEvnt0004EmpIncomeStream", "Stp2PayEvntEmpIncomeStream", "Stp2PayEvntEmpID", idStp2PayEvntEmp);
        }
    }
}
