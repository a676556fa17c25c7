/*
 * Returns the company's default superannuation fund list through a manager that runs on a session
 * this controller opens from the payroll database context. The class does not implement
 * IDisposable, so a using statement will not compile against it, and Dispose must be called
 * directly to roll back and close the session.
 */
using DorriRex;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using SbrConnectUtilsLib.Utils;
using WebApiViewModels.AuthenticationViewModels;
using WebApiViewModels.SbrViewModels;
using SbrConnectUtilsLib;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Controllers
{
    public class CompanySuperController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public CompanySuperManager companySuperManager;
        public readonly ISession Session;



        public CompanySuperController()
        {

        }

        public CompanySuperController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            companySuperManager = new CompanySuperManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                // Any transaction still active is rolled back before the session closes,
                // discarding uncommitted work.
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            // Once the manager is cleared, later calls to GetCompanyDefaultSuperFund throw
            // NullReferenceException.
            companySuperManager = null;
        }

        public List<CompanyDefaultSuperView> GetCompanyDefaultSuperFund()
        {
            return companySuperManager.GetCompanyDefSuperFund();
        }


    }
}
