namespace EllaLor.Services
{
    /// <summary>
    /// Nothing of this namespace is used; the service imports it, and a namespace is only seen
    /// when a type is declared in it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace ClientServicesConfigLib.Repository
{
    /// <summary>
    /// Nothing of this namespace is used; the service imports it (see EllaLor.Services).
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace SignalR.Client
{
    /// <summary>
    /// Nothing of this namespace is used; the service imports it (see EllaLor.Services).
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
