/*
 * Named user type; User rows point here through their nullable UserTypeId, so a user may have
 * none.
 */
namespace AuthorizationLib.Models
{
    using System.Collections.Generic;
    
    public class UserType
    {
        public UserType()
        {
            this.User = new HashSet<User>();
        }
    
        public int UserTypeId { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<User> User { get; set; }
    }
}
