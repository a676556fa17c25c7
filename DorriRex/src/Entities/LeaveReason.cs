/*
 * Holds one leave reason row: its own code and description, plus the leave type, leave code and
 * leave description it belongs to, all kept as plain strings.
 */
namespace DorriRex.Entities
{
    public class LeaveReason
    {
        public virtual int idLeaveReason
        {
            get;
            set;
        }

        public virtual string LeaveReasonCode
        {
            get;
            set;
        }

        public virtual string LeaveReasonDescription
        {
            get;
            set;
        }

        public virtual string LeaveType
        {
            get;
            set;
        }

        public virtual string LeaveCode
        {
            get;
            set;
        }

        public virtual string LeaveDescription
        {
            get;
            set;
        }
    }
}
