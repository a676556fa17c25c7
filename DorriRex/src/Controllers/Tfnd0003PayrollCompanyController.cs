/*
 * Reads the payroll company details used in a TFND0003 declaration through
 * Tfnd0003PayrollCompanyManager. The constructor opens one session for the manager, and Dispose
 * rolls back any open transaction and closes that session.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Reads the payroll company details lodged with a TFND0003 declaration. The session is opened in the
    /// constructor, so Dispose must be called.
    /// </summary>
    public class Tfnd0003PayrollCompanyController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public Tfnd0003PayrollCompanyManager Tfnd0003PayrollCompanyManager;
        public readonly ISession Session;

        public Tfnd0003PayrollCompanyController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            // The session stays open until Dispose, so each controller must be disposed.
            Session = ValbedorContext.OpenSession();
            Tfnd0003PayrollCompanyManager = new Tfnd0003PayrollCompanyManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    // Undoes any transaction a caller left open, so closing commits nothing
                    // partial.
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            Tfnd0003PayrollCompanyManager = null;
        }

        public Tfnd0003PayrollCompanyView GetTfnd003PayrollCompanyDetails(int idPayrollCompany)
        {
            // Passes the id straight to the manager, which does the lookup over the shared
            // session.
            return Tfnd0003PayrollCompanyManager.GetTfnd003PayrollCompanyDetails(idPayrollCompany);
        }
    }
}
