using System.Xml.Serialization;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;

namespace WebApiViewModels.SbrViewModels.Ato.PayEvnt0004
{
    /// <summary>
    /// The employer part of a PAYEVNT.0004 pay event. The serialised text must declare the
    /// namespace as xmlns:tns, because the caller adds the schema location after that
    /// declaration.
    /// </summary>
    [XmlRoot("PAYEVNT", Namespace = PAYEVNT0002NameSpaces.PayEvntNamespace)]
    public class PAYEVNT0004
    {
    }

    public static class PAYEVNT0004NameSpaces
    {
        public static XmlSerializerNamespaces GetNameSpaces()
        {
            return PAYEVNT0002NameSpaces.GetNameSpaces();
        }
    }
}
