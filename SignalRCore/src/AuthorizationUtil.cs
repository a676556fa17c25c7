/*
 * Builds Credentials for SignalR connections, either from request headers or from values passed in
 * directly. The header path Base64-decodes the Api-Key value into the payroll token and the Basic
 * Authorization value into username and password. A non-Basic scheme yields null, and any parsing
 * failure becomes an AuthenticationException.
 */
using AuthorizationLib.Utils;
using System;
using System.Linq;
using System.Text;
using Microsoft.AspNet.SignalR.Hosting;

namespace SignalRCore
{
    public static class AuthorizationUtil
    {
        public static Credentials GetSignalRCredentials(INameValueCollection headers)
        {
            try
            {
                var apiKey = headers.GetValues("Api-Key").FirstOrDefault();
                var apiKeyDecoded = Encoding.ASCII.GetString(Convert.FromBase64String(apiKey));

                var authorization = headers.GetValues("Authorization").FirstOrDefault();
                // The "Basic " prefix must open the header, case included; any other scheme
                // returns null instead of throwing.
                if (authorization.IndexOf("Basic ") == 0)
                {
                    // Strips the six characters of "Basic ", leaving only the Base64 payload.
                    authorization = authorization.Remove(0, 6);
                }
                else
                {
                    return null;
                }

                var authorizationDecoded = Encoding.ASCII.GetString(Convert.FromBase64String(authorization));
                // Splitting into at most two parts keeps colons inside the password, so
                // "user:pa:ss" gives "user" and "pa:ss"; with no colon, index 1 throws.
                var credentialsSplit = authorizationDecoded.Split(new char[] { ':' }, 2);

                return new Credentials
                {
                    Username = credentialsSplit[0],
                    Password = credentialsSplit[1],
                    PayrollToken = apiKeyDecoded,
                    AuthType = "WWW-Authenticate"
                };
            }
            catch
            {
                throw new AuthenticationException("SignalR Credentials not recognised");
            }
        }

        public static Credentials GetSignalRCredentialsFromMessage(string payrollToken, string username, string password)
        {
            try
            {
                return new Credentials
                {
                    Username = username,
                    Password = password,
                    PayrollToken = payrollToken,
                    AuthType = "WWW-Authenticate"
                };
            }
            catch
            {
                throw new AuthenticationException("SignalR Credentials not recognised");
            }
        }
    }
}
