using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using NHibernate.Connection;

namespace DorriRex.Utils
{
  /// <summary>
  /// NHibernate connection provider that opens the driver's connection through
  /// <see cref="TransientSqlRetry"/>, so transient connection-open failures are
  /// retried. The connection string is first passed through
  /// <see cref="WithoutPoolBlocking"/>.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class RetryingConnectionProvider : DriverConnectionProvider
  {
    public override DbConnection GetConnection( string connectionString )
    {
      // The string is rewritten once, outside the retry, so every attempt opens with the same
      // text. With pool blocking on, a failed open can make later opens fail fast with the cached
      // error, which would use up the retries without reaching the server.
      string retryable = WithoutPoolBlocking( connectionString );
      return TransientSqlRetry.Execute( () => base.GetConnection( retryable ) );
    }

    /// <summary>
    /// Sets PoolBlockingPeriod to NeverBlock unless the connection string is
    /// empty or already names PoolBlockingPeriod. When the builder rejects the
    /// connection string, it is returned unchanged.
    /// </summary>
    public static string WithoutPoolBlocking( string connectionString )
    {
      // A caller that names PoolBlockingPeriod keeps its own choice. The key is found by a
      // case-insensitive substring match anywhere in the string.
      if (
            string.IsNullOrEmpty( connectionString )
            || connectionString.IndexOf( "PoolBlockingPeriod", StringComparison.OrdinalIgnoreCase ) >= 0
         )
      {
        return connectionString;
      }

      try
      {
        var builder = new SqlConnectionStringBuilder( connectionString )
        {
          PoolBlockingPeriod = PoolBlockingPeriod.NeverBlock
        };
        return builder.ConnectionString;
      }
      catch ( ArgumentException )
      {
        // A string the builder cannot parse is passed through, so the driver reports its own error
        // when it opens.
        return connectionString;
      }
      catch ( NotImplementedException )
      {
        // Mono's builder has no PoolBlockingPeriod; the string is passed through as it is.
        return connectionString;
      }
    }
  }
}
