/*
 * Builds the list of leave reasons, tagging each one with the broader leave category it falls
 * under. GetLeaveReasons loads every leave type and the award leave rows linked to today's awards.
 * For each leave type, GetParent walks the award hierarchy up to a root type. That root and the
 * result of IsAnAccrual then decide the category name, code and description. Leave types that have
 * no award leave row today are left out.
 */
using NHibernate;
using System;
using System.Linq;
using WebApiViewModels.ViewModels;
using System.Collections.Generic;
using NHibernate.Util;
using EvlaVo.Utils;
using WebApiViewModels.FenteVikPayrollViewModels;

namespace EvlaVo.Managers
{

    public class WeLeaveReasonManager
    {
        private readonly ISession _session;

        public WeLeaveReasonManager(ISession session)
        {
            _session = session;
        }

        public List<LeaveReasonView> GetLeaveReasons()
        {
            try
            {
                // Leave type id 2 is left out of the list, but stays a parent that a hierarchy
                // can lead up to.
                var weLeaveTypes = _session.CreateSQLQuery(@"select * from leaveType").AddEntity(typeof(WeLeaveTypeView)).List<WeLeaveTypeView>();

                // Sorting by parent id in descending order decides which row First and
                // FirstOrDefault return when a leave type has several award leave rows.
                var todaysAwards = _session.CreateSQLQuery(@"SELECT a.id as Id, a.LeaveTypeId, a.ParentId
            FROM todays_awards AS ta INNER JOIN awardleave AS a ON ta.id = a.awardId 
            order by a.parentId desc ").AddEntity(typeof(AwardLeave)).List<AwardLeave>();

                var leaveReasonViews = new List<LeaveReasonView>();
                foreach (var leave in weLeaveTypes.Where(t => t.Id != 2))
                {
                    var parent = GetParent(todaysAwards, weLeaveTypes, leave.Id);
                    // A null parent means no row in today's awards references this type, so the
                    // type is skipped.
                    if (parent != null)
                    {
                        var isAccrual = IsAnAccrual(todaysAwards, leave.Id);
                        var item = new LeaveReasonView
                        {
                            LeaveReasonCode = leave.Type,
                            LeaveReasonDescription = leave.ShortDesc,
                            LeaveType = GetLeaveType(parent, isAccrual),
                            LeaveCode = GetLeaveCode(parent, isAccrual),
                            LeaveDescription = GetLeaveDescription(parent, isAccrual)
                        };
                        leaveReasonViews.Add(item);
                    }
                }

                return leaveReasonViews;
            }
            catch (Exception e)
            {
                // The message is written to the console and the exception is rethrown as it was,
                // so callers still get the original error and stack trace.
                Console.Write(e.Message);
                throw;
            }

        }

        private string GetLeaveType(WeLeaveTypeView parent, bool isAccrual)
        {

            // Root ids 1, 3 and 4 map to fixed categories. Any other root, 2 included, falls
            // through to the accrual test; for example, root 7 gives UserDefinedLeave when it
            // accrues and OtherLeave when it does not.
            switch (parent.Id)
            {
                case 1:
                    return "AnnualLeave";
                case 3:
                    return "SickLeave";
                case 4:
                    return "LongServiceLeave";
                default:
                    break;
            }
            if (isAccrual)
            {
                return "UserDefinedLeave";
            }

            return "OtherLeave";
        }

        private string GetLeaveCode(WeLeaveTypeView parent, bool isAccrual)
        {
            // Only roots outside 1 to 4 carry a code, taken from the root's Type;
            // GetLeaveDescription follows the same rule using ShortDesc.
            if (parent.Id >= 1 && parent.Id <= 4)
            {
                return null;
            }

            return parent.Type;
        }

        private string GetLeaveDescription(WeLeaveTypeView parent, bool isAccrual)
        {
            if (parent.Id >= 1 && parent.Id <= 4)
            {
                return null;
            }

            return parent.ShortDesc;
        }

        private bool IsAnAccrual(IList<AwardLeave> todaysAwards, long leaveTypeId)
        {
            // First cannot fail here, because this runs only after GetParent found a row with the
            // same type id. The row used is the first one in parentId-descending order.
            var awardLeaveId = todaysAwards.First(a => a.LeaveTypeId == leaveTypeId).Id;
            if (leaveTypeId >= 1 && leaveTypeId <= 4)
            {
                return true;
            }

            // A positive summed rate for the award leave counts as accruing; with no rate rows,
            // the sum counts as zero.
            var rateSum = Convert.ToDecimal(_session
                .CreateSQLQuery(@"select sum(rate) from awardLeaveHours  group by awardleaveid having awardleaveid=:awardId")
                .SetParameter("awardId", awardLeaveId).List().FirstOrNull());
            if (rateSum > 0)
            {
                return true;
            }

            // Without a positive rate, the award leave's make-up hours flag decides; a missing row
            // gives null, which Convert.ToBoolean turns into false.
            return Convert.ToBoolean(_session.CreateSQLQuery(@"select MakeUpHoursAddToThisLeave from awardleave where id=:id")
                .SetParameter("id", awardLeaveId)
                .List().FirstOrNull());

        }

        private WeLeaveTypeView GetParent(IList<AwardLeave> todaysAwards, IList<WeLeaveTypeView> weLeaveTypes, long id)
        {

            var awardLeave = todaysAwards.FirstOrDefault(a => a.LeaveTypeId == id);
            if (awardLeave == null)
            {
                return null;
            }
            // Climbs parent links while the current row's type is above 4, stopping at a type from
            // 1 to 4 or at a row with no parent. For example, type 9 whose parent row has type 1
            // resolves to type 1. First throws if a parent id is not among today's award rows.
            while (awardLeave.ParentId != null && awardLeave.LeaveTypeId > 4)
            {
                awardLeave = todaysAwards.First(a => a.Id == awardLeave.ParentId);

            }
            if (awardLeave.LeaveTypeId >= 1 && awardLeave.LeaveTypeId <= 4)
            {
                return weLeaveTypes.First(t => t.Id == awardLeave.LeaveTypeId);
            }

            return weLeaveTypes.First(t => t.Id == awardLeave.LeaveTypeId);
        }

    }
}
