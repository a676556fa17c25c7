/*
 * One description line for a release; VersionId is nullable, so a detail may belong to no Version.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class VersionDetail
    {
        public int VersionDetailId { get; set; }
        public Nullable<int> VersionId { get; set; }
        public string Description { get; set; }
    
        public virtual Version Version { get; set; }
    }
}
