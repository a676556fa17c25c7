namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// The body of a request to register a webhook (checked by CreateWebhookViewValidator).
    /// </summary>
    public class CreateWebhookView
    {
        public string Name { get; set; }
        public string CallbackUrl { get; set; }
        public string Secret { get; set; }
    }
}
