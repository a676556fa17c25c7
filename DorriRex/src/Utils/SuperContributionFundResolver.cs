/*
 * Maps superannuation contribution ids to fund ids for one employee with a single SQL query per
 * call. Input ids are parsed to integers and deduplicated first. The output is a dictionary keyed
 * by contribution id.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Type;

namespace DorriRex.Utils
{
  /// <summary>
  /// Batch-resolves superfund <b>contribution</b> ids to the underlying
  /// parent <b>fund</b> ids (<c>iptblEmployeeSuperFunds.idEmployeeSuperFund</c>),
  /// scoped to one employee, in one round trip per call.
  /// </summary>
  public static class SuperContributionFundResolver
  {
    /// <summary>
    /// The LEFT JOIN keeps every matched contribution, so one whose fund has no row for this
    /// employee comes back with a null FundId. Both ids are cast to text to fit the string-typed
    /// dictionary.
    /// </summary>
    private const string Sql =
      "SELECT CAST(sc.idEmployeeSuperCont AS VARCHAR) AS ContribId,\r\n" +
      "                     CAST(sf.idEmployeeSuperFund AS VARCHAR) AS FundId\r\n" +
      "              FROM _iptblEmployeeSuperContributions sc\r\n" +
      "              LEFT JOIN _iptblEmployeeSuperFunds sf\r\n" +
      "                ON sf.iEmployeeID = :pIdEmployee AND sf.iFundID = sc.iFundID\r\n" +
      "              WHERE sc.idEmployeeSuperCont IN (:pIds)";

    /// <summary>
    /// Resolve each contribution id in <paramref name="contributionIds"/> to
    /// its parent fund id, scoped to <paramref name="idEmployee"/>.
    /// </summary>
    public static Dictionary<string, string> ResolveToFundIds(
      ISession session,
      int idEmployee,
      IEnumerable<string> contributionIds
    )
    {
      var result = new Dictionary<string, string>();
      // A null session or null id list returns an empty map and runs no query.
      if ( session == null || contributionIds == null )
      {
        return result;
      }

      var idList = new List<int>();
      var seen = new HashSet<int>();
      foreach ( string raw in contributionIds )
      {
        // Unparsable and repeated ids are dropped, and first-seen order is kept: "7", "x", "7",
        // "3" gives [7, 3].
        if ( int.TryParse( raw, out int parsed ) && seen.Add( parsed ) )
        {
          idList.Add( parsed );
        }
      }

      // Nothing valid to look up, so no query is sent.
      if ( idList.Count == 0 )
      {
        return result;
      }

      IQuery query = session.CreateSQLQuery( Sql )
        .AddScalar( "ContribId", NHibernateUtil.String )
        .AddScalar( "FundId", NHibernateUtil.String )
        .SetParameter( "pIdEmployee", idEmployee )
        .SetParameterList( "pIds", idList );

      // Ids with no contribution row return no row and are absent from the result.
      IList<object[]> rows = query.List<object[]>();
      foreach ( object[] row in rows )
      {
        string contribId = row[0] as string;
        string fundId = row[1] as string;
        // Keys are the database text of the parsed integer, so an input of "07" is returned under
        // "7". A null FundId is still stored as the value.
        if ( !string.IsNullOrEmpty( contribId ) )
        {
          result[contribId] = fundId;
        }
      }

      return result;
    }
  }
}
