// A small replacement for the server-side ASP.NET SignalR library (not served here): the request
// headers, read by name.
using System.Collections.Generic;

namespace Microsoft.AspNet.SignalR.Hosting
{
    public interface INameValueCollection
    {
        /// <summary>
        /// Every value sent under the name, or null when none was sent.
        /// </summary>
        IEnumerable<string> GetValues(string key);
    }
}
