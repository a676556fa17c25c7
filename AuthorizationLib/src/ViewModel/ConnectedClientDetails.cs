/*
 * Pairs a login name with a SignalRId string for one client.
 */
namespace AuthorizationLib.ViewModel
{
    public class ConnectedClientDetails
    {
        public string LoginName { get; set; }
        public string SignalRId { get; set; }
    }
}
