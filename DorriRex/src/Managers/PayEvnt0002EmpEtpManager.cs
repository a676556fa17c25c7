/*
 * Loads PayEvnt0002EmpEtpView rows using SQL text held in ResourceHelper, with the given id bound
 * to the piPayEvntEmpID parameter. Both methods run the same query: one returns only the first
 * row, or null, and the other returns every row.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Transform;
using WebApiViewModels.SbrViewModels;
using DorriRex.Utils;

namespace DorriRex.Managers
{
    public class PayEvnt0002EmpEtpManager
    {
        private readonly ISession _session;

        public PayEvnt0002EmpEtpManager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0002EmpEtpView GetPayEvnt0002EmpEtpDetails(int idPayEvntEmp)
        {           
             var queryText = ResourceHelper.PvAPIPayEvnt0002EmpEtp;
            var list = _session.CreateSQLQuery(queryText).AddEntity(typeof(PayEvnt0002EmpEtpView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpEtpView>();
            // Returns null rather than throwing when the query yields no rows.
            return list.Any() ? list.First() : null;
        }

        public List<PayEvnt0002EmpEtpView> GetPayEvnt0002EmpEtpList(int idPayEvntEmp)
        {
           
            var queryText = ResourceHelper.PvAPIPayEvnt0002EmpEtp;
            var list = _session.CreateSQLQuery(queryText).AddEntity(typeof(PayEvnt0002EmpEtpView))
                .SetParameter("piPayEvntEmpID", idPayEvntEmp)
                .List<PayEvnt0002EmpEtpView>();
            // Returns an empty list when no rows match.
            return list.ToList();
        }
    }
}
