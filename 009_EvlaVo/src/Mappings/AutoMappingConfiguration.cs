using FluentNHibernate;
using FluentNHibernate.Automapping;
using EvlaVo.Entities;

namespace EvlaVo.Mappings
{
    /// <summary>
    /// Restricts automapping to the two entity namespaces and treats only a member named Id as the
    /// key.
    /// </summary>
    public class AutoMappingConfiguration : DefaultAutomappingConfiguration
    {
        public override bool ShouldMap(System.Type type)
        {
            // Exact namespace match, so types in sub-namespaces are not mapped.
            if(type.Namespace == "EvlaVo.Entities") return true;
            if (type.Namespace == "WebApiViewModels.FenteVikPayrollViewModels") return true;
            return false;
        }

        public override bool IsId(Member member)
        {
            return member.Name == "Id";
        }
    }
}
