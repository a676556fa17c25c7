/*
 * Fetches the highest API change employee id and sets up AutoMapper for staged employee and leave
 * planning types. GetMaxChangeEmployeeId creates payroll and common session factories from the
 * stored context and opens a session on each. It keeps both sessions in fields together with a
 * StagedEmployeeManager built on them, and returns that manager's result; Dispose then closes the
 * stored sessions. AutoMapperProfileEmp maps between change views and StagedEmployee in both
 * directions. AutoMapperValmeVan.Configure combines it with the leave profile into the static
 * Mapper, which stays null until Configure has run.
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
using Newtonsoft.Json;

namespace DorriRex.Controllers
{
    public class GetMaxChangeEmployeeIdController
    {
        #region PrivateVariables
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory valbedorContext;
        public ISessionFactory commonContext;
        public StagedEmployeeManager stagedEmployeeManager;
        public ISession session;
        public ISession commonSession;
        #endregion

        #region Constructor
        public GetMaxChangeEmployeeIdController()
        {
            
        }
        /// <summary>
        /// Only stores the context; factories and sessions are created later, on each
        /// GetMaxChangeEmployeeId call.
        /// </summary>
        public GetMaxChangeEmployeeIdController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;

        }
        #endregion

        /// <summary>
        /// Each call opens fresh sessions and overwrites the session fields, so Dispose should
        /// follow each call to close the pair it leaves open.
        /// </summary>
        public int GetMaxChangeEmployeeId()
        {
            valbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            session = valbedorContext.OpenSession();
            commonContext = Helper.CreateCommonSession(ValbedorDbContext);
            commonSession = commonContext.OpenSession();

            stagedEmployeeManager = new StagedEmployeeManager(session, commonSession);
            return stagedEmployeeManager.GetMaxApiChangeEmployeeId();
        }
        #region Dispose
        /// <summary>
        /// Unlike EmployeeController, no transaction is rolled back here. The fields are set to
        /// null, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (session != null)
            {
                session.Close();
                session.Dispose();
                session = null;

            }
            if (commonSession != null)
            {
                commonSession.Close();
                commonSession.Dispose();
                commonSession = null;
            }
            stagedEmployeeManager = null;
        }
        #endregion

        /// <summary>
        /// Rebuilds the shared static mapper; calling it from either controller gives the same
        /// configuration, since both profiles are always registered.
        /// </summary>
        public void ConfigureMapping()
        {
            AutoMapperValmeVan.Configure();
        }
    }
    public class AutoMapperProfileEmp : Profile
    {
        public AutoMapperProfileEmp()
        {
            // The nested members have different names on each side, so each of the five is paired
            // explicitly; all other members map by matching names.
            CreateMap<ChangeEmployeeView, StagedEmployee>().ForMember(emp => emp.StagedEmployeeSuper, staged =>
            {
                staged.MapFrom(src => src.ChangeEmployeeSuperContView);
            }).ForMember(emp => emp.StagedEmployeeAddRates, staged =>
            {
                staged.MapFrom(src => src.ChangeEmployeeAddRateView);
            }).ForMember(emp => emp.StagedEmployeeAddsDeds, staged =>
            {
                staged.MapFrom(src => src.ChangeEmployeeAddDedView);
            }).ForMember(emp => emp.StagedEmployeeBank, staged =>
            {
                staged.MapFrom(src => src.ChangeEmployeeBankView);
            }).ForMember(emp => emp.StagedEmployeeLeave, staged =>
            {
                staged.MapFrom(src => src.ChangeEmployeeLeaveView);
            });
            // The detail view maps by matching member names only.
            CreateMap<ChangeEmployeeDetailView, StagedEmployee>();
            // The reverse map repeats the same five pairings so a staged record can be turned back
            // into a change view.
            CreateMap<StagedEmployee, ChangeEmployeeView>().ForMember(emp => emp.ChangeEmployeeSuperContView, staged =>
            {
                staged.MapFrom(src => src.StagedEmployeeSuper);
            }).ForMember(emp => emp.ChangeEmployeeAddRateView, staged =>
            {
                staged.MapFrom(src => src.StagedEmployeeAddRates);
            }).ForMember(emp => emp.ChangeEmployeeAddDedView, staged =>
            {
                staged.MapFrom(src => src.StagedEmployeeAddsDeds);
            }).ForMember(emp => emp.ChangeEmployeeBankView, staged =>
            {
                staged.MapFrom(src => src.StagedEmployeeBank);
            }).ForMember(emp => emp.ChangeEmployeeLeaveView, staged =>
            {
                staged.MapFrom(src => src.StagedEmployeeLeave);
            });
            CreateMap<StagedEmployee, ChangeEmployeeDetailView>();
        }
    }

  
    public static class AutoMapperValmeVan
    {
        public static IMapper Mapper;

        public static void Configure()
        {
            // Each call creates a new configuration and replaces Mapper, so a mapper reference
            // taken earlier keeps the old configuration.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new AutoMapperProfileEmp());
                cfg.AddProfile(new AutoMapperProfileLeave());
            });

            Mapper = config.CreateMapper();
        }
    }
}
