// These namespaces are imported by DorriRex (Repositories) and EllaLor (Models, Config,
// DBObjects), which use no type from them. A namespace exists only while it holds a type, so each
// holds an empty marker.

namespace DorriRex.Repositories
{
    internal static class NamespaceMarker { }
}

namespace DorriRex.Models
{
    internal static class NamespaceMarker { }
}

namespace DorriRex.Config
{
    internal static class NamespaceMarker { }
}

namespace DorriRex.DBObjects
{
    internal static class NamespaceMarker { }
}
