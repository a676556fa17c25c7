using System;
using System.Collections.Concurrent;

namespace AuthorizationLib.GlobalVar
{
    /// <summary>
    /// Process-wide cache of connection strings by API key, shared across threads.
    /// </summary>
    public static class GlobalVar
    {
        public static ConcurrentDictionary<Guid, string> KnownConnectStr { get; set; } = new ConcurrentDictionary<Guid, string>();

        /// <summary>
        /// TryAdd keeps the first string for a key; a later value for the same key is ignored and
        /// never replaces it.
        /// </summary>
        public static void SetNewConnectionString(Guid apiKey, string connectString)
        {
            // Set the new connect string if it doesn't already exist.
            KnownConnectStr.TryAdd(apiKey, connectString);
        }
    }
}
