/*
 * Maps PayEvnt0004EmpAllowanceItemView onto the allowance item query from ResourceHelper by
 * reflecting over its public properties. Any property whose name starts with "id" is mapped as the
 * identifier, and every other property is mapped to a column of the same name.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpAllowanceItemViewMap : ClassMap<PayEvnt0004EmpAllowanceItemView>
  {
    public PayEvnt0004EmpAllowanceItemViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpAllowanceItem;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpAllowanceItemView).GetProperties())
      {
        // StartsWith is case-sensitive, so "Id..." or "ID..." names become plain columns.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpAllowanceItemView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpAllowanceItemView>(property.Name));
        }
      }
    }
  }
}
