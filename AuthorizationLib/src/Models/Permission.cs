/*
 * Grants one action on one resource, both required, to a group, a user or a payroll database, each
 * optional; UserId has no navigation property, so it is a plain column here.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class Permission
    {
        public int PermissionId { get; set; }
        public int ResourceId { get; set; }
        public int ActionId { get; set; }
        public Nullable<int> GroupId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<int> PayrollDatabaseId { get; set; }
        public Nullable<bool> Enabled { get; set; }
    
        public virtual Action Action { get; set; }
        public virtual Group Group { get; set; }
        public virtual PayrollDatabase PayrollDatabase { get; set; }
        public virtual Resource Resource { get; set; }
    }
}
