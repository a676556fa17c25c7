/*
 * Picks the table name for each mapped class from its type name, using the first matching rule in
 * a fixed order. Staged and plain entities get an "_iptbl" prefix, views a "pvAPI" prefix, and a
 * few names have set tables.
 */
using System.Diagnostics.CodeAnalysis;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class TableNameConvention : IClassConvention, IClassConventionAcceptance
  {
    /// <summary>
    /// Adds no criteria, so the convention is not narrowed to any subset of classes.
    /// </summary>
    public void Accept(FluentNHibernate.Conventions.AcceptanceCriteria.IAcceptanceCriteria<FluentNHibernate.Conventions.Inspections.IClassInspector> criteria)
    {
    }

    public void Apply(IClassInstance instance)
    {
      // Checked first, so StagedEmployeeAddRates maps to "_iptblStagedEmployeeAddRates".
      if (instance.EntityType.Name.StartsWith("StagedEmployee")) {
        instance.Table("_iptbl" + instance.EntityType.Name);
      } else if (instance.EntityType.Name == "ImmediateEmployee") {
        instance.Table("_iptblEmployee");
      } else if (instance.EntityType.Name == "AuditView") {
        instance.Table("_etblAudit");
      } else if (instance.EntityType.Name.EndsWith("View")) {
        // The full name is kept, so EmployeeView maps to "pvAPIEmployeeView".
        instance.Table("pvAPI" + instance.EntityType.Name);
      } else if (instance.EntityType.Name == "LeaveApplication") {
        instance.Table("_iptblFinaliseLeaveApplication");
      } else if (instance.EntityType.Name == "LeaveReason") {
        instance.Table("_iptblLeaveReasons");
      } else if (instance.EntityType.Name == "SbrHeader2") {
        instance.Table("_iptblSbrHeader");
      } else {
        instance.Table("_iptbl" + instance.EntityType.Name);
      }
    }
  }
}
