/*
 * Reads employee Etp records of a pay event through a manager that shares this controller's
 * NHibernate session. The session comes from a factory built from the given database context.
 */
using NHibernate;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0002EmpEtpController
    {
        // DB CONTEXT
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext = null;

        public WePayEvnt0002EmpEtpManager WePayEvnt0002EmpEtpManager;


        public readonly ISession Session;

        public WePayEvnt0002EmpEtpController()
        {

        }

        public WePayEvnt0002EmpEtpController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0002EmpEtpManager = new WePayEvnt0002EmpEtpManager(Session);
        }

        /// <summary>
        /// Unwinds the constructor: rolls back any active transaction, closes and disposes the
        /// session, then the factory. With the parameterless constructor nothing was opened, and
        /// the null checks skip both.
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }

            WePayEvnt0002EmpEtpManager = null;
        }

        public PayEvnt0002EmpEtpView GetWePayEvntEmpEtpDetails(int idPayEvntEmpEtp)
        {
            return WePayEvnt0002EmpEtpManager.GetWePayEvntEmpEtpDetails(idPayEvntEmpEtp);
        }

        /// <summary>
        /// Takes the pay-event employee id and returns its Etp records in a list; the single-record
        /// method above takes the Etp record's own id instead.
        /// </summary>
        public List<PayEvnt0002EmpEtpView> GetWePayEvnt0002EmpEtpList(int idPayEvntEmp)
        {
            return WePayEvnt0002EmpEtpManager.GetWePayEvnt0002EmpEtpList(idPayEvntEmp);
        }
    }
}
