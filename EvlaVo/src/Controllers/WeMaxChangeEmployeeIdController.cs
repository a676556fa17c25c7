/*
 * Reports the highest change-employee id known to the manager, and also exposes the hook that
 * builds the shared AutoMapper configuration. The constructor wires factory, session and manager
 * in that order; Dispose unwinds them, rolling back any active transaction first.
 */
using NHibernate;
using EvlaVo.Managers;
using EvlaVo.Utils;

namespace EvlaVo.Controllers
{
    public class WeMaxChangeEmployeeIdController
    {
        // DB CONTEXT
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WeMaxChangeEmployeeIdManager WemaxChangeEmpManager;

        public readonly ISession Session;

        public WeMaxChangeEmployeeIdController()
        {

        }
        public WeMaxChangeEmployeeIdController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WemaxChangeEmpManager = new WeMaxChangeEmployeeIdManager(Session);
        }

        public int GetMaxChangeEmployeeId()
        {
            return WemaxChangeEmpManager.GetMaxApiChangeEmployeeId();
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
            WemaxChangeEmpManager = null;
        }

        /// <summary>
        /// Rebuilds the static mapper in AutoMapperFenteVikConnect. Code that uses that mapper
        /// needs this method, or Configure directly, to have run first, and a later call replaces
        /// the mapper for all users.
        /// </summary>
        public  void ConfigureMapping()
        {
            AutoMapperFenteVikConnect.Configure();
        }

    }
}
