using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  /// <summary>
  /// Convention map: the "id"-prefixed property is the key, and the others map to same-named
  /// subselect columns. Automapping cannot take this view, because its Identifier... properties
  /// would be read as ids.
  /// </summary>
  public class Tfnd0003PayrollCompanyViewMap : ClassMap<Tfnd0003PayrollCompanyView>
  {
    public Tfnd0003PayrollCompanyViewMap()
    {
      Subselect(ResourceHelper.PvAPITfnd0003PayrollCompanyView);

      foreach (var property in typeof(Tfnd0003PayrollCompanyView).GetProperties())
      {
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<Tfnd0003PayrollCompanyView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<Tfnd0003PayrollCompanyView>(property.Name));
        }
      }
    }
  }
}
