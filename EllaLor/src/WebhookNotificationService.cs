using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using WebAPIConnectLib;

namespace WebhookNotificationService
{
    /// <summary>
    /// A receiver the database's token has registered with the Web API (its WebhookTarget).
    /// </summary>
    public class WebhookTargetInfo
    {
        public Guid WebhookTargetId { get; set; }
        public string Name { get; set; }
        public string CallbackUrl { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One changed field of the entity a webhook tells of.
    /// </summary>
    public class WebhookFieldChange
    {
        public string TableName { get; set; }
        public string EntityId { get; set; }
        public string FieldName { get; set; }
    }

    /// <summary>
    /// The body posted to each receiver.
    /// </summary>
    public class WebhookNotificationRequest
    {
        public string EntityType { get; set; }
        public string EntityId { get; set; }
        public string EventType { get; set; }
        public List<WebhookFieldChange> Changes { get; set; }
        public string ApiKey { get; set; }
        public DateTime Timestamp { get; set; }
        public string Source { get; set; }
    }

    /// <summary>
    /// Reads a database's active webhook receivers from the Web API, and posts each one the
    /// notification's JSON.
    /// </summary>
    public static class WebhookNotificationService
    {
        /// <summary>
        /// The active receivers of the database whose token the connection sends (GET
        /// api/Webhooks), or null when the Web API gave none back (the reason goes to onError).
        /// </summary>
        public static List<WebhookTargetInfo> FetchActiveWebhookTargets(WebApiConnect wac, Action<string> onError)
        {
            try
            {
                return wac.GetWebhookTargets<WebhookTargetInfo>()?.Where(t => t.IsActive).ToList();
            }
            catch (Exception e)
            {
                onError?.Invoke("FetchActiveWebhookTargets: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Posts the request's JSON to every receiver's callback url; each result goes to onInfo
        /// or onError, and one receiver's failure doesn't stop the others.
        /// </summary>
        public static void SendNotifications(WebApiConnect wac, List<WebhookTargetInfo> targets, WebhookNotificationRequest request,
            Action<string> onInfo, Action<string> onError)
        {
            var body = JsonConvert.SerializeObject(request);
            using (var client = new HttpClient())
            {
                foreach (var target in targets)
                {
                    try
                    {
                        using (var response = client.PostAsync(target.CallbackUrl, new StringContent(body, Encoding.UTF8, "application/json")).Result)
                        {
                            if (response.IsSuccessStatusCode)
                                onInfo?.Invoke($"Webhook {request.EventType} for {request.EntityType} {request.EntityId} sent to {target.Name} ({(int)response.StatusCode}).");
                            else
                                onError?.Invoke($"Webhook {request.EventType} for {request.EntityType} {request.EntityId} to {target.Name} failed: {(int)response.StatusCode} {response.ReasonPhrase}.");
                        }
                    }
                    catch (Exception e)
                    {
                        onError?.Invoke($"Webhook {request.EventType} for {request.EntityType} {request.EntityId} to {target.Name} failed: {(e.InnerException ?? e).Message}");
                    }
                }
            }
        }
    }
}
