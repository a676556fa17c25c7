/*
 * Exposes the company count from WeCompanyManager over an NHibernate session that this controller
 * opens itself and that must be closed through Dispose.
 */
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using WebApiViewModels.FenteVikPayrollViewModels;
using EvlaVo.Managers;


namespace EvlaVo.Controllers
{
    public class WeCompanyController 
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext;
        public WeCompanyManager weCompanyManager;
        public readonly ISession Session;

        /// <summary>
        /// Builds a session factory from the context through WeHelper, opens one session on it and
        /// gives that session to the manager.
        /// </summary>
        public WeCompanyController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            this.weCompanyManager = new WeCompanyManager(this.Session);
        }

        /// <summary>
        /// The class does not declare IDisposable, so it cannot sit in a using block and callers
        /// must call this directly. It rolls back an active transaction, then closes the session
        /// and the factory.
        /// </summary>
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            weCompanyManager = null;
        }            

        /// <summary>
        /// Get Company Count.
        /// </summary>
        /// <returns>int count</returns>
        public int WeCompanyCount()
        {
            return weCompanyManager.WeCompanyCount();
        }

    }
}
