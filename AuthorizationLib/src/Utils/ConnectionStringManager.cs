/*
 * Builds an Entity Framework connection string from the "WebApiDatabaseEntities" setting,
 * replacing its server and database. A non-empty login password is decrypted by AESThenHMAC with
 * the key from EncryptionData.GetConfigPass and used for SQL authentication. An empty password
 * switches to integrated security.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using AuthorizationLib.Models;

namespace AuthorizationLib.Utils
{
    public  static class ConnectionStringManager
    {
        static private string _decPass = String.Empty;
        public static string GetConnectionString(Guid payrollDbToken, string serverName, string databaseName, string loginId, string loginPassword)
        {
            string decodedPassword="";

            // Decryption runs before the names are checked, so a missing key throws even when the
            // names are also invalid.
            if (loginPassword != "")
            {
                var encPass = EncryptionData.GetConfigPass();
                if (string.IsNullOrEmpty(encPass)) throw new AuthenticationException("Encryption key is missing.");
                decodedPassword = AESThenHMAC.SimpleDecryptWithPassword(loginPassword, encPass);
            }

            var connString = ConfigurationManager.ConnectionStrings["WebApiDatabaseEntities"].ConnectionString;
            // Both names must be non-empty, otherwise AuthenticationException is thrown.
            if (!(String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(databaseName)))
            {
                var eb = new EntityConnectionStringBuilder(connString);
                var sb = new SqlConnectionStringBuilder(eb.ProviderConnectionString)
                {
                    DataSource = serverName,
                    InitialCatalog = databaseName
                };

                if (loginPassword != "")
                {
                    sb.UserID = loginId;
                    sb.Password = decodedPassword;
                    sb.IntegratedSecurity = false;
                }
                else
                {
                    sb.IntegratedSecurity = true;
                }

                // The edited SQL string is written back into the entity builder, so its metadata
                // and provider parts stay as configured.
                eb.ProviderConnectionString = sb.ConnectionString;
                return eb.ConnectionString;
            }
            else
            {
                throw new AuthenticationException("Payroll Server or Database name is not valid.");
            }
        }
    }
}
