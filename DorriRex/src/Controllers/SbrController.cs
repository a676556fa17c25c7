/*
 * Gives access to SBR headers and their connections in the payroll database through an SbrManager
 * bound to one NHibernate session, which the ValbedorDbContext constructor opens.
 * GetOutstandingSbrHeader takes a serviceType and retrySeconds. A header can then be loaded by id,
 * its connections listed by idSbrHeader, and a connection posted against it. Dispose rolls back
 * any active transaction before closing, so work the manager leaves uncommitted is discarded.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using System;
using System.Collections.Generic;

namespace DorriRex.Controllers
{
    using NHibernate;
    using WebApiViewModels.PayrollViewModels;

    /// <summary>
    /// Implements IDisposable, so it can be used in a using block.
    /// </summary>
    public class SbrController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public SbrManager sbrManager;
        public readonly ISession Session;

        public SbrController()
        {

        }

        public SbrController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            // The manager keeps this session for the controller's lifetime, so every call below
            // runs on the same session.
            sbrManager = new SbrManager(Session);
        }


        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            // After this, every query and post method on the instance throws
            // NullReferenceException.
            this.sbrManager = null;
        }

        /// <summary>
        /// Both arguments reach the manager unchanged; retrySeconds is not validated here, so zero
        /// or negative values pass through.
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

        /// <summary>
        /// Passes both the header and the connection to the manager and returns whatever
        /// SbrConnection the manager returns.
        /// </summary>
        public SbrConnection PostSbrConnection(SbrHeader sbrHeader, SbrConnection sbrConnection)
        {
            return sbrManager.PostSbrConnection(sbrHeader, sbrConnection);
        }


    }
}
