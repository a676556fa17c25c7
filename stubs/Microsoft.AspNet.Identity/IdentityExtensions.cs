// A small replacement for Microsoft.AspNet.Identity.Core (not served here): only
// IIdentity.GetUserId(), which AuthorizationLib's EncryptionData uses.
using System.Security.Claims;
using System.Security.Principal;

namespace Microsoft.AspNet.Identity
{
    public static class IdentityExtensions
    {
        /// <summary>
        /// The value of the identity's user-id claim (ClaimTypes.NameIdentifier), or null when the
        /// identity is not a claims identity or holds no such claim.
        /// </summary>
        public static string GetUserId(this IIdentity identity)
        {
            return (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
    }
}
