/*
 * Row of the Action table: a code and description that permissions point to through their required
 * ActionId, with an optional enabled flag and delete date.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Action
    {
        public Action()
        {
            // Starting with an empty set keeps Permission non-null on new instances.
            this.Permission = new HashSet<Permission>();
        }
    
        public int ActionId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<System.DateTime> DeleteDate { get; set; }
    
        public virtual ICollection<Permission> Permission { get; set; }
    }
}
