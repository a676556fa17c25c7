/*
 * Reads staged employees and applies incoming employee changes through a staging manager bound to
 * a session that this controller opens from its own factory. Posting a change hands it to the
 * manager, and a Skipped outcome is replaced by a fresh status record built from the incoming
 * view. Dispose rolls back any open transaction and releases the session and the factory.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.FenteVikViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WeStagedEmployeeController : IDisposable
    {
        // DB CONTEXT
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext = null;

        public WeStageEmployeeManager WeStagedEmpManager;

        public readonly ISession Session;

        public WeStagedEmployeeController()
        {

        }

        public WeStagedEmployeeController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeStagedEmpManager = new WeStageEmployeeManager(Session);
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
            WeStagedEmpManager = null;
        }

        public WeEmployeeView GetStagedmployeeByChangeEmployeeId(int apiChangeEmployeeId)
        {
            return WeStagedEmpManager.GetStagedEmployeeByChangeEmployeeId(apiChangeEmployeeId);
        }

        public PagedObject<WeEmployeeView> GetStagedEmployee(int page=1, int pageSize=10)
        {
            return WeStagedEmpManager.GetStagedEmployee(page, pageSize);
        }

        /// <summary>
        /// Returns the manager's status unchanged unless it reports Skipped. The match is on the
        /// enum name as a string, so the status text must equal that name exactly.
        /// </summary>
        public WeChangeEmployeeStatusUpdateView PostChangeEmployee(WeChangeEmployeeView weChangeEmpView)
        {
            var viewStatus = WeStagedEmpManager.ProcessWeChangeEmployee(weChangeEmpView);
            if (viewStatus.ChangeStatus == WebApiViewModels.Utils.EmployeeEnums.EChangeStatus.Skipped.ToString())
            {
                // A Skipped result is rebuilt from the request: a null ChangeEmployeeId becomes 0,
                // the timestamp is the current UTC time, and a fixed message says a prior change
                // failed pickup.
                viewStatus = new WeChangeEmployeeStatusUpdateView()
                {
                    ChangeEmployeeId = weChangeEmpView.ChangeEmployeeId ?? 0,
                    ChangeStatus = WebApiViewModels.Utils.EmployeeEnums.EChangeStatus.Skipped.ToString(),
                    ChangeStatusDateTime = DateTime.UtcNow,
                    ErrorMessage = "EmployeeChange skipped due to pickup failure in a prior EmployeeChange"
                };
                // Takes the date part of the stamp set just above, so 14:30:05 UTC keeps the same
                // day with time 00:00:00. GetValueOrDefault cannot fall back here because the
                // value was just assigned.
                viewStatus.ChangeStatusDate = viewStatus.ChangeStatusDateTime.GetValueOrDefault().Date;
                viewStatus.EmployeeNo = weChangeEmpView.EmployeeNo;
            }
            return viewStatus;
        }


    }
}
