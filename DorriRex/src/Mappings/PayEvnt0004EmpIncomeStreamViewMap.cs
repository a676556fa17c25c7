/*
 * Maps PayEvnt0004EmpIncomeStreamView onto the income stream subselect from ResourceHelper. The
 * mapping comes from the class's public properties: any name starting with "id" is the identifier,
 * and each other name maps to a column with that name.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpIncomeStreamViewMap : ClassMap<PayEvnt0004EmpIncomeStreamView>
  {
    public PayEvnt0004EmpIncomeStreamViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpIncomeStream;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpIncomeStreamView).GetProperties())
      {
        // Because property names double as column names, renaming a property also requires
        // renaming the query alias.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpIncomeStreamView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpIncomeStreamView>(property.Name));
        }
      }
    }
  }
}
