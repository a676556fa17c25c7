/*
 * Holds the token from a security token exchange: an XML assertion, a proof token string and an
 * expiry time, all set once by a constructor and only readable afterwards. One constructor takes
 * the expiry as a DateTime. The other parses it from text. IsExpired compares the stored expiry
 * with the current clock and logs the result.
 */
using System;
using System.Globalization;
using System.Xml;
using Dradatix.Core.Util;

namespace Dradatix.Core.Services.Model
{
    public class SecurityTokenDetails
    {
        /// <summary>
        /// The two accepted layouts differ only in whether the seconds carry three fractional
        /// digits, and each must end with a literal Z.
        /// </summary>
        private static readonly string[] supportedDateFormats = {"yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ssZ"};

        public SecurityTokenDetails(XmlElement assertion, string proofToken, DateTime expiryDateTime)
        {
            // An empty proof token is rejected as well as a null one, though both raise
            // ArgumentNullException.
            if (string.IsNullOrEmpty(proofToken)) throw new ArgumentNullException("proofToken");
            if (assertion == null) throw new ArgumentNullException("assertion");

            ProofToken = proofToken;
            Assertion = assertion;
            ExpiryDateTime = expiryDateTime;
        }

        public SecurityTokenDetails(XmlElement assertion, string proofToken, string expiryDateTime)
        {
            if (string.IsNullOrEmpty(proofToken)) throw new ArgumentNullException("proofToken");
            if (assertion == null) throw new ArgumentNullException("assertion");
            if (string.IsNullOrEmpty(expiryDateTime)) throw new ArgumentNullException("expiryDateTime");

            ProofToken = proofToken;
            Assertion = assertion;
            DateTime result;
            // AssumeUniversal reads the text as UTC, and the null provider means the current
            // culture is used.
            if (!DateTime.TryParseExact(
                expiryDateTime,
                supportedDateFormats,
                null,
                DateTimeStyles.AssumeUniversal,
                out result))
            {
                // Parsing failure does not throw; it only logs, and construction carries on.
                Logger.Write("Could not parse Secure Token expires field.", Logger.TraceWarning);
            }
            
            // After a failed parse, TryParseExact leaves result at DateTime.MinValue, so IsExpired
            // will report this token as expired on its first call.
            ExpiryDateTime = result;
        }

        public DateTime ExpiryDateTime { get; private set; }

        public string ProofToken { get; private set; }

        public XmlElement Assertion { get; private set; }

        public bool IsExpired()
        {
            DateTime now = DateTime.Now;
            Logger.Write("Now = " + now, Logger.TraceVerbose);
            Logger.Write("Expires = " + ExpiryDateTime, Logger.TraceVerbose);

            // The token counts as valid only while now is strictly earlier than the expiry, so an
            // expiry equal to now is already expired.
            if (now.CompareTo(ExpiryDateTime) < 0)
            {
                Logger.Write("Token is still valid", Logger.TraceInfo);
                Logger.Exit(Logger.TraceVerbose);
                return false;
            }
            
            Logger.Write("Token had expired", Logger.TraceInfo);
            return true;
        }
    }
}
