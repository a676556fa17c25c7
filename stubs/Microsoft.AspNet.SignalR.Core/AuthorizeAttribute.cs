// A small replacement for the server-side ASP.NET SignalR library (not served here): the
// authorisation attribute a hub is marked with, with only the members SignalRCore overrides.
using System;
using System.Security.Principal;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class AuthorizeAttribute : Attribute
    {
        /// <summary>
        /// A connection to the hub is allowed when the request's user is authorised.
        /// </summary>
        public virtual bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
        {
            return UserAuthorized(request.User);
        }

        /// <summary>
        /// A user is authorised when it is signed in.
        /// </summary>
        protected virtual bool UserAuthorized(IPrincipal user)
        {
            return user != null && user.Identity != null && user.Identity.IsAuthenticated;
        }
    }
}
