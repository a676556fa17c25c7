using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the paid leave rows of one income stream from Stp2PayEvntEmpPaidLeave, aliasing Id to the
    /// view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpPaidLeaveView>(_session, "idPayEvnt0004EmpPaidLeave", "Stp2PayEvntEmpPaidLeave", "Stp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream);
        }
    }
}
