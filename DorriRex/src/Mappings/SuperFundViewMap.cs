/*
 * Maps SuperFundView onto the super fund subselect from ResourceHelper. Properties prefixed "id"
 * become the identifier, and other properties map to same-named columns, except four names that
 * are handled by hand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class SuperFundViewMap :ClassMap<SuperFundView>
  {
    public SuperFundViewMap()
    {
      var query = ResourceHelper.SpAPISuperFundView;
      Subselect(query);

      var properties = typeof(SuperFundView).GetProperties();
      foreach (var property in properties.Where(f => f.Name.StartsWith("id")))
      {
        Id(Reveal.Member<SuperFundView>(property.Name));
      }

      // SuperScheme and AddsDeds get no mapping at all. Their Json counterparts are excluded here
      // only so they can be mapped explicitly below.
      var excluded = new HashSet<string> { "SuperScheme", "AddsDeds", "SuperSchemeJson", "AddsDedsJson" };
      foreach (var property in properties.Where(f => !f.Name.StartsWith("id") && !excluded.Contains(f.Name)))
      {
        Map(Reveal.Member<SuperFundView>(property.Name));
      }

      // The Json properties read the SuperScheme and AddsDeds columns with NHibernate's string
      // type.
      Map(x => x.SuperSchemeJson).Column("SuperScheme").CustomType("String");
      Map(x => x.AddsDedsJson).Column("AddsDeds").CustomType("String");
    }
  }
}
