#region Using directives

using AuthorizationLib.Models;
using AuthorizationLib.Presentation;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using System.Security.Principal;
#endregion

namespace SignalRCore
{
    [ExcludeFromCodeCoverage]
    // This attribute allows the SignalR Core framework to authorize between callers
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class AuthorizeHubAttribute : AuthorizeAttribute
    {
        // Extend the definition of authorization to acquire SignalR credentials from the header within the HubDescriptor
        public override bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
        {
            // A new manager is created and disposed for every connection check.
            using (UserManager manager = new UserManager(new UserEntities("name=UserEntities")))
            {
                try
                {
                    // Get credentials from headers
                    var credentials = AuthorizationUtil.GetSignalRCredentials(request.Headers);

                    // If the header contains authorization credentials, validate them
                    if (credentials != null)
                    {
                        // Try to authenticate the user, then allow the client to connect
                        return manager.ValidateUser(credentials.Username, credentials.Password);
                    }

                    // If the header does not contain authorization credentials, try identifying them as authorized
                    ClaimsPrincipal claimsPrincipal = request.User as ClaimsPrincipal;
                    // If User is null or not a ClaimsPrincipal, the null reference lands in the
                    // catch and the connection is refused.
                    return claimsPrincipal.Identity.IsAuthenticated;
                }
                catch
                {
                    // If the user couldn't be authenticated, prevent the client from connecting
                    return false;
                }
            }
        }


        /// <summary>
        /// Any non-null principal is accepted, so no role or user check happens here.
        /// </summary>
        protected override bool UserAuthorized(IPrincipal user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return true;
        }
    }
}
