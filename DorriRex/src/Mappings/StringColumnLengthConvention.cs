using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;

namespace DorriRex.Mappings
{
  /// <summary>
  /// Gives every string property without a length of its own a length above 4000, so SQL Server
  /// parameters and columns are sent as nvarchar(max) and long text (notes, import data, JSON) is
  /// not cut to NHibernate's default of 255.
  /// </summary>
  public class StringColumnLengthConvention : IPropertyConvention, IPropertyConventionAcceptance
  {
    public void Accept(IAcceptanceCriteria<IPropertyInspector> criteria)
    {
      criteria.Expect(x => x.Type == typeof(string)).Expect(x => x.Length == 0);
    }

    public void Apply(IPropertyInstance instance)
    {
      instance.Length(10000);
    }
  }
}
