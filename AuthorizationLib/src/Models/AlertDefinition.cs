/*
 * Defines one kind of alert: category, scope and severity are stored as text keys, each tied by
 * the context to the matching lookup row through the navigation property ending in 1, and
 * instances whose AlertDefinitionId points here gather in AlertInstance.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class AlertDefinition
    {
        public AlertDefinition()
        {
            this.AlertInstance = new HashSet<AlertInstance>();
        }
    
        public int AlertDefinitionId { get; set; }
        public string AlertName { get; set; }
        /// <summary>
        /// Foreign key text for AlertCategory1; the link is optional, so null leaves the definition
        /// without a category.
        /// </summary>
        public string AlertCategory { get; set; }
        public string AlertScope { get; set; }
        public string AlertSeverity { get; set; }
        public bool RunOnPayrollDatabases { get; set; }
        public Nullable<System.DateTime> LastRunDate { get; set; }
        public bool Enabled { get; set; }
        public Nullable<System.DateTime> RunInterval { get; set; }
        public Nullable<bool> SendAlertEmail { get; set; }
        public int MinutesBetweenRuns { get; set; }
    
        public virtual AlertCategory AlertCategory1 { get; set; }
        public virtual AlertScope AlertScope1 { get; set; }
        public virtual AlertSeverity AlertSeverity1 { get; set; }
        public virtual ICollection<AlertInstance> AlertInstance { get; set; }
    }
}
