using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Read-only access to the termination payment rows of one employee in a PayEvnt0003 event,
    /// through a stored SQL query.
    /// </summary>
    public class PayEvnt0003EmpEtpManager
    {
        private readonly ISession _session;

        public PayEvnt0003EmpEtpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003EmpEtp data based on the Employee ID from PayEvnt0003Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public PayEvnt0003EmpEtpView GetPayEvnt0003EmpEtpDetails(int idPayEvntEmp)
        {
            // The query text comes from a resource and must declare the piPayEvntEmpID parameter,
            // or SetParameter fails at run time.
            var query = ResourceHelper.PvAPIPayEvnt0003EmpEtp;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0003EmpEtpView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0003EmpEtpView>();

            // No rows means null, not an exception, so callers must check for null.
            if (!resultList.Any())
            {
                return null;
            }

            // With several rows only the first is returned, in whatever order the query yields
            // them; use the list method to see all.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003EmpEtp data list based on the Employee ID from PayEvnt0003Emp table
        /// </summary>
        /// <param name="idPayEvntEmp"></param>
        /// <returns></returns>
        public List<PayEvnt0003EmpEtpView> GetPayEvnt0003EmpEtpList(int idPayEvntEmp)
        {
            // Same query as the single-row method; an unknown ID gives an empty list rather than
            // null.
            var query = ResourceHelper.PvAPIPayEvnt0003EmpEtp;

            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0003EmpEtpView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0003EmpEtpView>()
                .ToList();
        }
    }
}
