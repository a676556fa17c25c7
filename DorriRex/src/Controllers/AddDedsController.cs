/*
 * Serves paged addition and deduction records through a manager that shares one NHibernate session
 * with this controller. The context constructor opens that session, and Dispose rolls back any
 * live transaction before closing it, so calls belong between the two.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DorriRex;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using SbrConnectUtilsLib;
using SbrConnectUtilsLib.Utils;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.SbrViewModels;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Controller for Additions and Deductions operations
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AddDedsController : IDisposable
    {
        /// <summary>
        /// Throw exceptions that would come from Manager rather than Controller
        /// </summary>
        private readonly ValbedorDbContext ValbedorDbContext;
        /// <summary>
        /// Built for each controller from the supplied context; Dispose releases only the session
        /// opened from it, not this factory.
        /// </summary>
        private readonly ISessionFactory ValbedorContext;
        public AddDedsManager AddDedsManager { get; private set; }

        private readonly ISession Session;

        public AddDedsController()
        {
        }

        /// <summary>
        /// Order matters: the factory must exist before a session can be opened, and the manager
        /// needs that open session.
        /// </summary>
        public AddDedsController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            AddDedsManager = new AddDedsManager(Session);
        }

        /// <summary>
        /// Dispose manager.
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                // No transaction may have been begun, so the result is checked for null before
                // IsActive is read.
                var transaction = Session.GetCurrentTransaction();
                if (transaction != null && transaction.IsActive)
                {
                    transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            // After Dispose, GetAddDeds dereferences a null manager and throws
            // NullReferenceException, as it also does after the parameterless constructor.
            AddDedsManager = null;
        }

        
        /// <summary>
        /// Get all Additions, Deductions with dates, records are also paginated.
        /// </summary>
        /// <returns>AddDeductView</returns>
        public PagedObject<AddDeductView> GetAddDeds(int page, int pageSize)
        {
            // Page and page size go to the manager unchanged; nothing here checks their range.
            return AddDedsManager.GetAddDeds(page, pageSize);
        }
    }
}
