// These namespaces are imported by DorriRex (AuthenticationViewModels, Mystaff), EllaLor (Models)
// and EvlaVo (ViewModels.EmploymentsViewModels), which use no type from them. A namespace exists
// only while it holds a type, so each holds an empty marker.

namespace WebApiViewModels.AuthenticationViewModels
{
    internal static class NamespaceMarker { }
}

namespace WebApiViewModels.Models
{
    internal static class NamespaceMarker { }
}

namespace WebApiViewModels.Mystaff
{
    internal static class NamespaceMarker { }
}

namespace WebApiViewModels.ViewModels.EmploymentsViewModels
{
    internal static class NamespaceMarker { }
}
