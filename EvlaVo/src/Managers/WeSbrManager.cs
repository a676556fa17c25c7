/*
 * Reads and writes SBR header, connection and document link records through an NHibernate session
 * supplied by the caller. Outstanding headers are selected by status and service type, with failed
 * ones retried only after a delay. A connection attempt is stored by saving its header and
 * inserting a connection row with native SQL in one transaction. A header and its connection can
 * be deleted together in the same way.
 */
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;

namespace EvlaVo.Managers
{
    public class WeSbrManager
    {
        private readonly ISession _session;
        private readonly ISession _commonSession;

        public WeSbrManager(ISession session)
        {
            _session = session;
            _commonSession = null;
        }

        public List<SbrHeader> GetOutstandingSbrHeader(string serviceType, int RetrySeconds)
        {
            // With RetrySeconds of 300 the cutoff is five minutes before now, and only a
            // StatusDate earlier than that counts as due.
            var retryIfBeforeTime = DateTime.Now.AddSeconds(-1 * RetrySeconds);

            // Because && binds tighter than ||, statuses 0 and 5 match at any age, while status 7
            // matches only when its StatusDate is before the cutoff. Every match must also have
            // the given service type.
            return _session.Query<SbrHeader>().Where(x => x.Status == 0 || x.Status == 5 || x.Status == 7 && x.StatusDate < retryIfBeforeTime).Where(x => x.ServiceType == serviceType).ToList();
        }

        public SbrHeader GetSbrHeaderById(int id)
        {
            // Returns null when no header has this id.
            return _session.Get<SbrHeader>(id);
        }

        public List<SbrConnection> GetSbrConnections(int idSbrHeader)
        {
            // Yields an empty list when the header has no connections.
            return _session.Query<SbrConnection>().Where(x => x.SbrHeaderId == idSbrHeader).ToList();
        }

        public List<SbrDocumentLink> GetSbrDocumentLinks(int idSbrHeader)
        {
            return _session.Query<SbrDocumentLink>().Where(x => x.SbrHeaderId == idSbrHeader).ToList();
        }

        public SbrConnection PostSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            var transaction = _session.BeginTransaction();
            try
            {
                // The header is saved first, so it and the connection row share one transaction.
                _session.Save(sbrHeader);

                if (sbrConnection != null)
                {
                    // The row uses the SbrHeaderId already set on the connection, so the caller
                    // must fill it in beforehand. With a null connection this insert is skipped
                    // and only the header is saved.
                    _session.CreateSQLQuery("INSERT INTO SbrConnection (SbrHeaderId, ConnectionTime, ConnectionStatus, RetryAttempt, Response, DetailedResponse, XbrlRequest, XbrlResponse, ReceiptId, ReceiptPayload) VALUES (:sbrHeaderId, :connectionTime, :connectionStatus, :attempt, :response, :detailedResponse, :xbrRequest, :xbrResponse, :receiptId, :reciptPayload)")
                        .SetParameter("sbrHeaderId", sbrConnection.SbrHeaderId)
                        .SetParameter("connectionTime", sbrConnection.ConnectionTime)
                        .SetParameter("connectionStatus", sbrConnection.ConnectionStatus)
                        .SetParameter("attempt", sbrConnection.Attempt)
                        .SetParameter("response", sbrConnection.Response)
                        .SetParameter("detailedResponse", sbrConnection.DetailedResponse)
                        .SetParameter("xbrRequest", sbrConnection.XbrlRequest)
                        .SetParameter("xbrResponse", sbrConnection.XbrlResponse)
                        .SetParameter("receiptId", sbrConnection.ReceiptId)
                        .SetParameter("reciptPayload", sbrConnection.ReceiptPayload)
                        .ExecuteUpdate();

                    // After this commit the transaction is no longer active, so the later check
                    // skips a second commit.
                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                    }
                }

                // The transaction is still active here only when no connection was given.
                if (transaction.IsActive)
                {
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                if (transaction.IsActive)
                {
                    transaction.Rollback();
                }

                // Any failure is rethrown as a plain Exception whose message carries the original
                // exception's full text, including its stack trace.
                throw new Exception("Error saving SbrHeader or SbrConnection " + e.ToString());
            }

            // Returns the same object that was passed in, or null if none was given; nothing is
            // reloaded from the database.
            return sbrConnection;
        }

        /// <summary>
        /// The header and the connection are deleted in one transaction. A failure rolls back both
        /// and the exception is passed on to the caller.
        /// </summary>
        public void DeleteSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            var transaction = _session.BeginTransaction();
            try
            {                
                // Both deletes are queued in the session and run against the database when the
                // transaction commits.
                _session.Delete(sbrHeader);
                _session.Delete(sbrConnection);

                if (transaction.IsActive)
                {
                    transaction.Commit();
                }
            }
            catch (Exception)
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
