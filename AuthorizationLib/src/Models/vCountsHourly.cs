/*
 * Same as the daily counts row but with an int DateTime field in place of the date, keyed the same
 * way.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class vCountsHourly
    {
        public string CustomerName { get; set; }
        public string LoginName { get; set; }
        public Nullable<int> Count { get; set; }
        public string Resource { get; set; }
        public Nullable<int> DateTime { get; set; }
    }
}
