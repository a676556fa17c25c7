/*
 * Reads and writes the single 'AagToken' row of the settings table through one NHibernate session,
 * which is opened when the object is built and shared by both the getter and the setter. Dispose
 * rolls back any transaction still active before closing that session, so the object is not usable
 * after Dispose.
 */
using System;
using DorriRex.Utils;
using NHibernate;

namespace DorriRex.Managers
{
  public class AagDbManager
  {

    public readonly ValbedorDbContext ValbedorDbContext;
    public ISessionFactory ValbedorContext;
    public readonly ISession Session;

    public AagDbManager(ValbedorDbContext valbedorDbContext)
    {
      ValbedorDbContext = valbedorDbContext;
      // The session factory is the one Helper caches for the common database, shared by every
      // manager, so Dispose leaves it open.
      ValbedorContext = Helper.CreateCommonSession(ValbedorDbContext);
      Session = ValbedorContext.OpenSession();
    }

    public void Dispose()
    {
      if (Session != null)
      {
        if (Session.Transaction.IsActive)
        {
          Session.Transaction.Rollback();
        }
        Session.Close();
        Session.Dispose();
      }
    }

    public string GetAagToken()
    {
      const string sql = "SELECT cValue FROM dbo._iptblMcsSettings WHERE cKey = 'AagToken'";
      // UniqueResult throws if more than one row has this key. When no row exists it gives null,
      // and the method turns that into an empty string.
      var result = Session.CreateSQLQuery(sql).UniqueResult<String>();
      if (result == null)
      {
        return "";
      }
      return result;
    }

    public void SetAagToken(string aagToken)
    {

      var tx = Session.BeginTransaction();
      try
      {
        // The IF EXISTS batch makes this an upsert: it updates the row when the key exists and
        // inserts it otherwise. The token is bound under two names, one for each branch.
        const string sql =
          "IF EXISTS(SELECT cValue FROM dbo._iptblMcsSettings WHERE cKey = 'AagToken')\r\n    UPDATE dbo._iptblMcsSettings SET cValue = :token1 WHERE cKey = 'AagToken'\r\nELSE\r\n    INSERT INTO dbo._iptblMcsSettings(cKey, cValue) VALUES('AagToken', :token2)";
        Session.CreateSQLQuery(sql)
          .SetParameter("token1", aagToken)
          .SetParameter("token2", aagToken)
          .ExecuteUpdate();
        if (tx.IsActive)
        {
          tx.Commit();
        }
      }
      catch (Exception)
      {
        // The rollback runs only while the transaction is still active. The original exception is
        // then rethrown to the caller.
        if (tx.IsActive)
        {
          tx.Rollback();
        }
        throw;
      }
    }


  }
}
