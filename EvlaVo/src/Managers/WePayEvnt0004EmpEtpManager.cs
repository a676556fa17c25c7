using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the termination payments of one income stream from Stp2PayEvntEmpEtp, aliasing Id to the
    /// view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpEtpView>(_session, "idPayEvnt0004EmpEtp", "Stp2PayEvntEmpEtp", "Stp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream);
        }
    }
}
