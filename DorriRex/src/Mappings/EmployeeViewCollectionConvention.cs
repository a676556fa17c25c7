using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Mappings
{
  /// <summary>
  /// EmployeeView's child lists (EmployeeDetail, EmployeeAddDeds, EmployeeSuperConts, ...) are read
  /// from their views by EmpCode, the only column they share with the employee. The employee never
  /// writes them. They load with the employee, as DefaultLazy.Never sets for these view models.
  /// </summary>
  public class EmployeeViewCollectionConvention : IHasManyConvention, IHasManyConventionAcceptance
  {
    public void Accept(IAcceptanceCriteria<IOneToManyCollectionInspector> criteria)
    {
      criteria.Expect(x => x.EntityType == typeof(EmployeeView));
    }

    public void Apply(IOneToManyCollectionInstance instance)
    {
      instance.Key.Column("EmpCode");
      instance.Key.PropertyRef("EmpCode");
      instance.Inverse();
      instance.ReadOnly();
    }
  }
}
