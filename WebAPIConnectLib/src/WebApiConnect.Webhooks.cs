using System.Collections.Generic;

namespace WebAPIConnectLib
{
    public partial class WebApiConnect
    {
        /// <summary>
        /// The webhook receivers registered for the token this client sends (GET api/Webhooks),
        /// read as T; null when the call fails (the reason goes to OnLogError).
        /// </summary>
        public List<T> GetWebhookTargets<T>()
        {
            return Get<List<T>>("api/Webhooks");
        }
    }
}
