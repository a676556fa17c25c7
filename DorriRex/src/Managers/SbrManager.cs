using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Managers
{
    public class SbrManager
    {
        private readonly ISession _session;
        private readonly ISession _commonSession;

        public SbrManager(ISession session)
        {
            _session = session;
            _commonSession = null;
        }

        public List<SbrHeader> GetOutstandingSbrHeader(string serviceType, int RetrySeconds)
        {
            // Uses local time, so StatusDate must be stored in local time for the retry window to
            // be correct.
            var retryIfBeforeTime = DateTime.Now.AddSeconds(-1 * RetrySeconds);
            // Status 0 and 5 headers are always picked up; status 7 headers only once their status
            // date is older than RetrySeconds, e.g. 300 gives anything last updated over five
            // minutes ago.
            return _session.Query<SbrHeader>().Where(x => x.Status == 0 || x.Status == 5 || (x.Status == 7 && x.StatusDate < retryIfBeforeTime)).Where(x => x.ServiceType == serviceType).ToList();
        }

        public SbrHeader GetSbrHeaderById(int id)
        {
            return _session.Get<SbrHeader>(id);
        }

        public List<SbrConnection> GetSbrConnections(int idSbrHeader)
        {
            return _session.Query<SbrConnection>().Where(x => x.SbrHeaderId == idSbrHeader).ToList();
        }

        /// <summary>
        /// This method will save the sbr header and possibly a connection to the database
        /// If we are sending an xml request (like reportchange) we will update the header
        /// and insert a connection, we will commit the transaction
        /// On a failure, we should roll back the transaction
        /// </summary>
        /// <param name="sbrHeader"></param>
        /// <param name="sbrConnection"></param>
        /// <returns></returns>
        public SbrConnection PostSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            var transaction = _session.BeginTransaction();

            try
            {
                _session.Save(sbrHeader);
                // The connection is optional; a header-only save still commits.
                if (sbrConnection != null)
                {
                    _session.Save(sbrConnection);
                }

                if (transaction.IsActive)
                {
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                if(transaction.IsActive)
                {
                    transaction.Rollback();
                }

                // The original exception is flattened into the message text and not kept as the
                // inner exception.
                throw new Exception("Error saving SbrHeader or SbrConnection " + e.ToString());
            }

            // Returns the same connection object passed in, which may be null.
            return sbrConnection;
        }

        public void DeleteSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            var transaction = _session.BeginTransaction();

            try
            {
                // The header is deleted before its connection within one transaction, so either
                // both go or neither does.
                _session.Delete(sbrHeader);
                _session.Delete(sbrConnection);

                if (transaction.IsActive)
                {
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
                // Failures are rolled back and the original exception is passed on to the caller.
                if (transaction.IsActive)
                {
                    transaction.Rollback();
                }

                throw;
            }
        }
    }
}
