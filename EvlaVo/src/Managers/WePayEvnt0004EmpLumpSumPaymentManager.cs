using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the lump sum payments of one income stream from Stp2PayEvntEmpLumpSumPayment, aliasing Id
    /// to the view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpLumpSumPaymentView>(_session, "idPayEvnt0004EmpLumpSumPayment", "Stp2PayEvntEmpLumpSumPayment", "Stp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream);
        }
    }
}
