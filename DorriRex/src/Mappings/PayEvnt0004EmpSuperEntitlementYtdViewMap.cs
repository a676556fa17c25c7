/*
 * Maps PayEvnt0004EmpSuperEntitlementYtdView onto the year-to-date super entitlement query from
 * ResourceHelper, used as a subselect. Each public property starting with "id" is the identifier,
 * and all other properties bind to columns named after them.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpSuperEntitlementYtdViewMap : ClassMap<PayEvnt0004EmpSuperEntitlementYtdView>
  {
    public PayEvnt0004EmpSuperEntitlementYtdViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpSuperEntitlementYtd;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpSuperEntitlementYtdView).GetProperties())
      {
        // The prefix is matched case-sensitively against the property name alone, so a name such
        // as "Id" is mapped as an ordinary column.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpSuperEntitlementYtdView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpSuperEntitlementYtdView>(property.Name));
        }
      }
    }
  }
}
