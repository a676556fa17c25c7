using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the reportable fringe benefit rows of one pay event employee from Stp2PayEvntEmpRFB,
    /// aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpRfbManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpRfbManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpRfbView> GetWePayEvnt0004EmpRfbList(int idStp2PayEvntEmp)
        {
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpRfbView>(_session, "idPayEvnt0004EmpRfb", "Stp2PayEvntEmpRFB", "Stp2PayEvntEmpID", idStp2PayEvntEmp);
        }
    }
}
