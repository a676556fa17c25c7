using System.Net.Http;
using System.ServiceModel.Channels;
using System.Web;

namespace AuthorizationLib.Utils
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// The caller's address as the host saw it: from the ASP.NET request when hosted in IIS,
        /// from the remote endpoint when self-hosted; null when the host gives neither.
        /// </summary>
        public static string GetClientIpAddress(this HttpRequestMessage request)
        {
            if (request.Properties.TryGetValue("MS_HttpContext", out object httpContext))
            {
                return ((HttpContextBase)httpContext).Request.UserHostAddress;
            }

            if (request.Properties.TryGetValue(RemoteEndpointMessageProperty.Name, out object remoteEndpoint))
            {
                return ((RemoteEndpointMessageProperty)remoteEndpoint).Address;
            }

            return null;
        }
    }
}
