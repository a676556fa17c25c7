
/*
 * Links a row to its parent and to a leave type id, a long like WeLeaveTypeView.Id.
 */
namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class AwardLeave
    {
        public virtual int Id { get; set; }
        public virtual int ParentId { get; set; }
        public virtual long LeaveTypeId { get; set; }
    }
}
