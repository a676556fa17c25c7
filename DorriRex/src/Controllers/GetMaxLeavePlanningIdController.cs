/*
 * Returns the highest API leave planning id using sessions that live only for the call, and
 * defines the AutoMapper profile that maps LeavePlanningView onto LeavePlanning.
 * LeavePlanningManager queries the payroll session.
 */
using WebApiViewModels.ViewModels;
using DorriRex;
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Utils;
using WebApiViewModels.PayrollViewModels;
using NHibernate;
using WebUtils.Utils;
using DorriRex.Controllers;
using AutoMapper;

namespace DorriRex.Controllers
{
    public class GetMaxLeavePlanningIdController
    {
        #region PrivateVariables
        public readonly ValbedorDbContext ValbedorDbContext;
        #endregion

        #region Constructor
        public GetMaxLeavePlanningIdController()
        {
            
        }
        /// <summary>
        /// Only stores the context; no Dispose is needed because no session outlives
        /// GetMaxLeavePlanningId.
        /// </summary>
        public GetMaxLeavePlanningIdController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
        }
        #endregion
        
       public int GetMaxLeavePlanningId()
        {
            // The sessions opened here are closed before returning.
            var valbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            using (var session = valbedorContext.OpenSession())
            {
                ISessionFactory commonContext = Helper.CreateCommonSession(ValbedorDbContext);
                using (ISession commonSession = commonContext.OpenSession())
                {
                    var stagedEmployeeManager = new StagedEmployeeManager(session, commonSession);
                    var leavePlanningManager = new LeavePlanningManager(session);
                    return leavePlanningManager.GetMaxApiLeavePlanningId();
                }
            }
        }

       
      
        /// <summary>
        /// Builds the same shared mapper as GetMaxChangeEmployeeIdController.ConfigureMapping,
        /// which already registers this file's profile.
        /// </summary>
        public void ConfigureMapping()
        {
            AutoMapperValmeVan.Configure();
        }
    }
    public class AutoMapperProfileLeave : Profile
    {
        public AutoMapperProfileLeave()
        {
            // Members map by matching names.
            CreateMap<LeavePlanningView, LeavePlanning>();
        }
    }
}
