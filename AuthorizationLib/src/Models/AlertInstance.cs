/*
 * One occurrence of an alert definition, with its details text and date, optionally tied to a user
 * and a payroll database; AlertDefinitionId is not nullable, so each instance needs its
 * definition, while dismissals that point to it gather in AlertDismissed.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class AlertInstance
    {
        public AlertInstance()
        {
            this.AlertDismissed = new HashSet<AlertDismissed>();
        }
    
        public int AlertInstanceId { get; set; }
        public int AlertDefinitionId { get; set; }
        public string AlertDetails { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<int> PayrollDatabaseId { get; set; }
        public Nullable<System.DateTime> AlertDate { get; set; }
        public Nullable<bool> SendAlertEmail { get; set; }
        public Nullable<bool> AlertEmailSent { get; set; }
    
        public virtual AlertDefinition AlertDefinition { get; set; }
        public virtual ICollection<AlertDismissed> AlertDismissed { get; set; }
        public virtual PayrollDatabase PayrollDatabase { get; set; }
        public virtual User User { get; set; }
    }
}
