using NHibernate;
using System.Collections.Generic;
using System.Linq;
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
            var queryString = "SELECT Id as idPayEvnt0004Emp, * from Stp2PayEvntEmp WHERE Stp2PayEvntID = :pIdPayEvnt order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpView)).SetParameter("pIdPayEvnt", idPayEvnt).List<PayEvnt0004EmpView>().ToList();
        }

        /// <summary>
        /// Position n of the ebms message is the employee row of rank n-1 by Id, so position 2 is
        /// the first row. Past the last row, the highest-Id row comes back; null only when the
        /// event has no rows.
        /// </summary>
        public PayEvnt0004EmpView GetWePayEvnt0004EmpByLocation(int idPayEvnt, int position)
        {
            if (position <= 1)
            {
                throw new System.Exception("position must be the location from ebms message, which starts at 2");
            }
            // Only an int is interpolated, as Jet takes no parameter for TOP.
            var queryString = $@"select top 1 id as idPayEvnt0004Emp, * from
            (
                select top {position - 1} * from Stp2PayEvntEmp
                where Stp2PayEvntID = :pIdPayEvnt
                order by id
            )
            order by 1 desc";

            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpView)).SetParameter("pIdPayEvnt", idPayEvnt).List<PayEvnt0004EmpView>().FirstOrDefault();
        }

        /// <summary>
        /// Stores the message in ErrorMessage in its own transaction; a failure is rolled back and
        /// rethrown.
        /// </summary>
        public void SavePayEvntEmp0004Message(int payEvntEmpId, string message)
        {
            using (var transaction = _session.BeginTransaction())
            {
                try
                {
                    _session.CreateSQLQuery("UPDATE Stp2PayEvntEmp SET ErrorMessage = :message WHERE Id = :id")
                            .SetParameter("message", message)
                            .SetParameter("id", payEvntEmpId)
                            .ExecuteUpdate();

                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                    }
                }
                catch
                {
                    if (transaction.IsActive)
                    {
                        transaction.Rollback();
                    }

                    throw;
                }
            }
        }
    }
}
