/*
 * Records an error entry: PostMcsErrorMessage wraps the command-line parameters, error text and
 * call type in an McsLogsErrorView stamped with the current time. It hands that view to
 * WeMcsLogsErrorManager over a session this controller opens.
 */
using System;
using NHibernate;
using EvlaVo.Managers;
using WeHelper = EvlaVo.Utils.WeHelper;
using WebApiViewModels.FenteVikParyollViewModels;

namespace EvlaVo.Controllers
{
    public class WeMcsLogsErrorController : IDisposable
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WeMcsLogsErrorManager McsLogsErrorManager;
        public readonly ISession Session;

        /// <summary>
        /// Factory, session and manager are built once per instance, each from the one before.
        /// </summary>
        public WeMcsLogsErrorController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            McsLogsErrorManager = new WeMcsLogsErrorManager(Session);
        }

        /// <summary>
        /// Rolls back an active transaction before closing and disposing the session and factory,
        /// then clears the manager field.
        /// </summary>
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }
            McsLogsErrorManager = null;
        }

        public void PostMcsErrorMessage(string cmdLineParams, string errorMessage, string callType)
        {
            // McsLogsDateTime uses DateTime.Now, the host's local time rather than UTC; the three
            // strings are stored exactly as passed.
            McsLogsErrorView mcsLogsErrorView = new McsLogsErrorView
            {
                McsParams = cmdLineParams,
                McsLogsDateTime = DateTime.Now,
                ErrorMessage = errorMessage,
                CallType = callType
            };

            McsLogsErrorManager.PostMcsLogsErrorMessage(mcsLogsErrorView);
        }
    }
}
