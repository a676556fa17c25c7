/*
 * Maps PayEvnt0004EmpLumpSumPaymentView onto the lump sum payment query from ResourceHelper, used
 * as a subselect. Properties whose names start with "id" are mapped as the identifier, and every
 * other public property maps to a same-named column.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpLumpSumPaymentViewMap : ClassMap<PayEvnt0004EmpLumpSumPaymentView>
  {
    public PayEvnt0004EmpLumpSumPaymentViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpLumpSumPayment;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpLumpSumPaymentView).GetProperties())
      {
        // The test is on the name only, not on the property's type.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpLumpSumPaymentView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpLumpSumPaymentView>(property.Name));
        }
      }
    }
  }
}
