/*
 * Release row with date, number and URL text, owning the VersionDetail rows that point back
 * through their nullable VersionId.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Version
    {
        public Version()
        {
            this.VersionDetail = new HashSet<VersionDetail>();
        }
    
        public int VersionId { get; set; }
        public System.DateTime ReleaseDate { get; set; }
        public string VersionNo { get; set; }
        public string McsInstallerUrl { get; set; }
    
        public virtual ICollection<VersionDetail> VersionDetail { get; set; }
    }
}
