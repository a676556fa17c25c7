/*
 * Holds a client id, secret, token with its expiry time, a current date-time and an Ssid as plain
 * settable properties, without logic.
 */
using System;
using System.Data.SqlClient;

namespace DorriRex.Utils
{
    public class AagRegistrationCredentials
    {
        public string AagClientId { get; set; }
        public string Secret { get; set; }
        public string Token { get; set; }
        public DateTime TokenExpiry { get; set; }
        public DateTime CurrentDateTime { get; set; }

        public string Ssid { get; set; }
    }
}
