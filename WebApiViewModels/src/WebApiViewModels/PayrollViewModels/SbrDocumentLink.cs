/*
 * Links an SbrHeaderId to an SbrDocumentId, with value equality on that pair, so two links with
 * the same ids but different idSbrDocumentLink are equal.
 */
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
    public class SbrDocumentLink
    {
        public virtual int idSbrDocumentLink { get; set; }
        public virtual int SbrHeaderId { get; set; }
        public virtual int SbrDocumentId { get; set; }

        public override bool Equals(object obj)
        {
            SbrDocumentLink
                item = obj as SbrDocumentLink;
            if (item == null)
                return false;
            if (object.ReferenceEquals(this, item))
                return true;

            return this.SbrDocumentId.Equals(item.SbrDocumentId)
                && this.SbrHeaderId.Equals(item.SbrHeaderId);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before ^, so this is ((typeHash * 31) ^ header) * 31 ^
            // document, wrapping on overflow. Int hashes are the values themselves, so header 2
            // and document 5 give ((typeHash * 31) ^ 2) * 31 ^ 5.
            return (this.GetType().GetHashCode() * 31 ^ this.SbrHeaderId.GetHashCode())
                * 31 ^ this.SbrDocumentId.GetHashCode();
        }
    }

}
