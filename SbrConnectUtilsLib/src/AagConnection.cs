namespace SbrConnectUtilsLib
{
    /// <summary>
    /// AagWorkflow imports this class with "using static"; nothing of it is used.
    /// </summary>
    public static class AagConnection
    {
    }
}
