/*
 * Pairs a leave reason ID with a code and a description for one payroll database ID, and holds
 * data only.
 */
namespace DorriRex.Entities
{
    public class PayrollLeaveReasons
    {
        public virtual int idPayrollLeaveReason { get; set; }
        public virtual int PayrollDatabaseID { get; set; }
        public virtual int LeaveReasonID { get; set; }
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
    }
}
