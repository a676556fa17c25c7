/*
 * Contract for getting an IDbConnection without naming the provider or connection string.
 */
using System.Data;

namespace AuthorizationLib.Presentation
{
    public interface ISqlConnectionFactory
    {
        IDbConnection CreateConnection();
    }
}
