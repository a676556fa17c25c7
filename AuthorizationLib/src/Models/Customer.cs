/*
 * Customer row linked to many payroll databases and many users; the context maps both links as
 * many-to-many through the CustomerPayrollDatabase and CustomerUser link tables.
 */
namespace AuthorizationLib.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Customer
    {
        /// <summary>
        /// Empty sets keep both collections non-null on new instances, so links can be added before
        /// the first save.
        /// </summary>
        public Customer()
        {
            this.PayrollDatabase = new HashSet<PayrollDatabase>();
            this.User = new HashSet<User>();
        }
    
        public int CustomerId { get; set; }
        public Nullable<System.Guid> GuidId { get; set; }
        public string TotusId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public Nullable<bool> Enabled { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
    
        public virtual ICollection<PayrollDatabase> PayrollDatabase { get; set; }
        public virtual ICollection<User> User { get; set; }
    }
}
