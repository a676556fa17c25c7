/*
 * Loads machine-key and log-level settings once, when the class is first used, and turns the
 * Authorization and Api-Key headers into Credentials. GetCredentials is the entry point. It
 * Base64-decodes Api-Key into PayrollToken and hands Basic or Bearer headers to
 * ParseAuthorizationHeader. Parse failures are recorded in DisplayError and InternalError rather
 * than thrown. Smaller helpers build a 401 challenge, convert hex, check password length and hash
 * passwords through PasswordHash.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

namespace AuthorizationLib.Utils
{
    /// <summary>
    /// Serializable exception that ConnectionStringManager throws for a missing key or for invalid
    /// server or database names.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message) : base(message)
        {
        }

        public AuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
    public static class AuthenticationHelper
    {
        public const string HttpAuthenticationSchemeBasic = RequestHeaderString.BasicAuthResponseHeaderValue;
        private static readonly MachineKeySection MachineKey;
        private static readonly int logLevel;
        static AuthenticationHelper()
        {
            var configFile = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
            MachineKey = (MachineKeySection)configFile.GetSection("system.web/machineKey");
            if (MachineKey.ValidationKey.Contains("AutoGenerate"))
                throw new ProviderException("Hashed or Encrypted passwords are not supported with auto-generated keys.");

            KeyValueConfigurationElement LogLevelKey = configFile.AppSettings.Settings["logLevel"];
            if (LogLevelKey != null)
            {
                if (!System.Int32.TryParse(LogLevelKey.Value ?? "0", out logLevel))
                {
                    logLevel = 0;
                }
            }
            else
            {
                logLevel = 0;
            }
        }

        public static int LogLevel()
        {
            return logLevel;
        }

        public static HttpResponseMessage CreateUnauthorizedResponse(HttpRequestMessage request)
        {
            // The 401 is linked to the request and carries WWW-Authenticate: Basic.
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.Unauthorized,
                RequestMessage = request,
                Headers = { { RequestHeaderString.BasicAuthResponseHeader, RequestHeaderString.BasicAuthResponseHeaderValue } }
            };
        }

        /// <summary>
        /// Reads two hex digits per byte, so "0AFF" gives {0x0A, 0xFF}. Integer division drops an
        /// odd trailing digit, and a non-hex pair makes Convert.ToByte throw.
        /// </summary>
        public static byte[] HexToByte(string hexString)
        {
            var b = new byte[hexString.Length / 2];
            for (var i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return b;
        }

        public static bool ValidPassword(string password)
        {
            // A password is valid only when it is non-null and has at least six characters.
            return password != null && password.Length > 5;
        }

        public static String EncodePassword(string password)
        {
            return PasswordHash.CreateHash(password);
        }

        public static Credentials ParseAuthorizationHeader(AuthenticationHeaderValue authHeader, string payrollToken)
        {
            string[] authValues;
            string internalErrorString="";
            string displayString="";
            if (authHeader.Scheme == RequestHeaderString.BasicAuthResponseHeaderValue)
            {
                try
                {
                    // The decoded text is split at its first colon only, so "user:pa:ss" gives the
                    // password "pa:ss". Text with no colon gives one element and an empty
                    // password.
                    authValues = Encoding.ASCII.GetString(Convert.FromBase64String(authHeader.Parameter)).Split(new[] { ':' }, 2);
                }
                catch (Exception ex)
                {
                    authValues = new string[2];
                    authValues[0] = "";
                    authValues[1] = "";
                    displayString = "Unable to parse Basic credentials";
                    internalErrorString = String.Format("{0}\r\n{1}",displayString,ex.Message );
                }
            }
            else
            {
                // Schemes other than Basic, such as Bearer, get an empty user and password.
                authValues = new string[2];
                authValues[0] = "";
                authValues[1] = "";
            }

            // The token is decoded outside any try, so an invalid token throws out of this method,
            // and GetCredentials catches it.
            var token = Encoding.ASCII.GetString(Convert.FromBase64String(payrollToken));

            if (authValues.Length == 0)
            {
                return new Credentials { Username = "", Password = "", PayrollToken = token, AuthType= authHeader.Scheme, DisplayError = displayString, InternalError = internalErrorString};
            }
            if (authValues.Length == 1)
            {
                return new Credentials { Username = authValues[0], Password = "", PayrollToken = token, AuthType = authHeader.Scheme, DisplayError = displayString, InternalError = internalErrorString };
            }
            return new Credentials { Username = authValues[0], Password = authValues[1], PayrollToken = token, AuthType=authHeader.Scheme, DisplayError = displayString, InternalError = internalErrorString };
        }

        

        /// <summary>
        /// Returns a Credentials object on every path. A missing Api-Key decodes from "" to an
        /// empty token. A missing or empty Authorization header, or an unsupported scheme, gives an
        /// empty user and the "No Authorization header" message.
        /// </summary>
        public static Credentials GetCredentials(HttpRequestMessage request)
        {
            Credentials credential;
            string tokenString = "";

            try
            {
                tokenString = request.Headers.TryGetValues(RequestHeaderString.ApiKeyHeaderName, out var tokenValues) ? tokenValues.FirstOrDefault() : "";
                var authRequest = request.Headers.Authorization;
                if (authRequest != null && !string.IsNullOrWhiteSpace(authRequest.Parameter))
                {
                    if (authRequest.Scheme == RequestHeaderString.BasicAuthResponseHeaderValue || authRequest.Scheme == RequestHeaderString.BearerAuthResponseHeaderValue)
                    {
                        return ParseAuthorizationHeader(request.Headers.Authorization,tokenString);
                    }
                }
                credential = new Credentials();
                if (tokenString != null)
                {
                    credential.PayrollToken = Encoding.ASCII.GetString(Convert.FromBase64String(tokenString));
                }
                credential.Username = "";
                credential.DisplayError = "No Authorization header found. Must be Basic or Bearer Token";
                credential.InternalError = "";
                return credential;
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a bad Api-Key raised by
                // ParseAuthorizationHeader. The token is decoded again and set to empty if it is
                // not valid Base64.
                credential = new Credentials();
                if (tokenString != null)
                {
                    try
                    {
                        credential.PayrollToken = Encoding.ASCII.GetString(Convert.FromBase64String(tokenString));
                    }
                    catch (FormatException)
                    {
                        credential.PayrollToken = "";
                    }
                }
                credential.Username = "";
                credential.DisplayError = "Unable to parse Credentials";
                credential.InternalError =string.Format("{0}\r\n {1}", credential.DisplayError, ex.Message);
                return credential;
            }
        }


    }
}
