/*
 * Resource in a tree: ParentResourceId gives the parent in Resource2, children sit in Resource1,
 * ResourceTypeId optionally ties it to a ResourceType, and permissions on it gather in Permission.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Resource
    {
        public Resource()
        {
            this.Permission = new HashSet<Permission>();
            this.Resource1 = new HashSet<Resource>();
        }
    
        public int ResourceId { get; set; }
        public System.Guid GuidId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Null marks a top-level resource.
        /// </summary>
        public Nullable<int> ParentResourceId { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<int> ResourceTypeId { get; set; }
        public Nullable<System.DateTime> DeleteDate { get; set; }
    
        public virtual ICollection<Permission> Permission { get; set; }
        public virtual ICollection<Resource> Resource1 { get; set; }
        public virtual Resource Resource2 { get; set; }
        public virtual ResourceType ResourceType { get; set; }
    }
}
