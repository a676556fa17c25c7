using System.Xml.Serialization;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;

namespace WebApiViewModels.SbrViewModels.Ato.PayEvnt0004Emp
{
    /// <summary>
    /// The part of a PAYEVNT.0004 pay event for one employee, declared under the tns prefix like
    /// the employer part.
    /// </summary>
    [XmlRoot("PAYEVNTEMP", Namespace = PAYEVNTEMP0002NameSpaces.PayEvntEmpNamespace)]
    public class PAYEVNTEMP0004
    {
    }

    public static class PAYEVNTEMP0004NameSpaces
    {
        public static XmlSerializerNamespaces GetNameSpaces()
        {
            return PAYEVNTEMP0002NameSpaces.GetNameSpaces();
        }
    }
}
