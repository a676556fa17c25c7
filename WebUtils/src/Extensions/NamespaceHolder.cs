namespace WebUtils.Extensions
{
    /// <summary>
    /// Nothing of this namespace is used; DorriRex's Helper imports it, and a namespace is only seen
    /// from another assembly when a type is declared in it.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
