// Stand-in for the Microsoft.Owin package (not served here): the OWIN view of one request, only
// as far as SignalRClientLib reads it (a request header by name).
using System.Collections.Specialized;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IOwinRequest Request { get; }
    }

    public interface IOwinRequest
    {
        IHeaderDictionary Headers { get; }
    }

    public interface IHeaderDictionary
    {
        /// <summary>
        /// The header's values joined with ",", or null when the request has none.
        /// </summary>
        string this[string key] { get; }
    }

    /// <summary>
    /// The context of a System.Web request: its request and headers are the request's own.
    /// </summary>
    internal class OwinContext : IOwinContext, IOwinRequest, IHeaderDictionary
    {
        private readonly NameValueCollection headers;

        internal OwinContext(NameValueCollection headers)
        {
            this.headers = headers;
        }

        public IOwinRequest Request => this;

        public IHeaderDictionary Headers => this;

        public string this[string key] => headers[key];
    }
}
