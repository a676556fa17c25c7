/*
 * Links one alert instance to one user with a date; both ids are nullable, so by convention either
 * link may be absent.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class AlertDismissed
    {
        public int AlertDismissedId { get; set; }
        public Nullable<int> AlertInstanceId { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<System.DateTime> DateDismissed { get; set; }
    
        public virtual AlertInstance AlertInstance { get; set; }
        public virtual User User { get; set; }
    }
}
