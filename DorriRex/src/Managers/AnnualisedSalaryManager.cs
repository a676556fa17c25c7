/*
 * Accepts an annualised-salary import header and records it through the NHibernate session,
 * answering with a status view whose ChangeStatus ends as Rejected, PickedUp or PickUpFailed. A
 * duplicate external header id or an unknown import source stops processing before anything is
 * saved. A separate query reports the highest external header id stored so far.
 */
namespace DorriRex.Managers
{
    using DorriRex.Entities;
    using NHibernate;
    using NHibernate.Util;
    using System.Linq;
    using WebApiViewModels.ViewModels;
    using System;

    public class AnnualisedSalaryManager
    {
        private readonly ISession _session;

        public AnnualisedSalaryManager(ISession session)
        {
            this._session = session;
        }

        internal AnnualisedSalImportHeaderStatusUpdateView ProcessAnnualisedSalary(AnnualisedSalImportHeaderView annualisedSalImportHeaderView)
        {
            // The view starts as Rejected so that the early return below reports rejection without
            // further changes.
            AnnualisedSalImportHeaderStatusUpdateView annualisedSalImportHeaderStatusUpdateView = new AnnualisedSalImportHeaderStatusUpdateView
            {
                AnnualisedSalImportHeaderId = annualisedSalImportHeaderView.AnnualisedSalImportHeaderId,
                ChangeStatus = "Rejected",
                ChangeStatusDateTime = DateTime.UtcNow
            };


            // An existing row with the same external header id means this payload was already
            // taken, so it is refused and not saved again.
            if (_session.Query<AnnualisedSalImportHeader>().Where(x => x.APIAnnualisedSalImportHeaderID == annualisedSalImportHeaderView.AnnualisedSalImportHeaderId).FirstOrDefault() != null)
            {
                annualisedSalImportHeaderStatusUpdateView.AddError("APIAnnualisedSalImportHeaderID already exist");
                return annualisedSalImportHeaderStatusUpdateView;
            }

            annualisedSalImportHeaderStatusUpdateView.ChangeStatus = "PickedUp";

            // Resolves the source name to its numeric key. A missing source resets the status to
            // Rejected because PickedUp was set just above.
            int? annualisedSalImportSourceID = GetAnnualisedSalImportSourceID(annualisedSalImportHeaderView.ImportSource);

            if (!annualisedSalImportSourceID.HasValue)
            {
                annualisedSalImportHeaderStatusUpdateView.AddError("AnnualisedSalImportSourceID not found");
                annualisedSalImportHeaderStatusUpdateView.ChangeStatus = "Rejected";
                return annualisedSalImportHeaderStatusUpdateView;
            }

            AnnualisedSalImportHeader annualisedSalImportHeader = new AnnualisedSalImportHeader
            {
                APIAnnualisedSalImportHeaderID = annualisedSalImportHeaderView.AnnualisedSalImportHeaderId,
                AnnualisedSalImportSourceID = annualisedSalImportSourceID.Value,
                CreateMethod = 1,
                PayloadType = 1,
                Payload = annualisedSalImportHeaderView.Payload
            };

            // A failure raised by Save is caught and returned in the view as error text with
            // status PickUpFailed, so callers see it in the view instead of as an exception.
            try
            {
                _session.Save(annualisedSalImportHeader);

            }
            catch (Exception ex)
            {
                annualisedSalImportHeaderStatusUpdateView.AddError(ex.ToString());
                annualisedSalImportHeaderStatusUpdateView.ChangeStatus = "PickUpFailed";
            }
            return annualisedSalImportHeaderStatusUpdateView;

        }

        /// <summary>
        /// Returns the key of the first matching source row, or null when no row has that
        /// cImportSource value.
        /// </summary>
        private int? GetAnnualisedSalImportSourceID(string importSource)
        {
            string strSql = @"SELECT idAnnualisedSalImportSource AS Id FROM _iptblAnnualisedSalImportSource WHERE cImportSource = :importSource;";
            return (int?)_session.CreateSQLQuery(strSql)
                            .AddScalar("Id", NHibernate.NHibernateUtil.Int32)
                                .SetParameter("importSource", importSource)
                                .List().FirstOrNull();

        }

        internal int GetMaxAPIAnnualisedSalImportHeaderID()
        {
            // Max over a nullable column yields null on an empty table, so the result is 0 when
            // nothing has been imported.
            return _session.Query<AnnualisedSalImportHeader>().Max(x => x.APIAnnualisedSalImportHeaderID) ?? 0;


        }


    }
}
