/*
 * Binds PayClassView to the rows of the pay class query from ResourceHelper, which is used as a
 * subselect instead of a table. idPayClass is the identifier, and each other property maps to a
 * named column of that query.
 */
using System.Diagnostics.CodeAnalysis;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class PayClassViewMap : ClassMap<PayClassView>
  {
    public PayClassViewMap()
    {
      var sql = ResourceHelper.SpAPIPayClassesView;

      Subselect(sql);
      Id(x => x.idPayClass).Column("idPayClass");
      Map(x => x.code).Column("code");
      Map(x => x.description).Column("description");
      // The remaining column names are snake_case aliases. Each must match the query's output
      // exactly.
      Map(x => x.CostAccount).Column("cost_account");
      Map(x => x.YearlySalary).Column("yearly_salary");
      Map(x => x.AutopayAmount).Column("autopay_amount");
      Map(x => x.NormalRate).Column("normal_rate");
      Map(x => x.TimeHalfRate).Column("time_half_rate");
      Map(x => x.DoubleRate).Column("double_rate");
      Map(x => x.OtherRate).Column("other_rate");
      Map(x => x.AwardRate).Column("award_rate");
      Map(x => x.AwardHoursPaid).Column("award_hours_paid");
      Map(x => x.TimeHalfFactor).Column("time_half_factor");
      Map(x => x.DoubleFactor).Column("double_factor");
    }
  }
}
