/*
 * Claims identity for an authenticated user, with typed properties that read values back from
 * claims by type. The first constructor uses NameIdentifier as the name claim type and "UserType"
 * as the role claim type, so Name returns the login name and role checks match the user type. The
 * payroll properties read claims that AuthorizeActionAttribute adds later. Every property except
 * UserType dereferences FindFirst directly, so it throws when its claim is absent.
 */
using AuthorizationLib.Models;
using AuthorizationLib.Utils;
using System;
using System.Security.Claims;
using System.Security.Principal;

namespace AuthorizationLib.Providers
{
    public class GalnomexIdentity: ClaimsIdentity
    {
        public GalnomexIdentity(User user, Credentials credentials):
            base(credentials.AuthType, ClaimTypes.NameIdentifier, "UserType")
        {
            this.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.LoginName));
            this.AddClaim(new Claim("UserId", user.UserId.ToString()));
            // A fresh random GUID is generated on each construction, so no two identities share a
            // stamp.
            this.AddClaim(new Claim("AspNet.Identity.SecurityStamp", Guid.NewGuid().ToString()));
            if (user.UserType!=null)
                this.AddClaim(new Claim("UserType", user.UserType.Name));
        }

        public GalnomexIdentity(IIdentity identity) : base(identity)
        {

        }

        public int UserId
        {
            get { return Convert.ToInt32(this.FindFirst("UserId").Value); }
        }

        public string LoginName
        {
            get { return this.FindFirst(ClaimTypes.NameIdentifier).Value; }
        }

        public Guid ApiKey
        {
            get {
                // A value that is not a GUID yields Guid.Empty, while a missing claim throws
                // before the parse.
                if(Guid.TryParse(this.FindFirst("ApiKey").Value, out Guid guid))
                {
                    return guid;
                }
                return default(Guid);
            }
        }
        public string DatabaseType
        {
            get { return this.FindFirst("DatabaseType").Value; }
        }
        public string DatabaseName
        {
            get { return this.FindFirst("DatabaseName").Value; }
        }

        public string ServerName
        {
            get { return this.FindFirst("ServerName").Value; }
        }

        public string ConnectionString
        {
            get { return this.FindFirst("ConnectionString").Value; }
        }

        public string UserType
        {
            // Returns null when the user had no UserType, because that claim is only added for a
            // non-null UserType.
            get { return this.FindFirst("UserType")?.Value; }
        }

        public string ApiVersion
        {
            get { return this.FindFirst("ApiVersion").Value; }
        }
    }
}
