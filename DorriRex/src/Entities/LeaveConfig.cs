/*
 * Holds one leave type's settings as plain properties with no logic. These are a custom name, a
 * display order and colour, flags for who may apply and who sees entitlements, and several integer
 * identifiers. Every member is virtual, so a generated subclass can override them.
 */
namespace DorriRex.Entities
{
    public class LeaveConfig
    {
        public virtual int idLeaveConfig { get; set; }
        public virtual int LeaveType { get; set; }
        public virtual string CustomName { get; set; }
        /// <summary>
        /// Order is a non-nullable int, so a newly created instance reads 0 until it is set.
        /// </summary>
        public virtual int Order { get; set; }
        public virtual int Colour { get; set; }
        public virtual bool AllowEmpApply { get; set; }
        public virtual bool AllowMgrApply { get; set; }
        public virtual bool ShowEmpEntitlements { get; set; }
        public virtual bool ShowApproverEntitlements { get; set; }
        public virtual bool IncludeProRata { get; set; }
        public virtual string Description { get; set; }
        public virtual string Code { get; set; }
        public virtual int UsedByLeave { get; set; }
        public virtual int PayrollDatabaseID { get; set; }
        public virtual int LeaveID { get; set; }
        public virtual int SourceDatabaseID { get; set; }
    }
}
