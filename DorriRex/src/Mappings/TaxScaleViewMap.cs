/*
 * Maps TaxScaleView straight onto the _iptblTaxScales table rather than onto a query.
 */
using System.Diagnostics.CodeAnalysis;
using FluentNHibernate.Mapping;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class TaxScaleViewMap : ClassMap<TaxScaleView>
  {
    public TaxScaleViewMap()
    {
      Table("_iptblTaxScales");
      Id(x => x.InternalId).Column("idTaxScales");
      // The key column is exposed a second time as a string. Not.Insert and Not.Update stop
      // NHibernate from writing that column twice.
      Map(x => x.TaxScaleId).Column("idTaxScales").CustomType("String").Not.Insert().Not.Update();
      Map(x => x.TaxScaleCode).Column("cCode");
      Map(x => x.TaxScaleDescription).Column("cDescription");
      // These columns are read with NHibernate's string type.
      Map(x => x.TaxYear).Column("iTaxYear").CustomType("String");
      Map(x => x.PayrollCountry).Column("iCountry").CustomType("String");
    }
  }
}
