/*
 * Writes one error entry into the McsLog table with a raw SQL insert, inside its own transaction
 * on the shared session.
 */
using NHibernate;
using System;
using WebApiViewModels.FenteVikParyollViewModels;

namespace EvlaVo.Managers
{
    public class WeMcsLogsErrorManager
    {
        private readonly ISession _session;

        public WeMcsLogsErrorManager(ISession session)
        {
            _session = session;
        }

        public void PostMcsLogsErrorMessage(McsLogsErrorView mcsLogError)
        {
            // The transaction is begun before the try block, so an exception raised while starting
            // it is not caught here.
            var t = _session.BeginTransaction();
            try
            {
                _session.CreateSQLQuery("INSERT INTO McsLog (McsLogDateTime, McsParams, ErrorMessage, CallType) VALUES (:mcsLogsDateTime, :mcsParams, :errorMessage, :callType)")
                    .SetParameter("mcsLogsDateTime", mcsLogError.McsLogsDateTime)
                    .SetParameter("mcsParams", mcsLogError.McsParams)
                    .SetParameter("errorMessage", mcsLogError.ErrorMessage)
                    .SetParameter("callType", mcsLogError.CallType)
                    .ExecuteUpdate();
                if (t.IsActive) { t.Commit(); }
            }
            catch (Exception)
            {
                // A failed insert or commit is rolled back and swallowed, so the error does not
                // reach the caller.
                if (t.IsActive) { t.Rollback(); }
            }
        }
    }
}
