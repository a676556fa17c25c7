/*
 * Message with subject and content from one user; the context maps SenderUserId as the required
 * key to User, since the name doesn't match the convention.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class Notification
    {
        public int NotificationId { get; set; }
        public string Content { get; set; }
        public int SenderUserId { get; set; }
        public string Subject { get; set; }
        public Nullable<System.DateTime> SentDate { get; set; }
        public Nullable<System.DateTime> DeletedDate { get; set; }
    
        public virtual User User { get; set; }
    }
}
