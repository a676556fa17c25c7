/*
 * Web API authorization filter that identifies the caller from request credentials, checks a GUID
 * Api-Key and the Action/Resource permission, and attaches the chosen payroll database's details
 * to the caller's claims. OnAuthorization drives the flow: it looks up the user, checks the
 * password only for Basic auth, then asks UserManager whether the authenticated user may act, and
 * on success calls AddPayrollClaims. Every rejection first stores a message in the thread-static
 * reasonPhrase and then calls HandleUnauthorizedRequest, which builds the unauthorized response
 * and copies that message into its reason phrase. Built connection strings are cached in the
 * static GlobalVar.KnownConnectStr, keyed by payroll database token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using AuthorizationLib.GlobalVar;
using AuthorizationLib.Models;
using AuthorizationLib.Presentation;
using AuthorizationLib.Utils;


namespace AuthorizationLib.Providers
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Member", Justification = "Must match authorize attribute for ease of use.")]
    public class AuthorizeActionAttribute: AuthorizeAttribute
    {
        public string Action { get; set; }
        public string Resource { get; set; }
        public string UsersConfigKey { get; set; }
        public string RolesConfigKey { get; set; }
        /// <summary>
        /// Each thread has its own copy, so the message set by one request is not overwritten by a
        /// request on another thread; each failing branch assigns it right before calling
        /// HandleUnauthorizedRequest, which reads it.
        /// </summary>
        [ThreadStatic]
        static string reasonPhrase;

        /// <summary>
        /// Replaces the payroll claims on the identity with those of the user's database whose
        /// token equals the request's PayrollToken, using a cached or newly built connection
        /// string.
        /// </summary>
        private void AddPayrollClaims(ClaimsIdentity identity, User user, Credentials credentials)
        {
			Guid payrollToken;
            // Removing first means a repeated call replaces the claims instead of duplicating
            // them, and an unmatched token leaves the identity with none of these claims.
            TryRemoveClaim(identity, "ApiKey");
            TryRemoveClaim(identity, "DatabaseType");
            TryRemoveClaim(identity, "DatabaseName");
            TryRemoveClaim(identity, "ServerName");
            TryRemoveClaim(identity, "ConnectionString");
            TryRemoveClaim(identity, "LoginId");
            TryRemoveClaim(identity, "LoginPassword");
            TryRemoveClaim(identity, "ApiVersion");

			string connStr = null;
			// A token that is not a GUID, or matches none of the user's databases, leaves this
			// null, so no claims are added below.
			PayrollDatabase payrollDatabase =
				Guid.TryParse(credentials.PayrollToken, out payrollToken) ?
					user.PayrollDatabase.FirstOrDefault(p => p.PayrollDatabaseToken == payrollToken) :
					null;

			if (payrollDatabase != null)
			{
				// On a cache hit the stored string is reused without being rebuilt from the
				// record's server, database or login fields.
				if (!GlobalVar.GlobalVar.KnownConnectStr.TryGetValue(payrollDatabase.PayrollDatabaseToken, out string s))
				{
					// Store the connection string for future use.
					connStr = ConnectionStringManager.GetConnectionString(
						payrollDatabase.PayrollDatabaseToken,
						payrollDatabase.ServerName, 
						payrollDatabase.DatabaseName, 
						payrollDatabase.LoginId == null ? "" : payrollDatabase.LoginId, 
						payrollDatabase.LoginPassword == null ? "" : payrollDatabase.LoginPassword);

					try
					{
						// Rechecks because another request may have cached the same token in the
						// meantime; any exception here is swallowed, and the connStr built above
						// is still used for this request.
						if (!GlobalVar.GlobalVar.KnownConnectStr.TryGetValue(payrollDatabase.PayrollDatabaseToken, out s))
						{
							GlobalVar.GlobalVar.KnownConnectStr.TryAdd(payrollDatabase.PayrollDatabaseToken, connStr);
						}
					}
					catch { }
				}
				else
				{
					connStr = s;
				}
			}
				
            // A database without a DatabaseType gets no claims, even though its connection string
            // may already be cached.
            if (payrollDatabase?.DatabaseType != null)
            {
                identity.AddClaim(new Claim("ApiKey", payrollDatabase.PayrollDatabaseToken.ToString()));
                identity.AddClaim(new Claim("DatabaseType", payrollDatabase.DatabaseType.Name));
                identity.AddClaim(new Claim("DatabaseName", payrollDatabase.DatabaseName));
                identity.AddClaim(new Claim("ServerName", payrollDatabase.ServerName));
                // Null login values become empty strings because a Claim cannot be created with a
                // null value.
                identity.AddClaim(new Claim("LoginId", payrollDatabase.LoginId == null ? "" : payrollDatabase.LoginId));
                identity.AddClaim(new Claim("LoginPassword", payrollDatabase.LoginPassword == null ? "" : payrollDatabase.LoginPassword));
                identity.AddClaim(new Claim("ConnectionString", connStr));
                identity.AddClaim(new Claim("ApiVersion", payrollDatabase.ApiVersion));
            }
		}
        /// <summary>
        /// Removes only the first claim of the given type; a missing claim is ignored.
        /// </summary>
        private void TryRemoveClaim(ClaimsIdentity identity, string claimName)
        {
            var claim = identity.FindFirst(claimName);
            if (null != claim)
            {
                identity.RemoveClaim(claim);
            }
        }


        /// <summary>
        /// Reads null when the HTTP context user is not a ClaimsPrincipal; the setter updates both
        /// the thread principal and the HTTP context user so that they agree.
        /// </summary>
        protected ClaimsPrincipal CurrentUser
        {
            get { return HttpContext.Current.User as ClaimsPrincipal; }
            set
            {
                Thread.CurrentPrincipal = value;
                HttpContext.Current.User = value;
            }
        }
        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            if (actionContext == null) { throw new AuthenticationException("actionContext is null"); }
          
            // Remove CRLF characters to prevent splitting attack (HTTP Response Splitting)
            // https://www.owasp.org/index.php/HTTP_Response_Splitting
            // Cannot set Reason phrase with header that contains new line, OWASP
            actionContext.Response = AuthenticationHelper.CreateUnauthorizedResponse(actionContext.ControllerContext.Request);
            // For example, a stored message "a\r\nb" becomes "ab", and a null message becomes an
            // empty reason phrase.
            actionContext.Response.ReasonPhrase = (reasonPhrase ?? "").Replace("\n", "").Replace("\r", "");
        }
        /// <summary>
        /// Runs the checks in order: credentials, user lookup, Basic password, Api-Key presence and
        /// format, permission, then payroll claims. It replaces the base authorization check.
        /// </summary>
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            try
            {
                Credentials credentials = AuthenticationHelper.GetCredentials(actionContext.Request);
                if (credentials != null)
                {
                    using (UserManager userManager = new UserManager(new UserEntities("name=UserEntities")))
                    {
                        // Checks if the user is already validated
                        if (CurrentUser.Identity.IsAuthenticated && credentials.AuthType == RequestHeaderString.BearerAuthResponseHeaderValue)
                        {
                            credentials.Username = CurrentUser.Identity.Name;
                        }
                        User user = userManager.GetUser(credentials.Username);
                        if (user != null)
                        {
                            // Only Basic auth checks a password here; other auth types rely on
                            // CurrentUser already being authenticated, which is tested before the
                            // permission check below.
                            if (credentials.AuthType == RequestHeaderString.BasicAuthResponseHeaderValue)
                            {
                                if (userManager.ValidateUser(user.LoginName, credentials.Password))
                                {
                                    // now set the principal with the credentials just set
                                    CurrentUser = new ClaimsPrincipal(new GalnomexIdentity(user, credentials));
                                    HttpContext.Current.User = CurrentUser;
                                }
                                else
                                {
                                    reasonPhrase = "User login or password is incorrect";
                                    HandleUnauthorizedRequest(actionContext);
                                    // A failed login still records the access time, and the return
                                    // skips the Api-Key checks so that only this one rejection is
                                    // produced.
                                    userManager.updateUserLastApiAccessDateTime(user.GuidId);
                                    return;
                                }
                            }

                            // An empty key, a non-GUID key and a failed permission check each
                            // produce their own reason phrase.
                            if (string.IsNullOrEmpty(credentials.PayrollToken))
                            {
                                reasonPhrase = "The Api-Key missing or empty. A valid Api-Key is required on every Api call.";
								HandleUnauthorizedRequest(actionContext);
                            }
                            else if (Guid.TryParse(credentials.PayrollToken, out _))
                            {
                                // Requires an authenticated principal in addition to UserManager
                                // granting Action on Resource for this Api-Key.
                                if (CurrentUser.Identity.IsAuthenticated && userManager.IsUserAuthorized(user, Action, Resource, credentials.PayrollToken))
                                {
									// Claims go onto the first identity and again onto the primary
									// Identity; when both are the same object, the removal step in
									// AddPayrollClaims keeps the claims from doubling.
									ClaimsIdentity identity = CurrentUser.Identities.First();
									if (identity != null)
									{
										// Add Payroll specific claims to the Cookie authentication for subsequent requests for the same user.
										AddPayrollClaims(identity, user, credentials);
									}
									identity = (ClaimsIdentity)CurrentUser.Identity;
									if (identity != null)
									{
										// Add Payroll specific claims to the new identity.
										AddPayrollClaims(identity, user, credentials);
									}
								}
								else
                                {
                                    reasonPhrase = $"User is not authorized to perform the requested action on the {this.Resource} resource";
                                    HandleUnauthorizedRequest(actionContext);
                                }
                            }
                            else
                            {
                                reasonPhrase = $"The Api-Key {credentials.PayrollToken} is invalid. A valid Api-Key is required on every Api call.";
								HandleUnauthorizedRequest(actionContext);
                            }
                            // Runs for every outcome once the user is found, whether authorized or
                            // not; a failed Basic login records its access time before returning.
                            userManager.updateUserLastApiAccessDateTime(user.GuidId);
                        }
                        else
                        {
                            reasonPhrase = string.Format("{0} {1}", "Unable to find user.", credentials.DisplayError);
                            HandleUnauthorizedRequest(actionContext);
                        }
                    }
                }
                else
                {
                    reasonPhrase = "Unable to parse the client credentials";
                    HandleUnauthorizedRequest(actionContext);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into the reason phrase (with CR/LF stripped), then the
                // exception is rethrown, so the caller still sees it after the response is set.
                reasonPhrase = string.Format("{0} due to internal server error {1}", "Unable to parse the client credentials", ex.ToString());
                HandleUnauthorizedRequest(actionContext);
                throw;
            }
        }
    }

}
