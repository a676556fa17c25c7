using NHibernate;
using System.Collections.Generic;
using System.Linq;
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
            var queryString = "SELECT Id as idPayEvntEmp, * from EmpPayEvntEmp WHERE EmpPayEvntID = :pIdPayEvnt order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpView)).SetParameter("pIdPayEvnt", idPayEvnt).List<PayEvnt0003EmpView>().ToList();
        }

        /// <summary>
        /// Position n of the ebms message is the employee row of rank n-1 by Id, so position 2 is
        /// the first row. Past the last row, the highest-Id row comes back; null only when the
        /// event has no rows.
        /// </summary>
        public PayEvnt0003EmpView GetWePayEvnt0003EmpByLocation(int idPayEvnt, int position)
        {
            if (position <= 1)
            {
                throw new System.Exception("position must be the location from ebms message, which starts at 2");
            }
            // Only an int is interpolated, as Jet takes no parameter for TOP.
            var queryString = $@"select top 1 id as idPayEvntEmp, * from
            (
                select top {position - 1} * from EmpPayEvntEmp
                where EmpPayEvntID = :pIdPayEvnt
                order by id
            )
            order by 1 desc";

            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpView)).SetParameter("pIdPayEvnt", idPayEvnt).List<PayEvnt0003EmpView>().FirstOrDefault();
        }

        /// <summary>
        /// Stores the message in ErrorMessage in its own transaction; a failure is rolled back and
        /// rethrown.
        /// </summary>
        public void SavePayEvntEmp0003Message(int payEvntEmpId, string message)
        {
            using (var transaction = _session.BeginTransaction())
            {
                try
                {
                    _session.CreateSQLQuery("UPDATE EmpPayEvntEmp SET ErrorMessage = :message WHERE Id = :id")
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
