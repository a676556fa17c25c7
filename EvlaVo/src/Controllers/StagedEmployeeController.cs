/*
 * Builds the two-way AutoMapper mapping between the change-employee view and the staged employee
 * entity, and keeps the resulting IMapper in a static field. Configure must run before Mapper is
 * read. Each call builds a new configuration and replaces the shared instance for every caller.
 */
using AutoMapper;
using NHibernate;
using EvlaVo.Entities;
using EvlaVo.Utils;
using WebApiViewModels.FenteVikViewModels;

namespace EvlaVo.Controllers
{
    public class AutoMapperFenteVikProfileEmp : Profile
    {
        public AutoMapperFenteVikProfileEmp()
        {
            // View to entity: the bank, allowance and super members have different names on each
            // side, so they are paired explicitly, while other members match by name.
            CreateMap<WeChangeEmployeeView, WeStagedEmployee>().ForMember(emp => emp.StagedEmpBank, staged =>
                staged.MapFrom(src => src.WeChangeEmployeeBankView))
                .ForMember(emp => emp.StagedEmpGpCertAllow, staged =>
                staged.MapFrom(src => src.WeChangeEmployeeAllowanceView))
                .ForMember(emp => emp.StagedEmpSuper, staged =>
                staged.MapFrom(src => src.WeChangeEmployeeSuperView));


            // Reverse of the map above, pairing the same three members the other way.
            CreateMap<WeStagedEmployee, WeChangeEmployeeView>().ForMember(emp => emp.WeChangeEmployeeBankView, staged =>
                staged.MapFrom(src => src.StagedEmpBank))
                .ForMember(emp => emp.WeChangeEmployeeAllowanceView, staged =>
               staged.MapFrom(src => src.StagedEmpGpCertAllow))
                .ForMember(emp => emp.WeChangeEmployeeSuperView, staged =>
              staged.MapFrom(src => src.StagedEmpSuper));

        }
    }

    public static class AutoMapperFenteVikConnect
    {
        public static IMapper Mapper;

        public static void Configure()
        {
            Mapper = new MapperConfiguration(cfg => {cfg.AddProfile<AutoMapperFenteVikProfileEmp>();}).CreateMapper();
        }
    }
}
