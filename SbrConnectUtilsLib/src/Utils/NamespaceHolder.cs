namespace SbrConnectUtilsLib.Utils
{
    /// <summary>
    /// Nothing of this namespace is used; seven of DorriRex's controllers import it, and a namespace
    /// is only seen from another assembly when a type is declared in it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
