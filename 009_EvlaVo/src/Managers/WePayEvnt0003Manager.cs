using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads a PAYEVNT0003 pay event header from EmpPayEvnt and stores its lodgement message.
    /// </summary>
    public class WePayEvnt0003Manager
    {
        private readonly ISession _session;

        public WePayEvnt0003Manager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Loads one pay event header by Id. It returns null when no row matches.
        /// </summary>
        public PayEvnt0003View GetWePayEvntDetails(int idPayEvnt)
        {
            var queryString = "SELECT Id as idPayEvnt, * from EmpPayEvnt WHERE Id = :pIdPayEvnt";
            var payEvntList = _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003View)).SetParameter("pIdPayEvnt", idPayEvnt).List<PayEvnt0003View>();

            if (!payEvntList.Any())
            {
                return null;
            }

            return payEvntList.First();
        }

        /// <summary>
        /// Stores the message in ErrorMessage in its own transaction; a failure is rolled back and
        /// rethrown.
        /// </summary>
        public void SavePayEvnt0003Message(int payEvntId, string message)
        {
            using (var transaction = _session.BeginTransaction())
            {
                try
                {
                    _session.CreateSQLQuery("UPDATE EmpPayEvnt SET ErrorMessage = :message WHERE Id = :id")
                            .SetParameter("message", message)
                            .SetParameter("id", payEvntId)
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
