/*
 * Builds a Jet OLE DB connection string for a database file, decrypting its password from two app
 * settings on every call.
 */
using System.Configuration;
using AuthorizationLib.Utils;

namespace EvlaVo.Utils
{
    public static class ConfigurationHelper
    {
        public static string GetDecryptedDbPassword()
        {
            string encryptedMessage = ConfigurationManager.AppSettings["WeEncryptedMessage"];
            string encryptionKey = ConfigurationManager.AppSettings["WeEncryptionKey"];


            return AESThenHMAC.SimpleDecryptWithPassword(encryptedMessage, encryptionKey);
        }

        public static string GetConnectionString(string dbFileName)
        {
            // Persist Security Info=False keeps the password out of the connection string that the
            // open connection reports.
            return $@"Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Jet OLEDB:Database Password={GetDecryptedDbPassword()};Data Source={dbFileName}";

        }

    }

}
