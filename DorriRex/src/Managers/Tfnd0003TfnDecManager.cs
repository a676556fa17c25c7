/*
 * Fetches a single TFN declaration by its ID with a SQL query taken from ResourceHelper, mapping
 * the rows onto Tfnd0003TfnDecView.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;
using static DorriRex.Utils.ResourceHelper;

namespace DorriRex.Managers
{
    public class Tfnd0003TfnDecManager
    {
        private readonly ISession _session;

        public Tfnd0003TfnDecManager(ISession session)
        {
            _session = session;
        }

        /// <summary>Get specified TFN Declaration</summary>
        /// <param name="idTfnDec">Unique Identifier</param>
        /// <returns>Tfnd0003TfnDecView</returns>
        public Tfnd0003TfnDecView GetTfnd003TfnDecDetails(int idTfnDec)
        {
            // The query text must use the pIdTfnDec parameter bound below.
            string sqlQuery = PvAPITfnd0003TfnDecView;

            IList<Tfnd0003TfnDecView> tfnDecViews = _session.CreateSQLQuery(sqlQuery)
                .AddEntity(typeof(Tfnd0003TfnDecView))
                .SetParameter("pIdTfnDec", idTfnDec)
                .List<Tfnd0003TfnDecView>();

            // Null when no row matches; otherwise the first row, so the query's own ordering
            // decides which row wins if there are several.
            if (!tfnDecViews.Any())
            {
                return null;
            }
            else
            {
                return tfnDecViews.First();
            }
        }
    }
}
