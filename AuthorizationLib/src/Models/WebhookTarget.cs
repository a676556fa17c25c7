/*
 * Callback endpoint with a name, URL, secret and active flag, keyed by its WebhookTargetId guid;
 * ApiKey is a plain column with no navigation property.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class WebhookTarget
    {
        public System.Guid WebhookTargetId { get; set; }
        public System.Guid ApiKey { get; set; }
        public string Name { get; set; }
        public string CallbackUrl { get; set; }
        public string Secret { get; set; }
        public bool IsActive { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
    }
}
