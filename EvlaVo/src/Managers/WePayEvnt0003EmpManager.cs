using NHibernate;
using System.Collections.Generic;
using System.Linq;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the employee rows of a PAYEVNT0003 pay event from EmpPayEvntEmp and stores their lodgement
    /// messages.
    /// </summary>
    public class WePayEvnt0003EmpManager
    {
        private readonly ISession _session;

        // EmpPayEvntEmp has no PeriodID column, so a constant 0 fills it for the entity mapping,
        // as in WePayEvnt0002EmpManager.
        private const string IdAndPeriodColumns = "idPayEvntEmp, 0 as PeriodID";

        public WePayEvnt0003EmpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the lowest-Id employee row of the pay event, or null when it has none.
        /// </summary>
        public PayEvnt0003EmpView GetWePayEvntEmpDetails(int idPayEvnt)
        {
            return GetWePayEvnt0003EmpList(idPayEvnt).FirstOrDefault();
        }

        /// <summary>
        /// Lists all employee rows of one pay event, in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0003EmpView> GetWePayEvnt0003EmpList(int idPayEvnt)
        {
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0003EmpView>(_session, IdAndPeriodColumns, "EmpPayEvntEmp", "EmpPayEvntID", idPayEvnt);
        }

        public PayEvnt0003EmpView GetWePayEvnt0003EmpByLocation(int idPayEvnt, int position)
        {
            return WePayEvntHelper.GetRowByLocation<PayEvnt0003EmpView>(_session, IdAndPeriodColumns, "EmpPayEvntEmp", "EmpPayEvntID", idPayEvnt, position);
        }

        public void SavePayEvntEmp0003Message(int payEvntEmpId, string message)
        {
            WePayEvntHelper.SaveMessage(_session, "EmpPayEvntEmp", payEvntEmpId, message);
        }
    }
}
