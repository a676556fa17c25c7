/*
 * Owns one NHibernate session for an ATO manager. The constructor builds a session factory from
 * the given database context, opens a session from it and hands that session to the manager, and
 * Dispose tears them down in reverse.
 */
using NHibernate;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WEAtoController
    {
        // DB CONTEXT
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WeAtoManager weAtoManager;

        public readonly ISession Session;

        public WEAtoController()
        {
        }

        public WEAtoController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            weAtoManager = new WeAtoManager(Session);
        }

        /// <summary>
        /// Rolls back any transaction still active so uncommitted manager work is discarded, then
        /// closes the session before its factory; the null checks let an instance built by the
        /// parameterless constructor be disposed too.
        /// </summary>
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
           
            weAtoManager = null;
        }

    }
}
