/*
 * Row holding a bypass flag for one endpoint name, keyed by BypassSignalRConfigId.
 */
namespace AuthorizationLib.Models
{
    public class BypassSignalRConfig
    {
        public int BypassSignalRConfigId { get; set; }
        public string EndpointName { get; set; }
        public bool BypassSignalR { get; set; }
    }
}
