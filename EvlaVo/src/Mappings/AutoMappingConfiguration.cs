/*
 * Decides which types FluentNHibernate automaps and which member is each mapped type's key. Two
 * namespaces are mapped whole, while the Sbr and Payroll view namespaces are limited to
 * PayEvnt-prefixed names or five listed types, and everything else is skipped.
 */
using FluentNHibernate;
using FluentNHibernate.Automapping;
using EvlaVo.Entities;

namespace EvlaVo.Mappings
{
    public class AutoMappingConfiguration : DefaultAutomappingConfiguration
    {
        public override bool ShouldMap(System.Type type)
        {
            if(type.Namespace == "EvlaVo.Entities") return true;
            if (type.Namespace == "WebApiViewModels.FenteVikPayrollViewModels") return true;
            // The pay event views and the lodgement records that the managers read.
            if (type.Namespace == "WebApiViewModels.SbrViewModels" && type.Name.StartsWith("PayEvnt")) return true;
            if (type.Namespace == "WebApiViewModels.PayrollViewModels" && (type.Name == "SbrHeader" || type.Name == "SbrConnection" || type.Name == "SbrDocumentLink" || type.Name == "EmployeeLeaveForecastView" || type.Name == "PayAdvicePDFView")) return true;
            return false;
        }

        /// <summary>
        /// A member named exactly Id is a key in any namespace; the prefix test is case-sensitive,
        /// so it adds only lowercase id names.
        /// </summary>
        public override bool IsId(Member member)
        {
            // Views of the other namespaces name their key idName, e.g. idPayEvntEmp.
            return member.Name == "Id"
                || ((member.DeclaringType.Namespace == "WebApiViewModels.SbrViewModels" || member.DeclaringType.Namespace == "WebApiViewModels.PayrollViewModels") && member.Name.StartsWith("id"));
        }
    }
}
