/*
 * Maps PayEvnt0004EmpDeductionItemView onto the deduction item subselect from ResourceHelper,
 * without listing any property by hand. Each public property whose name begins with "id" becomes
 * the identifier, and the rest map to columns named like the property.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpDeductionItemViewMap : ClassMap<PayEvnt0004EmpDeductionItemView>
  {
    public PayEvnt0004EmpDeductionItemViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpDeductionItem;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpDeductionItemView).GetProperties())
      {
        // A new property added to the view is picked up here, so the query needs a column with the
        // same name.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpDeductionItemView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpDeductionItemView>(property.Name));
        }
      }
    }
  }
}
