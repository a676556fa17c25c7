/*
 * Reads PayEvnt0002 employee ETP records for an idPayEvntEmp through a PayEvnt0002EmpEtpManager
 * bound to one payroll session, which the ValbedorDbContext constructor opens. With the
 * parameterless constructor the session and the manager stay null. Dispose rolls back any active
 * transaction, closes and disposes the session, and clears the manager.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using System.Collections.Generic;

namespace DorriRex.Controllers
{
    using NHibernate;
    using WebApiViewModels.SbrViewModels;
    
    public class PayEvnt0002EmpEtpController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0002EmpEtpManager PayEvnt0002EmpEtpManager;
        public readonly ISession Session;

        public PayEvnt0002EmpEtpController()
        {

        }

        public PayEvnt0002EmpEtpController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0002EmpEtpManager = new PayEvnt0002EmpEtpManager(Session);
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

            this.PayEvnt0002EmpEtpManager = null;
        }

        /// <summary>
        /// Both queries take the same idPayEvntEmp; this one returns a single view and the next
        /// returns a list.
        /// </summary>
        public PayEvnt0002EmpEtpView GetPayEvnt0002EmpEtpDetails(int idPayEvntEmp)
        {
            return PayEvnt0002EmpEtpManager.GetPayEvnt0002EmpEtpDetails(idPayEvntEmp);
        }

        public List<PayEvnt0002EmpEtpView> GetPayEvnt0002EmpEtpList(int idPayEvntEmp)
        {
            return PayEvnt0002EmpEtpManager.GetPayEvnt0002EmpEtpList(idPayEvntEmp);
        }
    }
}
