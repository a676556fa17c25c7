using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Reads the fringe benefit rows of one employee in a PayEvnt0004 event.
    /// </summary>
    public class PayEvnt0004EmpRfbManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpRfbManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpRfb data based on the Employee ID from PayEvnt0004Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public PayEvnt0004EmpRfbView GetPayEvnt0004EmpRfbDetails(int idPayEvntEmp)
        {
            // Keyed by the PayEvnt0004 employee ID, not by income stream.
            var query = ResourceHelper.PvAPIPayEvnt0004EmpRfb;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpRfbView))
                .SetParameter("piStp2PayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0004EmpRfbView>();

            // Returns null when the employee has no fringe benefit rows.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first row is returned; use the list method to see all.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004EmpRfb data list based on the Employee ID from PayEvnt0004Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpRfbView> GetPayEvnt0004EmpRfbList(int idPayEvntEmp)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004EmpRfb;

            // No rows give an empty list.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpRfbView))
                .SetParameter("piStp2PayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0004EmpRfbView>()
                .ToList();
        }
    }
}
