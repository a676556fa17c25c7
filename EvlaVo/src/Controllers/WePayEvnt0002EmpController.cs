/*
 * Reads the employee records of a pay event through a manager bound to one session owned by this
 * controller. The constructor creates the factory, opens a session from it and passes that session
 * to the manager. Dispose rolls back an active transaction, then closes the session before the
 * factory.
 */
using NHibernate;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0002EmpController : System.IDisposable
    {
        // DB CONTEXT
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext = null;

        public WePayEvnt0002EmpManager WePayEvnt0002EmpManager;


        public readonly ISession Session;

        public WePayEvnt0002EmpController()
        {

        }
        public WePayEvnt0002EmpController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0002EmpManager = new WePayEvnt0002EmpManager(Session);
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }

            WePayEvnt0002EmpManager = null;
        }

        public PayEvnt0002EmpView GetWePayEvntEmpDetails(int idPayEvnt)
        {
            return WePayEvnt0002EmpManager.GetWePayEvntEmpDetails(idPayEvnt);
        }

        /// <summary>
        /// Selects one employee of the pay event by position, an int index handed to the manager as
        /// given; the manager sets how positions are numbered.
        /// </summary>
        public PayEvnt0002EmpView GetWePayEvnt0002EmpByLocation(int idPayEvnt, int position)
        {
            return WePayEvnt0002EmpManager.GetWePayEvnt0002EmpByLocation(idPayEvnt, position);
        }

        /// <summary>
        /// All employee records under the given pay-event id.
        /// </summary>
        public List<PayEvnt0002EmpView> GetWePayEvnt0002EmpList(int idPayEvnt)
        {
            return WePayEvnt0002EmpManager.GetWePayEvnt0002EmpList(idPayEvnt);
        }

    }
}
