/*
 * Gives access to Sbr headers, connections and document links through a manager bound to a session
 * that this controller creates. The reads find outstanding headers for a service type, a header by
 * id, and the connections and document links of a header. The single write records a connection
 * against a header. All calls share one session, released by Dispose after any active transaction
 * is rolled back.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.PayrollViewModels;

namespace EvlaVo.Controllers
{
    public class WeSbrController: IDisposable
    {
        // DB CONTEXT
        public readonly FenteVikDbContext fenteVikDbContext;
        public ISessionFactory fenteVikContext = null;

        public WeSbrManager sbrManager;

        public readonly ISession Session;

        public WeSbrController()
        {
           
        }


        public WeSbrController(FenteVikDbContext FenteVikDbContext)
        {
            fenteVikDbContext = FenteVikDbContext;
             fenteVikContext = WeHelper.CreateSessionFactory(fenteVikDbContext);
            Session = fenteVikContext.OpenSession();
            sbrManager = new WeSbrManager(Session);
        }

        public void Dispose()
        {
             if (Session != null)
            {
                if (Session.Transaction.IsActive)
                    Session.Transaction.Rollback();

                Session.Close();
                Session.Dispose();
            }

            if (fenteVikContext != null)
            {
                fenteVikContext.Close();
                fenteVikContext.Dispose();
            }

            sbrManager = null;
        }

         #region Get
        /// <summary>
        /// retrySeconds is passed through with the service type; the manager decides how it limits
        /// which headers count as outstanding.
        /// </summary>
        public List<SbrHeader> GetOutstandingSbrHeader(string serviceType, int retrySeconds)
        {
            return sbrManager.GetOutstandingSbrHeader(serviceType, retrySeconds);
        }
        public SbrHeader GetSbrHeaderById(int id)
        {
            return sbrManager.GetSbrHeaderById(id);
        }
        public List<SbrConnection> GetSbrConnections(int idSbrHeader)
        {
            return sbrManager.GetSbrConnections(idSbrHeader);
        }

        public List<SbrDocumentLink> GetSbrDocumentLinks(int idSbrHeader)
        {
            return sbrManager.GetSbrDocumentLinks(idSbrHeader);
        }

        #endregion

        #region Post
        /// <summary>
        /// Both the header and the connection go to the manager; the returned connection is the
        /// manager's result, not necessarily the argument object.
        /// </summary>
        public SbrConnection PostSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            return sbrManager.PostSbrConnection(sbrHeader, sbrConnection);
        }
        #endregion
    }
}
