/*
 * Record of one webhook call: target and ApiKey guids, event and entity, the URL and payload sent
 * with their time, and the response status and time, both nullable, or an error message;
 * WebhookTargetId is a plain guid with no navigation property.
 */
namespace AuthorizationLib.Models
{
    using System;
    
    public class WebhookDeliveryLog
    {
        public int WebhookDeliveryLogId { get; set; }
        public System.Guid WebhookTargetId { get; set; }
        public string EventType { get; set; }
        public string EntityId { get; set; }
        public System.Guid ApiKey { get; set; }
        public string RequestUrl { get; set; }
        public string RequestPayload { get; set; }
        public System.DateTime RequestDate { get; set; }
        public Nullable<int> ResponseStatusCode { get; set; }
        public Nullable<System.DateTime> ResponseDate { get; set; }
        public string ErrorMessage { get; set; }
    }
}
