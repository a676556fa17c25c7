/*
 * Maps PayEvnt0004EmpEtpView onto the ETP query from ResourceHelper by reflection. Properties
 * prefixed "id" become the identifier, and all others map to same-named columns.
 */
using System;
using System.Reflection;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Mappings
{
  public class PayEvnt0004EmpEtpViewMap : ClassMap<PayEvnt0004EmpEtpView>
  {
    public PayEvnt0004EmpEtpViewMap()
    {
      var query = ResourceHelper.PvAPIPayEvnt0004EmpEtp;
      Subselect(query);

      foreach (var property in typeof(PayEvnt0004EmpEtpView).GetProperties())
      {
        // Reveal.Member looks up the member by name, so properties need no lambda listed here.
        if (property.Name.StartsWith("id"))
        {
          Id(Reveal.Member<PayEvnt0004EmpEtpView>(property.Name));
        }
        else
        {
          Map(Reveal.Member<PayEvnt0004EmpEtpView>(property.Name));
        }
      }
    }
  }
}
