/*
 * Maps LeaveReasonView onto the rows of a SQL query supplied by ResourceHelper rather than onto a
 * table, so NHibernate wraps that query as a subselect. LeaveReasonId is the identifier, and every
 * other property binds to a column named explicitly here.
 */
using System.Diagnostics.CodeAnalysis;
using FluentNHibernate.Mapping;
using DorriRex.Utils;
using WebApiViewModels.ViewModels;

namespace DorriRex.Mappings
{
  [ExcludeFromCodeCoverage]
  public class LeaveReasonViewMap : ClassMap<LeaveReasonView>
  {
    public LeaveReasonViewMap()
    {
      var sql = ResourceHelper.PvAPILeaveReasonsLiveExtended;

      Subselect(sql);
      Id(x => x.LeaveReasonId).Column("LeaveReasonId");
      Map(x => x.LeaveReasonCode).Column("LeaveReasonCode");
      Map(x => x.LeaveReasonDescription).Column("LeaveReasonDescription");
      Map(x => x.LeaveType).Column("LeaveType");
      Map(x => x.LeaveCode).Column("LeaveCode");
      Map(x => x.LeaveDescription).Column("LeaveDescription");
      // From here on the column names are snake_case. Each must match the alias in the query
      // exactly, or that property fails to load.
      Map(x => x.LeaveTypesId).Column("leave_types_id");
      Map(x => x.ProrataEntitle).Column("prorata_entitle");
      Map(x => x.ProrataEach).Column("prorata_each");
      Map(x => x.ProrataPeriod).Column("prorata_period");
      Map(x => x.ProrataPeriodEach).Column("prorata_period_each");
      Map(x => x.EntitleMax).Column("entitle_max");
      Map(x => x.EntitleEach).Column("entitle_each");
      Map(x => x.EntitlePeriod).Column("entitle_period");
      Map(x => x.EntitlePeriodEach).Column("entitle_period_each");
      Map(x => x.IsHourly).Column("is_hourly");
      Map(x => x.AccrualRate).Column("accrual_rate");
    }
  }
}
