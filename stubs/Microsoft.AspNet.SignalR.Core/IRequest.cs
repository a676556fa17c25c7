// A small replacement for the server-side ASP.NET SignalR library (not served here): the request
// a hub connection arrives with, with only the members SignalRCore reads.
using System.Security.Principal;
using Microsoft.AspNet.SignalR.Hosting;

namespace Microsoft.AspNet.SignalR
{
    public interface IRequest
    {
        INameValueCollection Headers { get; }

        IPrincipal User { get; }
    }
}
