/*
 * Holds one connection string and returns a new, unopened SQL Server connection built from it on
 * each CreateConnection call.
 */
using System.Data;
using System.Data.SqlClient;

namespace AuthorizationLib.Presentation
{
    public class SqlConnectionFactory : ISqlConnectionFactory
    {
        private readonly string _connectionString;

        public SqlConnectionFactory(string connectionString)
        {
            _connectionString = connectionString;
        }

        public virtual IDbConnection CreateConnection()
        {
            return new SqlConnection(_connectionString);
        }

    }
}
