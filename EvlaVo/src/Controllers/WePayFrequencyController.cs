/*
 * Returns the pay frequency list from a manager bound to a session that this controller opens from
 * its own factory. Dispose rolls back any active transaction, then closes the session and the
 * factory.
 */
using NHibernate;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.ViewModels;

namespace EvlaVo.Controllers
{
    public class WePayFrequencyController : System.IDisposable
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WePayFrequencyManager WePayFrequencyMgr;
        public readonly ISession Session;

        public WePayFrequencyController()
        { }

        /// <summary>
        /// Factory, session and manager are created in that order because each step needs the one
        /// before.
        /// </summary>
        public WePayFrequencyController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WePayFrequencyMgr = new WePayFrequencyManager(Session);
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
            WePayFrequencyMgr = null;
        }

        /// <summary>
        /// Exposes the manager's list as IEnumerable, so callers can only enumerate it; whether it
        /// is already materialised depends on the manager.
        /// </summary>
        public IEnumerable<PayFrequencyView> GetPayFrequency()
        {
            return WePayFrequencyMgr.GetPayFreqList();
        }

    }
}
