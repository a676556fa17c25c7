/*
 * Opens two sessions, one on the payroll database and one on the common database, and gives both
 * to the manager that turns an incoming MIF request into a status view. The two sessions are
 * independent, so work committed on one is not undone if the other rolls back. Dispose closes the
 * common session first and then the payroll one, rolling back any transaction left active on each.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using WebApiViewModels.ViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Saves MIF transactions sent by the Web API into _iptblTransImport of the common database.
    /// The manager reads the payroll database and writes the common one, so both sessions are
    /// opened here and closed by Dispose.
    /// </summary>
    public class TransImportController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory PayrollContext;
        public ISessionFactory CommonContext;
        public TransImportManager TransImportManager;
        public readonly ISession PayrollSession;
        public readonly ISession CommonSession;

        public TransImportController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            PayrollContext = Helper.CreatePayrollSession(ValbedorDbContext);
            CommonContext = Helper.CreateCommonSession(ValbedorDbContext);
            PayrollSession = PayrollContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            TransImportManager = new TransImportManager(PayrollSession, CommonSession);
        }

        public void Dispose()
        {
            if (CommonSession != null)
            {
                // An active transaction at this point means the request ended without committing,
                // so its writes to the common database are discarded.
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }
                CommonSession.Close();
                CommonSession.Dispose();
            }
            if (PayrollSession != null)
            {
                if (PayrollSession.Transaction.IsActive)
                {
                    PayrollSession.Transaction.Rollback();
                }
                PayrollSession.Close();
                PayrollSession.Dispose();
            }
            // With the manager cleared, a later PostTransImportRequest call throws instead of
            // using the closed sessions.
            TransImportManager = null;
        }

        public MifDataStatusUpdateView PostTransImportRequest(MifDataView transImportRequest)
        {
            return TransImportManager.ProcessTransImportRequest(transImportRequest);
        }
    }
}
