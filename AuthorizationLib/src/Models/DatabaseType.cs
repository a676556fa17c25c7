/*
 * Named database type; each PayrollDatabase points here through its required DatabaseTypeId.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class DatabaseType
    {
        public DatabaseType()
        {
            this.PayrollDatabase = new HashSet<PayrollDatabase>();
        }
    
        public int DatabaseTypeId { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<PayrollDatabase> PayrollDatabase { get; set; }
    }
}
