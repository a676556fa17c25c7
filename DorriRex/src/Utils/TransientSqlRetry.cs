/*
 * Runs SQL operations under a Polly retry policy that retries only transient SqlExceptions, at a
 * fixed interval, while the next wait still ends before a deadline. Retry count, interval and
 * budget come from app settings, clamped to ranges. A budget scope lets nested calls share one
 * deadline. A thread flag makes nested Execute calls run once, leaving retries to the outer call.
 * A suppress scope turns retries off on the current thread.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Polly;
using Polly.Retry;

namespace DorriRex.Utils
{
  /// <summary>
  /// Shared bounded transient-SQL retry primitive. Operations failing with a
  /// transient SQL error are retried a configurable number of times at a fixed
  /// interval, as long as the next attempt still fits in the time budget.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public static class TransientSqlRetry
  {
    /// <summary>
    /// Checked both against each SqlError in the exception and against the exception's own Number.
    /// </summary>
    private static readonly int[] TransientErrorNumbers = new[]
    {
      4060, 40613, 233, 64, 10053, 10054, -2
    };
    /// <summary>
    /// These defaults apply only when a setting is missing or not an integer.
    /// </summary>
    private const int DefaultRetryCount = 3;
    private const int DefaultRetryIntervalSeconds = 5;
    private const int DefaultTotalBudgetSeconds = 30;

    /// <summary>guards against double-retrying reentrant opens.</summary>
    private static readonly ThreadLocal<bool> InRetry = new ThreadLocal<bool>( () => false );

    /// <summary>
    /// When true on this thread, retries are bypassed.
    /// </summary>
    private static readonly ThreadLocal<bool> Suppressed = new ThreadLocal<bool>( () => false );

    /// <summary>
    /// AsyncLocal, so the deadline flows with the async context into all Execute calls inside one
    /// budget scope.
    /// </summary>
    private static readonly AsyncLocal<DateTime?> BudgetDeadline = new AsyncLocal<DateTime?>();

    /// <summary>
    /// Only the scope that turned suppression on turns it off, so disposing a nested scope keeps
    /// the outer one in force.
    /// </summary>
    public static IDisposable BeginSuppressScope()
    {
      var owner = !Suppressed.Value;
      if ( owner )
        Suppressed.Value = true;
      return new SuppressScope( owner );
    }

    /// <summary>
    /// An existing deadline is left alone and a non-owning scope is returned, so nested scopes
    /// share the outermost deadline.
    /// </summary>
    public static IDisposable BeginBudgetScope()
    {
      if ( BudgetDeadline.Value.HasValue )
      {
        return new BudgetScope( owns: false );
      }

      BudgetDeadline.Value = DateTime.UtcNow.AddSeconds( TotalBudgetSeconds );
      return new BudgetScope( owns: true );
    }

    private sealed class SuppressScope : IDisposable
    {
      private readonly bool _owns;
      internal SuppressScope( bool owns ) { _owns = owns; }
      public void Dispose()
      {
        if ( _owns ) Suppressed.Value = false;
      }
    }

    private sealed class BudgetScope : IDisposable
    {
      private readonly bool _owns;
      internal BudgetScope( bool owns ) { _owns = owns; }
      public void Dispose()
      {
        if ( _owns ) BudgetDeadline.Value = null;
      }
    }

    /// <summary>
    /// Settings are read on every access. A count of 0 turns retrying off in Execute.
    /// </summary>
    public static int RetryCount => ReadSetting( "SqlRetryCount", DefaultRetryCount, 0, 20 );

    public static int RetryIntervalSeconds => ReadSetting( "SqlRetryIntervalSeconds", DefaultRetryIntervalSeconds, 1, 60 );

    public static int TotalBudgetSeconds => ReadSetting( "SqlRetryTotalBudgetSeconds", DefaultTotalBudgetSeconds, 1, 600 );

    /// <summary>SQL error numbers treated as transient.</summary>
    public static bool IsTransientSqlErrorNumber( int number )
      => Array.IndexOf( TransientErrorNumbers, number ) >= 0;

    /// <summary>
    /// True when the first SqlException in the inner-exception chain carries a
    /// transient SQL error number.
    /// </summary>
    public static bool IsTransient( Exception exception )
    {
      // Stops at the first SqlException in the chain, so any deeper one is never checked.
      for ( Exception current = exception; current != null; current = current.InnerException )
      {
        if ( current is SqlException sql )
        {
          return sql.Errors.Cast<SqlError>().Any( e => IsTransientSqlErrorNumber( e.Number ) )
            || IsTransientSqlErrorNumber( sql.Number );
        }
      }

      return false;
    }

    /// <summary>
    /// Returns 0 when the chain holds no SqlException.
    /// </summary>
    public static int GetSqlErrorNumber( Exception exception )
    {
      for ( Exception current = exception; current != null; current = current.InnerException )
      {
        if ( current is SqlException sql )
        {
          return sql.Number;
        }
      }

      return 0;
    }

    public static T Execute<T>( Func<T> operation )
    {
      if ( operation == null )
      {
        throw new ArgumentNullException( nameof( operation ) );
      }

      int retries = RetryCount;
      // A nested Execute inside a retried operation runs just once, so its failure goes up to the
      // outer policy.
      if ( retries <= 0 || InRetry.Value || Suppressed.Value )
      {
        return operation();
      }

      InRetry.Value = true;
      try
      {
        RetryPolicy<T> policy = BuildPolicy<T>( retries );
        return policy.Execute( operation );
      }
      finally
      {
        // Cleared in finally so a final failure doesn't leave later calls on this thread without
        // retries.
        InRetry.Value = false;
      }
    }

    private static RetryPolicy<T> BuildPolicy<T>( int retries )
    {
      // Without a budget scope, each Execute gets its own deadline of now plus the total budget.
      DateTime deadline = ResolveDeadline();
      TimeSpan interval = TimeSpan.FromSeconds( RetryIntervalSeconds );

      // A failure is retried only if it is transient and waiting one more interval stays within
      // the deadline, otherwise it is rethrown. With defaults (3 retries, 5 s, 30 s) that allows
      // up to 4 attempts, and Log receives attempts 1 to 3 with a max of 4.
      return Policy<T>
        .Handle<Exception>( ex => IsTransient( ex ) && HasBudgetFor( deadline, interval ) )
        .WaitAndRetry(
          retries,
          _ => interval,
          ( outcome, _, attempt, __ ) => Log( attempt, retries + 1, outcome.Exception )
        );
    }

    private static DateTime ResolveDeadline()
    {
      return BudgetDeadline.Value ?? DateTime.UtcNow.AddSeconds( TotalBudgetSeconds );
    }

    private static bool HasBudgetFor( DateTime deadline, TimeSpan interval )
    {
      return DateTime.UtcNow + interval <= deadline;
    }

    private static void Log( int attempt, int maxAttempts, Exception exception )
    {
      // Copied to a local so a concurrent set to null can't land between the check and the call.
      Action<int, int, int, string> logger = RetryLogger;
      if ( logger == null )
      {
        return;
      }

      try
      {
        logger( attempt, maxAttempts, GetSqlErrorNumber( exception ), exception?.Message ?? string.Empty );
      }
      catch
      {
        // a logging failure must never break the retry loop
      }
    }

    public static Action<int, int, int, string> RetryLogger { get; set; }

    private static int ReadSetting( string key, int fallback, int min, int max )
    {
      string raw = ConfigurationManager.AppSettings[key];
      if ( !int.TryParse( raw, out int value ) )
      {
        return fallback;
      }

      // Clamps into range: SqlRetryCount=50 gives 20, -1 gives 0, and SqlRetryIntervalSeconds=0
      // gives 1.
      return Math.Max( min, Math.Min( max, value ) );
    }
  }
}
