/*
 * Maps PayEvnt0004EmpRfbView onto the RFB query from ResourceHelper by reflection. Any property
 * starting with "id" is the identifier, and each other property maps to the column of the same
 * name.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpRfbViewMap : ClassMap<PayEvnt0004EmpRfbView>
  {
    public PayEvnt0004EmpRfbViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpRfb;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpRfbView).GetProperties())
      {
        // New properties on the view are mapped automatically and need a matching query column.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpRfbView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpRfbView>(property.Name));
        }
      }
    }
  }
}
