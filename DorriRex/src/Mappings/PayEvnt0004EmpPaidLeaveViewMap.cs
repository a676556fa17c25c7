/*
 * Maps PayEvnt0004EmpPaidLeaveView onto the paid leave subselect from ResourceHelper by walking
 * its public properties. Those prefixed "id" become the identifier, and the rest are mapped to
 * columns named exactly like the property.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpPaidLeaveViewMap : ClassMap<PayEvnt0004EmpPaidLeaveView>
  {
    public PayEvnt0004EmpPaidLeaveViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpPaidLeave;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpPaidLeaveView).GetProperties())
      {
        // The prefix check is case-sensitive, so only a lowercase "id" marks the key.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpPaidLeaveView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpPaidLeaveView>(property.Name));
        }
      }
    }
  }
}
