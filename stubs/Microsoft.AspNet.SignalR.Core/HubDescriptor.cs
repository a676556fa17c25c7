// A small replacement for the server-side ASP.NET SignalR library (not served here): the
// description of the hub a connection asks for. SignalRCore only passes it on.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubDescriptor
    {
    }
}
