/*
 * Lookup row for an alert scope, keyed by AlertScope1, which the context maps to the AlertScope
 * column because a C# member can't share its class's name.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class AlertScope
    {
        public AlertScope()
        {
            this.AlertDefinition = new HashSet<AlertDefinition>();
        }
    
        public string AlertScope1 { get; set; }
        public string ScopeDescription { get; set; }
        public int ScopeOrder { get; set; }
    
        public virtual ICollection<AlertDefinition> AlertDefinition { get; set; }
    }
}
