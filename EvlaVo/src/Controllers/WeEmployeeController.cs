/*
 * Reads employee data through a manager bound to an NHibernate session that this controller
 * creates and owns. The constructor builds a session factory from the supplied database context,
 * opens one session and gives it to the manager. Every query method then delegates straight to
 * that manager, so all reads in one instance share that session. Dispose releases the session and
 * the factory.
 */
using NHibernate;
using NHibernate.Mapping.ByCode.Impl;
using System;
using System.Runtime.Remoting.Contexts;
using EvlaVo.Entities;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.FenteVikViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WeEmployeeController : IDisposable
    {
        // DB CONTEXT
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WeEmployeeManager WeEmpManager;

        public readonly ISession Session;

        public WeEmployeeController()
        {

        }
        public WeEmployeeController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeEmpManager = new WeEmployeeManager(Session);
        }

        /// <summary>
        /// Rolls back an unfinished transaction before closing, so nothing left pending by the
        /// manager is committed; the session is closed before the factory that produced it. The
        /// null checks cover instances made with the parameterless constructor, which opens
        /// nothing.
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

            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            WeEmpManager = null;
        }

        public WeEmployeeDetailView WeGetEmployeeDetail(string empNo)
        {
            return WeEmpManager.GetEmployeeDetail(empNo);
        }

        public WeEmployeeBasicView WeGetEmployeeBasic(string empNo)
        {
            return WeEmpManager.GetEmployeeBasic(empNo);
        }

        /// <summary>
        /// The defaults ask for page 1 of up to 1000 rows with terminated employees excluded;
        /// includeTerminated may also be passed as null, which reaches the manager unchanged.
        /// </summary>
        public PagedObject<WeEmployeeDetailView> WeGetEmployeeDetails(bool? includeTerminated = false, DateTime? fromDate = null, int page = 1, int pageSize = 1000)
        {
            return WeEmpManager.WeGetEmpDetails(includeTerminated, fromDate, page, pageSize);
        }

        public PagedObject<WeEmployeeBasicView> WeGetEmployeeBasics(bool? includeTerminated = false, DateTime? fromDate = null, int page = 1, int pageSize = 1000)
        {
            return WeEmpManager.WeGetEmpBasics(includeTerminated, fromDate, page, pageSize);
        }

        /// <summary>
        /// Same paging as the methods above, but the date argument is changedSince rather than
        /// fromDate; the manager decides how it filters.
        /// </summary>
        public PagedObject<WeEmployeeBasicView> WeGetEmployeeBasicsChangedSince(bool? includeTerminated = false, DateTime? changedSince = null, int page = 1, int pageSize = 1000)
        {
            return WeEmpManager.WeGetEmpBasicsChangedSince(includeTerminated, changedSince, page, pageSize);
        }

        public PagedObject<WeEmployeeDetailView> WeGetEmployeeDetailsChangedSince(bool? includeTerminated = false, DateTime? changedSince = null, int page = 1, int pageSize = 1000)
        {
            return WeEmpManager.WeGetEmpDetailsChangedSince(includeTerminated, changedSince, page, pageSize);
        }

        public PagedObject<WeEmployeeView> GetEmployee(int page=1, int pageSize=10)
        {
            return null;
        }
    }
}
