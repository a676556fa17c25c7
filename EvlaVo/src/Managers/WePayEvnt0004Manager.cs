/*
 * Reads a payment event view by id and records an error message on a Stp2PayEvnt row, both through
 * a session supplied by the caller. The update runs in its own transaction, which is committed on
 * success or rolled back on failure before the exception is rethrown.
 */
using NHibernate;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0004Manager
    {
        private readonly ISession _session;

        public WePayEvnt0004Manager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0004View GetWePayEvntDetails(int idPayEvnt)
        {
            // NHibernate's Get returns null when no row has this id.
            return _session.Get<PayEvnt0004View>(idPayEvnt);
        }

        public void SavePayEvnt0004Message(int payEvntId, string message)
        {
            using (var transaction = _session.BeginTransaction())
            {
                try
                {
                    _session.CreateSQLQuery("UPDATE Stp2PayEvnt SET ErrorMessage = :message WHERE id = :id")
                            .SetParameter("message", message)
                            .SetParameter("id", payEvntId)
                            .ExecuteUpdate();

                    // The IsActive check avoids committing a transaction that has already ended.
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
