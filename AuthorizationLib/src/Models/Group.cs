/*
 * Group in a tree: ParentGroupId points to the parent in Group2, children gather in Group1, and
 * the group also holds its permissions and, through the UserGroup link table, its users.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Group
    {
        public Group()
        {
            this.Group1 = new HashSet<Group>();
            this.Permission = new HashSet<Permission>();
            this.User = new HashSet<User>();
        }
    
        public int GroupId { get; set; }
        public System.Guid GuidId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Null marks a root group with no parent.
        /// </summary>
        public Nullable<int> ParentGroupId { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<System.DateTime> DeleteDate { get; set; }
    
        public virtual ICollection<Group> Group1 { get; set; }
        public virtual Group Group2 { get; set; }
        public virtual ICollection<Permission> Permission { get; set; }
        public virtual ICollection<User> User { get; set; }
    }
}
