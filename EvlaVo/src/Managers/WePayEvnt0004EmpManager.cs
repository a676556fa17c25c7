using NHibernate;
using System.Collections.Generic;
using System.Linq;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the employee rows of a PAYEVNT0004 pay event from Stp2PayEvntEmp and stores their lodgement
    /// messages.
    /// </summary>
    public class WePayEvnt0004EmpManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the lowest-Id employee row of the pay event, or null when it has none.
        /// </summary>
        public PayEvnt0004EmpView GetWePayEvnt0004EmpDetails(int idPayEvnt)
        {
            return GetWePayEvnt0004EmpList(idPayEvnt).FirstOrDefault();
        }

        /// <summary>
        /// Lists all employee rows of one pay event, in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpView> GetWePayEvnt0004EmpList(int idPayEvnt)
        {
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpView>(_session, "idPayEvnt0004Emp", "Stp2PayEvntEmp", "Stp2PayEvntID", idPayEvnt);
        }

        public PayEvnt0004EmpView GetWePayEvnt0004EmpByLocation(int idPayEvnt, int position)
        {
            return WePayEvntHelper.GetRowByLocation<PayEvnt0004EmpView>(_session, "idPayEvnt0004Emp", "Stp2PayEvntEmp", "Stp2PayEvntID", idPayEvnt, position);
        }

        public void SavePayEvntEmp0004Message(int payEvntEmpId, string message)
        {
            WePayEvntHelper.SaveMessage(_session, "Stp2PayEvntEmp", payEvntEmpId, message);
        }
    }
}
