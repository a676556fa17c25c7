/*
 * Supplies a JWT for gateway calls, reusing a stored one where it can. For the Payroll database
 * type, GetToken reads the encrypted token from the common database and then takes one of three
 * paths: it fetches a first-time token when none is stored, refreshes the token through AagConnect
 * when its exp claim falls within 15 minutes, or otherwise keeps it. A new or refreshed token is
 * encrypted and written back. For other database types nothing is read or stored, so every call
 * fetches a first-time token, and any failure reaches the caller as an
 * UnauthorizedAccessException.
 */
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using DorriRex.Managers;
using SbrConnectUtilsLib;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Web.Http;

namespace SbrConnectLib
{
    /// <summary>
    /// This module is used for retrieving the AAG authorisation token.
    /// The main function to use is GetToken().
    ///
    /// - The rest of the module is helper functions that determine whether
    ///   the token needs refreshing and refresh it if so, otherwise use the
    ///   existing one.
    /// </summary>
    internal static class AagAuthentication
    {

        /// <summary>
        /// Reads the standard JWT exp claim, which holds seconds since the Unix epoch, and converts
        /// it to UTC. Returns null when the claim is absent or is not a whole number, and throws
        /// when the string cannot be read as a JWT.
        /// </summary>
        private static DateTime? GetTokenExpiry(string token)
        {
            var tokenHandler = new JwtSecurityTokenHandler();

            if (!tokenHandler.CanReadToken(token))
            {
                // it's not a valid JWT token
                throw new Exception("Invalid token");
            }

            var claims = tokenHandler.ReadJwtToken(token).Claims;
            var expiryClaim = claims.FirstOrDefault(claim => claim.Type == "exp");

            if (expiryClaim != null && long.TryParse(expiryClaim.Value, out var expirationUnixTime))
            {
                return DateTimeOffset.FromUnixTimeSeconds(expirationUnixTime).UtcDateTime;
            }

            return null; // Expiry claim not found
        }

        /// <summary>
        /// Throws instead of guessing when the token has no usable exp claim. GetToken turns that
        /// into an authorisation failure.
        /// </summary>
        private static bool TokenNeedsRefreshing(string token)
        {
            var expiryDate = GetTokenExpiry(token);

            if (expiryDate != null)
            {
                // Refresh is due once expiry is within 15 minutes. A token expiring in 10 minutes
                // returns true, one expiring in 20 returns false, and an already expired token
                // also returns true.
                return expiryDate <= DateTime.UtcNow.AddMinutes(15);
            }
            else
            {
                // something is wrong
                throw new Exception("Invalid token.  Couldn't retrieve expiry date.");
            }
        }

        /// <summary>
        /// Blocks on the async gateway call. State 0 means success, and the token is read from
        /// UserIdentifier; any other state throws with the gateway's message.
        /// </summary>
        private static string GetFirstTimeToken(AagConnect aagc, string id1, string id2, string id3, string id4)
        {
            string token;

            var aagTokenResult = aagc.DoGetFirstTimeToken(id1, id2, id3, id4).GetAwaiter().GetResult();

            if (aagTokenResult.State == 0)
            {
                token = aagTokenResult.UserIdentifier;
            }
            else
            {
                throw new Exception("Couldn't retrieve first time token - " + aagTokenResult.Message);
            }

            return token;
        }

        /// <summary>
        /// Works like GetFirstTimeToken, but sends the current token so the gateway can issue a
        /// replacement.
        /// </summary>
        private static string GetRefreshedToken(AagConnect aagc, string currentToken, string id1, string id2, string id3, string id4)
        {
            string token;

            var aagTokenResult = aagc.DoGetRefreshedToken(currentToken, id1, id2, id3, id4).GetAwaiter().GetResult();

            if (aagTokenResult.State == 0)
            {
                token = aagTokenResult.UserIdentifier;
            }
            else
            {
                throw new Exception("Couldn't retrieve refreshed token - " + aagTokenResult.Message);
            }

            return token;
        }

        /// <summary>
        /// Returns a non-empty token or throws UnauthorizedAccessException, whose message includes
        /// the message of whatever failed, including HTTP errors and unreadable tokens.
        /// </summary>
        public static string GetToken(LanneLiaParameters lanneLiaParams)
        {
            var aagc = new AagConnect(lanneLiaParams.RequestURI);

            var token = "";
            // Stays null for non-Payroll types; every later use is guarded by the same DbType
            // test.
            AagDbManager? aagDbManager = null;

            try
            {
                if (lanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                {
                    aagDbManager = new AagDbManager(new ValbedorDbContext()
                    {
                        CommonServerName = lanneLiaParams.CmnDbServerName,
                        CommonDatabaseName = lanneLiaParams.CmnDbName,
                        CommonUserName = lanneLiaParams.CmnDbUserName,
                        CommonPassword = lanneLiaParams.CmnDbPassword
                    });

                    // The stored value is base64 text of the encrypted token, and it is decoded
                    // back to the plain JWT.
                    token = AagCrypt.Base64AndDecrypt(aagDbManager.GetAagToken());
                }

                // Cleared only when the existing token is kept, so only a newly fetched token is
                // written back.
                var needsSaving = true;

                if (token.Length == 0)
                {
                    // id4 is hashed and hex-encoded before it is sent, here and in the refresh
                    // call.
                    token = GetFirstTimeToken(aagc, lanneLiaParams.id1, lanneLiaParams.id2, lanneLiaParams.id3, AagCrypt.HashAndHex(lanneLiaParams.id4));
                }
                else if (TokenNeedsRefreshing(token))
                {
                    token = GetRefreshedToken(aagc, token, lanneLiaParams.id1, lanneLiaParams.id2, lanneLiaParams.id3, AagCrypt.HashAndHex(lanneLiaParams.id4));
                }
                else
                {
                    needsSaving = false;
                }

                if (needsSaving)
                {
                    if (lanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                    {
                        aagDbManager.SetAagToken(AagCrypt.EncryptAndBase64(token));
                    }
                }

                // Rejects a gateway reply that had state 0 but an empty UserIdentifier.
                if (token.Length == 0)
                {
                    throw new Exception("Token empty.");
                }
            }
            catch (Exception ex)
            {
                throw new System.UnauthorizedAccessException("Unable to retrieve authorisation token: " + ex.Message);
            }
            finally
            {
                // Disposes the manager in every outcome, including when the token read or write
                // threw.
                if (lanneLiaParams.DbType == DbTypeEnum.Payroll.ToString())
                {
                    aagDbManager?.Dispose();
                }
            }

            return token;
        }
    }
}
