/*
 * Supplies secrets: the key stored Base64-encoded in the EncryptPass app setting, and a tenant
 * value made by reversing the characters of a tenant identifier.
 */
using System;
using System.Configuration;
using System.Text;

using System.Web;
using Microsoft.AspNet.Identity;

namespace AuthorizationLib.Utils
{
    public class EncryptionData
    {
        /// <summary>
        /// Decodes the setting from Base64 and then as UTF-8 text. A missing setting makes
        /// Convert.FromBase64String throw ArgumentNullException.
        /// </summary>
        public static string GetConfigPass()
        {
            string encPass = ConfigurationManager.AppSettings["EncryptPass"];
            var utf8Decoder = new UTF8Encoding().GetDecoder();
            var todecode_byte = Convert.FromBase64String(encPass);
            var charCount = utf8Decoder.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            var decoded_char = new char[charCount];
            utf8Decoder.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            return new String(decoded_char);
        }

        /// <summary>
        /// Outside an HTTP request, the id is chosen by a case-insensitive search of the connection
        /// string. Inside a request, it is the ApiKey claim parsed as a Guid. The result is the id
        /// reversed, so "ab-12" gives "21-ba". No user id, or a missing or non-Guid claim, returns
        /// an empty string.
        /// </summary>
        public static string GetTenantIdPass(string connectionString)
        {
            string _decPass = String.Empty;
            
            if (HttpContext.Current == null)
            {
                string tenantId = "default-tenant-id-placeholder";

                if(connectionString.ToUpper().Contains("WEBAPITESTDB2"))
                {
                    tenantId = "TESTDB2-TENANT-ID-PLACEHOLDER".ToLower();
                }
                else if (connectionString.ToUpper().Contains("WEBAPITESTDB3"))
                {
                    tenantId = "TESTDB3-TENANT-ID-PLACEHOLDER".ToLower();

                }

                char[] reverse_tenantId = tenantId.ToCharArray();
                Array.Reverse(reverse_tenantId);
                _decPass = new String(reverse_tenantId);
            }
            else
            {
                if (HttpContext.Current.User.Identity.GetUserId() != null)
                {
                    var identity = HttpContext.Current.User.Identity as System.Security.Claims.ClaimsIdentity;
                    string apiKey = identity?.FindFirst("ApiKey")?.Value;

                    if (!string.IsNullOrEmpty(apiKey) && Guid.TryParse(apiKey, out Guid apiGuid))
                    {
                        char[] reverse_tenantId = apiGuid.ToString("D").ToLower().ToCharArray();
                        Array.Reverse(reverse_tenantId);
                        _decPass = new String(reverse_tenantId);
                    }
                }
            }

            return _decPass;
        }

    }
}
