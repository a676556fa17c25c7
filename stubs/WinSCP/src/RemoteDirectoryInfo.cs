// Stand-in for the WinSCP .NET library (not served by any registry): a remote folder's listing.
using System.Collections.Generic;

namespace WinSCP
{
    public class RemoteDirectoryInfo
    {
        public List<RemoteFileInfo> Files { get; } = new List<RemoteFileInfo>();
    }

    public class RemoteFileInfo
    {
        internal RemoteFileInfo(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; }
        public string FullName { get; }
    }
}
