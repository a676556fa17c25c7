/*
 * Maps PayEvnt0004EmpSalarySacrificeView onto the salary sacrifice subselect from ResourceHelper.
 * Reflection over the public properties sends names beginning with "id" to the identifier, and
 * every other property maps to a column of identical name.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpSalarySacrificeViewMap : ClassMap<PayEvnt0004EmpSalarySacrificeView>
  {
    public PayEvnt0004EmpSalarySacrificeViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpSalarySacrifice;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpSalarySacrificeView).GetProperties())
      {
        // Because the lookup is by name through Reveal.Member, non-public members are never
        // reached by this loop.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpSalarySacrificeView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpSalarySacrificeView>(property.Name));
        }
      }
    }
  }
}
