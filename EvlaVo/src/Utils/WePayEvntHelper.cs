using System.Collections.Generic;
using System.Linq;
using NHibernate;

namespace EvlaVo.Utils
{
    /// <summary>
    /// The reads and the message save that the pay event managers share. Table and column names
    /// come from the managers, never from input; the ids go as parameters.
    /// </summary>
    internal static class WePayEvntHelper
    {
        /// <summary>
        /// The rows whose column holds the id (a parent's, or the row's own), in ascending Id
        /// order, with Id read as the view's id member.
        /// </summary>
        internal static List<T> GetRowsByColumn<T>(ISession session, string idAlias, string table, string column, int id)
        {
            var queryString = $"SELECT Id as {idAlias}, * from {table} WHERE {column} = :pId order by Id";
            return session.CreateSQLQuery(queryString).AddEntity(typeof(T)).SetParameter("pId", id).List<T>().ToList();
        }

        /// <summary>
        /// Position n of the ebms message is the row of rank n-1 by Id, so position 2 is the first
        /// row. Past the last row the highest-Id row comes back; null only when there is none.
        /// </summary>
        internal static T GetRowByLocation<T>(ISession session, string idAlias, string table, string parentColumn, int parentId, int position)
        {
            if (position <= 1)
            {
                throw new System.Exception("position must be the location from ebms message, which starts at 2");
            }
            // Only an int is interpolated, as Jet takes no parameter for TOP.
            var queryString = $@"select top 1 id as {idAlias}, * from
            (
                select top {position - 1} * from {table}
                where {parentColumn} = :pParentId
                order by id
            )
            order by 1 desc";

            return session.CreateSQLQuery(queryString).AddEntity(typeof(T)).SetParameter("pParentId", parentId).List<T>().FirstOrDefault();
        }

        /// <summary>
        /// Stores the message in the row's ErrorMessage in its own transaction; a failure is rolled
        /// back and rethrown. An id that matches no row updates nothing.
        /// </summary>
        internal static void SaveMessage(ISession session, string table, int id, string message)
        {
            using (var transaction = session.BeginTransaction())
            {
                try
                {
                    session.CreateSQLQuery($"UPDATE {table} SET ErrorMessage = :message WHERE Id = :id")
                           .SetParameter("message", message)
                           .SetParameter("id", id)
                           .ExecuteUpdate();

                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                    }
                }
                catch
                {
                    if (transaction.IsActive)
                    {
                        transaction.Rollback();
                    }

                    throw;
                }
            }
        }
    }
}
