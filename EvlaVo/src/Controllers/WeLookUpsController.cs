/*
 * Serves lookup data through a manager bound to a session that this controller opens from its own
 * session factory. Unlike its sibling controllers it has no parameterless constructor, so every
 * instance is built from a database context. Dispose rolls back any active transaction, then
 * closes the session and the factory.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.ViewModels;

namespace EvlaVo.Controllers
{
    public class WeLookUpsController : IDisposable
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WeLookUpsManager WeLookUpsMgr;
        public readonly ISession Session;

        public WeLookUpsController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeLookUpsMgr = new WeLookUpsManager(Session);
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            WeLookUpsMgr = null;
        }

        public List<LookupView> GetLoopups()
        {
            return WeLookUpsMgr.GetLookupsList();
        }

        /// <summary>
        /// Passes the location code to the manager and returns the numeric id it resolves.
        /// </summary>
        public long ConvertIdByCode(string location)
        {
            return WeLookUpsMgr.GetIdByCode(location);
        }

        /// <summary>
        /// Lets callers check whether lookups are present before requesting the list.
        /// </summary>
        public bool LookupsListExists()
        {
            return WeLookUpsMgr.LookupListExists();
        }


    }
}
