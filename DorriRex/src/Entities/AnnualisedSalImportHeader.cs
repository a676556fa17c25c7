/*
 * Holds one annualised salary import header record: which source and create method produced it, a
 * payload string with an integer type code, an optional link to a header ID from an API, and a
 * deletion flag.
 */
namespace DorriRex.Entities
{
    public class AnnualisedSalImportHeader
    {
        public virtual int idAnnualisedSalImportHeader
        {
            get;
            set;
        }

        public virtual int AnnualisedSalImportSourceID
        {
            get;
            set;
        }

        public virtual int CreateMethod
        {
            get;
            set;
        }

        public virtual int PayloadType
        {
            get;
            set;
        }

        public virtual string Payload
        {
            get;
            set;
        }

        public virtual int? APIAnnualisedSalImportHeaderID
        {
            get;
            set;
        }

        public virtual bool IsDeleted
        {
            get;
            set;
        }
    }
}
