using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using FluentNHibernate;
using FluentNHibernate.Automapping;
using FluentNHibernate.Mapping;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class AutoMappingConfiguration : DefaultAutomappingConfiguration
  {
    /// <summary>
    /// Exclusions are checked before the namespace rules, so a listed type stays unmapped even
    /// inside a mapped namespace. They match on the simple name, so a type with one of these names
    /// in any namespace is excluded.
    /// </summary>
    public override bool ShouldMap(Type type) {
      if (
        type.Name == "AddsDedsDto"
        || type.Name == "SuperSchemeDto"
        || type.Name == "AddsDeds"
        || type.Name == "SuperScheme"
        || type.Name == "LeaveClassView"
        || type.Name == "LeaveClassResponseView"
        || type.Name == "AuditLogChangeView"
        || type.Name == "AuditLogLastChangesView"
        || type.Name == "AuditLogDetailChangesView"
        || type.Name == "AuditLogSubObjectChangesView"
      ) {
        return false;
      }
      if (type == typeof(EmployeeUserDefinedFieldView)) {
        return false;
      }
      if (type == typeof(EmployeeUserDefinedFieldsJsonConverter)) {
        return false;
      }
      if (type.Namespace == "DorriRex.Entities") {
        return true;
      }
      if (type.Namespace == "WebApiViewModels.PayrollViewModels") {
        return true;
      }
      // The SBR pay event views are read with AddEntity and Get; those with a ClassMap here are
      // mapped by it.
      if (type.Namespace == "WebApiViewModels.SbrViewModels" && type.Name.EndsWith("View")) {
        return !typeof(AutoMappingConfiguration).Assembly.GetTypes()
          .Any(t => t.BaseType == typeof(ClassMap<>).MakeGenericType(type));
      }

      return false;
    }

    /// <summary>
    /// These member names are skipped on every mapped type.
    /// </summary>
    public override bool ShouldMap(Member member) {
      if (member.Name == "UserDefinedFieldsMetadata") {
        return false;
      }
      if (member.Name == "IncludeStructuredUdf") {
        return false;
      }
      if (member.Name == "UserDefinedFieldsJson") {
        return false;
      }
      // EmployeeView's EmployeeBanks and EmployeeLeaves stay unloaded: their views hold the columns
      // Order and Grant, reserved words the SQL loading a list would need quoted, and quoted names
      // break the AddEntity reads of the same views (GetEmployeeLeave, ...).
      if (member.DeclaringType == typeof(EmployeeView) && (member.Name == "EmployeeBanks" || member.Name == "EmployeeLeaves")) {
        return false;
      }

      return base.ShouldMap(member);
    }

    /// <summary>
    /// A member whose name begins with Id, in any case, is treated as the identifier, for example
    /// IdEmployee or idFund.
    /// </summary>
    public override bool IsId(Member member) {
      string name = member.Name;
      if (name.Equals("InternalId", StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
      if (name.Equals("Id", StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
      if (name.StartsWith("Id", StringComparison.OrdinalIgnoreCase)) {
        return true;
      }

      return false;
    }
  }
}
