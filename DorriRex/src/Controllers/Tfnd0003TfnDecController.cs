/*
 * Builds one payroll-database session when the controller is constructed and gives it to a manager
 * that answers the single TFN declaration query. The session lives as long as the controller, and
 * Dispose rolls back any transaction still active before closing it.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Reads the TFN declaration data lodged as TFND0003. The session is opened in the
    /// constructor, so Dispose must be called.
    /// </summary>
    public class Tfnd0003TfnDecController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public Tfnd0003TfnDecManager Tfnd0003TfnDecManager;
        public readonly ISession Session;

        public Tfnd0003TfnDecController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            // The factory is kept in a field but is only used here to open the one session.
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            Tfnd0003TfnDecManager = new Tfnd0003TfnDecManager(Session);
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
            // Session is readonly and stays set, so once the manager is cleared a later
            // GetTfnd003TfnDecDetails call throws instead of reaching the closed session.
            Tfnd0003TfnDecManager = null;
        }

        public Tfnd0003TfnDecView GetTfnd003TfnDecDetails(int idTfnDec)
        {
            return Tfnd0003TfnDecManager.GetTfnd003TfnDecDetails(idTfnDec);
        }
    }
}
