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
  public class Tfnd0003TfnDecViewMap : ClassMap<Tfnd0003TfnDecView>
  {
    public Tfnd0003TfnDecViewMap()
    {
      Subselect(ResourceHelper.PvAPITfnd0003TfnDecView);

      foreach (var property in typeof(Tfnd0003TfnDecView).GetProperties())
      {
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<Tfnd0003TfnDecView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<Tfnd0003TfnDecView>(property.Name));
        }
      }
    }
  }
}
