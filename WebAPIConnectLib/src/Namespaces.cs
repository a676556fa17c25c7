namespace WebAPIConnectLib.Clients
{
    /// <summary>
    /// Nothing of this namespace is used; the service imports it, and a namespace is only seen
    /// from another assembly when a type is declared in it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace WebAPIConnectLib.Models
{
    /// <summary>
    /// Nothing of this namespace is used; the service imports it (see WebAPIConnectLib.Clients).
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
