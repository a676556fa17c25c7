namespace EvlaVo.Clients
{
    /// <summary>
    /// Nothing of this namespace is used; EllaLor's ClientServicesService imports it, and a namespace
    /// is only seen from another assembly when a type is declared in it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
