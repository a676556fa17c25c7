/*
 * Lookup row for an alert category, keyed by its text in AlertCategory1, which the context maps to
 * the AlertCategory column; definitions refer to it by that text.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class AlertCategory
    {
        public AlertCategory()
        {
            this.AlertDefinition = new HashSet<AlertDefinition>();
        }
    
        public string AlertCategory1 { get; set; }
        public string CategoryDescription { get; set; }
        public int CategoryOrder { get; set; }
    
        public virtual ICollection<AlertDefinition> AlertDefinition { get; set; }
    }
}
