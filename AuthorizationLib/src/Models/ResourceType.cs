/*
 * Named kind of resource; Resource rows point here through their nullable ResourceTypeId.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class ResourceType
    {
        public ResourceType()
        {
            this.Resource = new HashSet<Resource>();
        }
    
        public int ResourceTypeId { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Resource> Resource { get; set; }
    }
}
