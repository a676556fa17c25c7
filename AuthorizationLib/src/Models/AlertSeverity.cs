/*
 * Lookup row for an alert severity, keyed by AlertSeverity1, which the context maps to the
 * AlertSeverity column because a C# member can't share its class's name.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class AlertSeverity
    {
        public AlertSeverity()
        {
            this.AlertDefinition = new HashSet<AlertDefinition>();
        }
    
        public string AlertSeverity1 { get; set; }
        public string SeverityDescription { get; set; }
        public int SeverityOrder { get; set; }
    
        public virtual ICollection<AlertDefinition> AlertDefinition { get; set; }
    }
}
