/*
 * Row of counts per customer, login and resource with a date; the context keys it on those three
 * text fields.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class vCountsDaily
    {
        public string CustomerName { get; set; }
        public string LoginName { get; set; }
        public Nullable<int> Count { get; set; }
        public string Resource { get; set; }
        public Nullable<System.DateTime> Date { get; set; }
    }
}
