/*
 * User row with login, contact and activity fields; it belongs to an optional UserType and links
 * to groups, customers and payroll databases through many-to-many link tables mapped in the
 * context, and it gathers its alerts, dismissals, hub connections and sent notifications.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class User
    {
        /// <summary>
        /// Empty sets keep every collection non-null on a new user, so links can be added before
        /// the first save; entities loaded by the context also come through this parameterless
        /// constructor.
        /// </summary>
        public User()
        {
            this.AlertDismissed = new HashSet<AlertDismissed>();
            this.AlertInstance = new HashSet<AlertInstance>();
            this.HubConnection = new HashSet<HubConnection>();
            this.Notification = new HashSet<Notification>();
            this.Customer = new HashSet<Customer>();
            this.Group = new HashSet<Group>();
            this.PayrollDatabase = new HashSet<PayrollDatabase>();
        }
    
        public int UserId { get; set; }
        public System.Guid GuidId { get; set; }
        public string LoginName { get; set; }
        public string PasswordHash { get; set; }
        public string Description { get; set; }
        public string EmailAddress { get; set; }
        public Nullable<int> UserTypeId { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<System.DateTime> DeleteDate { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Phone { get; set; }
        public Nullable<System.DateTime> DateLastDashboardLogin { get; set; }
        public Nullable<System.DateTime> DateLastApiAccess { get; set; }
        public Nullable<bool> ReceiveTaskEmails { get; set; }
    
        public virtual ICollection<AlertDismissed> AlertDismissed { get; set; }
        public virtual ICollection<AlertInstance> AlertInstance { get; set; }
        public virtual ICollection<HubConnection> HubConnection { get; set; }
        /// <summary>
        /// Filled from Notification.SenderUserId, as mapped in the context.
        /// </summary>
        public virtual ICollection<Notification> Notification { get; set; }
        public virtual UserType UserType { get; set; }
        public virtual ICollection<Customer> Customer { get; set; }
        public virtual ICollection<Group> Group { get; set; }
        public virtual ICollection<PayrollDatabase> PayrollDatabase { get; set; }
    }
}
